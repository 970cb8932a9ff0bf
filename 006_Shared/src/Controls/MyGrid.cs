/*
 * The other half of MyGrid: the constructor, the selection rectangle the cell editor is placed in,
 * and the mouse handler. A click selects the cell under the pointer the way the arrow keys do:
 * the editor's text is stored into the old cell first, and a click on a tick cell toggles its tick
 * as Enter does. The tick icon is drawn in code at start-up.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Shared.Controls
{
	public partial class MyGrid
	{
		/// <summary>
		/// The alignments the painting code compares cell alignments with.
		/// </summary>
		private static class MySettingsColumnAlign
		{
			public const MySettingsCellTextAlignment Left = MySettingsCellTextAlignment.Left;
			public const MySettingsCellTextAlignment Center = MySettingsCellTextAlignment.Center;
		}

		public MyGrid()
		{
			InitializeComponent();

			// A 16x16 tick drawn on a transparent bitmap.
			Bitmap bmp = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bmp))
			using (Pen pen = new Pen(Color.DarkBlue, 2))
			{
				g.DrawLines(pen, new Point[] { new Point(3, 8), new Point(6, 12), new Point(13, 3) });
			}
			iconChecked = Icon.FromHandle(bmp.GetHicon());

			isMultipleTicksEnabled = true;
			canSelectTick = true;
			selectionIndex = new Point(1, 0);
			editingCompleted = "1";
		}

		/// <summary>
		/// Sets selectionRect to the selected cell, widened by the next column when that one is
		/// hidden at -300, as panel_Paint draws it.
		/// </summary>
		private void CalcSelectionRectangle()
		{
			int width = table.Styles.Columns[selectionIndex.X].Width;
			if (selectionIndex.X < table.Header.Count - 2 && table.Styles.Columns[selectionIndex.X + 1].PositionX == -300)
			{
				width += table.Styles.Columns[selectionIndex.X + 1].Width;
			}
			selectionRect = new Rectangle(table.Styles.Columns[selectionIndex.X].PositionX,
				table.Styles.HeaderHeight + selectionIndex.Y * table.Styles.RowHeight,
				width, table.Styles.RowHeight);
		}

		/// <summary>
		/// Clicks on the header, below the last row or on column 0 select nothing.
		/// </summary>
		private void panel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Y < table.Styles.HeaderHeight)
			{
				return;
			}
			Point index = new Point(0, (e.Y - table.Styles.HeaderHeight) / table.Styles.RowHeight);
			for (int i = 1; i < this.maxColumnCount; i++)
			{
				if (e.X >= table.Styles.Columns[i].PositionX && e.X < table.Styles.Columns[i].PositionX + table.Styles.Columns[i].Width)
				{
					index.X = i;
				}
			}
			if (index.X < 1 || index.Y > table.Rows.Count - 1)
			{
				return;
			}

			// Stores the old cell's text before the selection moves, as the arrow keys do.
			if (table.Styles.Columns[this.selectionIndex.X].Style != MySettingsColumnStyle.CheckImage
				&& !this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Locked)
			{
				this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Value = txtText.Text;
			}
			this.selectionIndex = index;

			// Toggles the tick as Enter does on a check column.
			if (canSelectTick && table.Styles.Columns[index.X].Style == MySettingsColumnStyle.CheckImage)
			{
				if (!isMultipleTicksEnabled)
				{
					for (int i = 0; i < table.Rows.Count; i++)
					{
						table.Rows[i].Cells[index.X].Value = Convert.ToString(false);
					}
				}
				table.Rows[index.Y].Cells[index.X].Value =
					Convert.ToString(!Convert.ToBoolean(table.Rows[index.Y].Cells[index.X].Value));
				CheckIfWeHaveToAddOneRow(index.Y);
				if (componentChanged != null)
					componentChanged(null, null);
			}

			this.ShowCellEditor();
			txtText.Tag = this.editingCompleted;
			panel.Invalidate();
		}
	}
}
