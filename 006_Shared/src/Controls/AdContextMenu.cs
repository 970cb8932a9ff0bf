/*
 * Context menu with no behaviour beyond the Windows Forms ContextMenu it extends.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Shared.Controls
{
	[System.Drawing.ToolboxBitmap(typeof(ContextMenu))]
	public class AdContextMenu : ContextMenu
	{
		public AdContextMenu()
		{ }
	}
}
