/*
 * Declares the parameterless callback signature used when a compilation finishes.
 */
using System.Windows.Forms;

namespace Shared
{
	public delegate void CompilationCompleteCallback();
}
