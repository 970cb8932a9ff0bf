/*
 * Tells whether a file is kept external or embedded.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared
{
	/// <summary>
	/// FileType enum
	/// </summary>
	public enum FileType
	{
		External=0,
		Embeded=1,
		Internal=2
	}
}
