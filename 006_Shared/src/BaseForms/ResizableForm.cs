/*
 * Opens a property window at the size saved in ProgramSettings and writes its size back on close.
 * A window without a side bar is narrower by the tab menu width plus a horizontal spacer.
 */
using System;
using System.Windows.Forms;

namespace Shared.BaseForms
{
	/// <summary>
	/// Summary description for ResizableForm.
	/// </summary>
	public class ResizableForm : ChildPropertyBaseForm
	{
		private bool hasTabMenu;

		public ResizableForm(bool hasSideBar)
		{
			hasTabMenu = hasSideBar;
			// The saved size is already in pixels: scaling it to a default font wider than the
			// designer's would widen the window on every opening.
			AutoScale = false;
			// set the form's default size according to the last size before it was closed
			Height = ProgramSettings.propertyWindowHeight;
			if(hasTabMenu)
			{
				Width = ProgramSettings.propertyWindowWidth;
			}
			else
			{
				// remove the tab menu and horizontal spacer from the width of the active form
				Width = ProgramSettings.propertyWindowWidth-(Constants.tabmenuWidth+Constants.horizontalSpacer);
			}
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			
			// make sure the tab menu and horizontal spacer width is added before saving the app setting file
			// so the app properties window will open appropriately the next time the app is lanched.
			if(hasTabMenu)
			{
				ProgramSettings.propertyWindowWidth = Width;
			}
			else
			{
				// The amount removed on open is added back here, so the stored width always means
				// the full side-bar width. If the stored width were 600 and the two constants
				// summed to 150, the window would open 450 wide, and closing it unchanged stores
				// 600 again.
				ProgramSettings.propertyWindowWidth = Width+(Constants.tabmenuWidth+Constants.horizontalSpacer);
			}
			ProgramSettings.propertyWindowHeight = Height;
		}
	}
}
