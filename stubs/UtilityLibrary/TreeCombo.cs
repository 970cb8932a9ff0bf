/*
 * Stands in for the TreeCombo of the UtilityLibrary controls: a combo box whose drop-down shows a
 * TreeView in a borderless form under the box. A node the user picks shows its text in the box
 * and closes the drop-down; callers that select a node themselves set Value too. While the tree
 * is empty the box drops down its own list, as a plain combo box does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UtilityLibrary.Combos
{
	public class TreeCombo : ComboBox
	{
		protected TreeView m_tree = new TreeView();
		protected Form m_dropDownForm = new Form();

		public TreeCombo()
		{
			m_tree.Dock = DockStyle.Fill;
			// Mono's TreeView selects its top node when it gets the focus with nothing selected;
			// leaving it out of the tab order keeps opening the drop-down from selecting anything.
			m_tree.TabStop = false;
			m_tree.AfterSelect += new TreeViewEventHandler(m_tree_AfterSelect);
			m_dropDownForm.FormBorderStyle = FormBorderStyle.None;
			m_dropDownForm.ShowInTaskbar = false;
			m_dropDownForm.StartPosition = FormStartPosition.Manual;
			m_dropDownForm.Controls.Add(m_tree);
			m_dropDownForm.Deactivate += new EventHandler(m_dropDownForm_Deactivate);
		}

		public TreeView TreeDropDown
		{
			get { return m_tree; }
		}

		/// <summary>
		/// The text shown in the box; null clears it.
		/// </summary>
		public string Value
		{
			get { return Text; }
			set { Text = value; }
		}

		public ImageList TreeImageList
		{
			get { return m_tree.ImageList; }
			set { m_tree.ImageList = value; }
		}

		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			if (m_tree.Nodes.Count > 0)
				BeginInvoke(new MethodInvoker(ShowTree));
		}

		/// <summary>
		/// Closes the box's own list, which Mono opens after OnDropDown, and shows the tree instead.
		/// </summary>
		private void ShowTree()
		{
			DroppedDown = false;
			m_dropDownForm.Owner = FindForm();
			m_dropDownForm.Bounds = new Rectangle(PointToScreen(new Point(0, Height)), new Size(Width, 200));
			m_dropDownForm.Show();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_dropDownForm.Dispose();
			base.Dispose(disposing);
		}

		private void m_tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Action == TreeViewAction.Unknown)
				return;
			Value = e.Node.Text;
			m_dropDownForm.Hide();
		}

		private void m_dropDownForm_Deactivate(object sender, EventArgs e)
		{
			m_dropDownForm.Hide();
		}
	}
}
