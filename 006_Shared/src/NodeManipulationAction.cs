/*
 * Names the clipboard operations on nodes: cut, copy and paste.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared
{
	/// <summary>
	/// NodeManipulationAction enum
	/// </summary>
	public enum NodeManipulationAction
	{
		Cut=0,
		Copy=1,
		Paste=2
	}
}
