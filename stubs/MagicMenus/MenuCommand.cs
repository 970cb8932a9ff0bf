/*
 * Stands in for the MenuCommand of the Magic menus library: one Windows Forms MenuItem, whose
 * Click is raised with the command as sender. A text of "-" makes a separator.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Crownwood.Magic.Menus
{
	public class MenuCommand : Component
	{
		internal MenuItem item = new MenuItem();
		private MenuCommandCollection menuCommands;

		public event EventHandler Click;

		public MenuCommand()
		{
			menuCommands = new MenuCommandCollection(item);
			item.Click += new EventHandler(item_Click);
		}

		public MenuCommand(string text) : this()
		{
			Text = text;
		}

		public MenuCommand(string text, ImageList imageList, int imageIndex) : this(text)
		{
			ImageList = imageList;
			ImageIndex = imageIndex;
		}

		public string Text
		{
			get { return item.Text; }
			set { item.Text = value; }
		}

		public Shortcut Shortcut
		{
			get { return item.Shortcut; }
			set { item.Shortcut = value; }
		}

		public bool Checked
		{
			get { return item.Checked; }
			set { item.Checked = value; }
		}

		public bool Visible
		{
			get { return item.Visible; }
			set { item.Visible = value; }
		}

		/// <summary>
		/// Shown by the popup menu; the menu bar, a Windows Forms menu, draws no icons.
		/// </summary>
		public ImageList ImageList { get; set; }

		public int ImageIndex { get; set; } = -1;

		public object Tag { get; set; }

		public MenuCommandCollection MenuCommands
		{
			get { return menuCommands; }
		}

		internal void OnClick()
		{
			if (Click != null)
				Click(this, EventArgs.Empty);
		}

		private void item_Click(object sender, EventArgs e)
		{
			OnClick();
		}
	}
}
