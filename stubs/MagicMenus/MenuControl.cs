/*
 * Stands in for the MenuControl of the Magic menus library. Docked on a form, it shows its
 * commands as that form's menu bar, a Windows Forms MainMenu; the form's menu routes the
 * commands' shortcuts while the form is active. Removing the control from the form takes its bar
 * away again.
 */
using System;
using System.Windows.Forms;

namespace Crownwood.Magic.Menus
{
	public class MenuControl : Control
	{
		private MainMenu mainMenu = new MainMenu();
		private MenuCommandCollection menuCommands;
		private Form form;

		public MenuControl()
		{
			menuCommands = new MenuCommandCollection(mainMenu);
			// The bar lives in the form's menu area, so the control itself takes no room.
			Height = 0;
		}

		/// <summary>
		/// Kept for the callers; the bar goes to the form the control is on.
		/// </summary>
		public Form MdiContainer { get; set; }

		public MenuCommandCollection MenuCommands
		{
			get { return menuCommands; }
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (form != null && form.Menu == mainMenu)
				form.Menu = null;
			form = Parent as Form;
			if (form != null)
				form.Menu = mainMenu;
		}
	}
}
