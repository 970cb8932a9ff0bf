/*
 * Main menu with no behaviour beyond the Windows Forms MainMenu it extends.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Shared.Controls
{
	[System.Drawing.ToolboxBitmap(typeof(MainMenu))]
	public class AdMainMenu : MainMenu
	{
		public AdMainMenu()
		{ }
	}
}
