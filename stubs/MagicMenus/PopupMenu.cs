/*
 * Stands in for the PopupMenu of the Magic menus library. TrackPopup shows the commands, each
 * with its icon, in a Windows Forms ContextMenuStrip at a screen point. The strip stays open after
 * the call and raises the chosen command's Click itself, so TrackPopup returns no command.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.Magic.Menus
{
	public enum Animate
	{
		No,
		Yes,
		System
	}

	public class PopupMenu
	{
		private MenuCommandCollection menuCommands = new MenuCommandCollection(null);

		public Animate Animate { get; set; }

		public MenuCommandCollection MenuCommands
		{
			get { return menuCommands; }
		}

		public virtual MenuCommand TrackPopup(Point screenPos)
		{
			ContextMenuStrip strip = new ContextMenuStrip();
			AddItems(strip.Items, menuCommands);
			strip.Show(screenPos);
			return null;
		}

		private static void AddItems(ToolStripItemCollection items, MenuCommandCollection commands)
		{
			foreach (MenuCommand command in commands)
			{
				ToolStripItem item;
				if (command.Text == "-")
				{
					item = new ToolStripSeparator();
				}
				else
				{
					ToolStripMenuItem menuItem = new ToolStripMenuItem(command.Text);
					menuItem.Checked = command.Checked;
					if (command.ImageList != null && command.ImageIndex >= 0)
						menuItem.Image = command.ImageList.Images[command.ImageIndex];
					menuItem.Click += delegate { command.OnClick(); };
					AddItems(menuItem.DropDownItems, command.MenuCommands);
					item = menuItem;
				}
				item.Visible = command.Visible;
				items.Add(item);
			}
		}
	}
}
