/*
 * Ties a table's header cells, its rows and its MySettings together, and builds blank rows that
 * match the header, with one cell per header cell and the header's alignment.
 */
using System.Windows.Forms;

namespace Shared.Controls
{
	public class MyTable
	{
		private MyCellsCollection header;
		private MyRowsCollection rows;
		private MySettings styles;

		public MyTable()
		{
			header = new MyCellsCollection();
			rows = new MyRowsCollection();
			// Styles stays null until it is set, and NewRow reads it, so it must be assigned
			// before rows are created for a non-empty header.
			styles = null;
		}

		/// <summary>
		/// adds count number of new rows
		/// </summary>
		/// <param name="count"></param>
		public void NewRow(int count)
		{
			for(int i = 0; i < count; i++)
			{
				rows.AddRow(NewRow());
			}
		}

		public MyRow NewRow()
		{
			MyCellsCollection cells = new MyCellsCollection();
			for(int i = 0; i < header.Count; i++)
			{
				// Each column's style picks the starting text: Text and Letters get an empty
				// string, and CheckImage gets False. For example, styles Text, CheckImage, Letters
				// give the cells empty, False, empty.
				if(styles.Columns[i].Style == MySettingsColumnStyle.Text)
				{
					cells.AddCell("", header[i].Alignment);
				}
				else if(styles.Columns[i].Style == MySettingsColumnStyle.CheckImage)
				{
					cells.AddCell("False", header[i].Alignment);
				}
				else if(styles.Columns[i].Style == MySettingsColumnStyle.Letters)
				{
					cells.AddCell("", header[i].Alignment);
				}
			}
			return new MyRow(cells);
		}

		public MyCellsCollection Header
		{
			get
			{
				return header;
			}
			set
			{
				header = value;
			}
		}

		public MyRowsCollection Rows
		{
			get
			{
				return rows;
			}
			set
			{
				rows = value;
			}
		}

		public MySettings Styles
		{
			get
			{
				return styles;
			}
			set
			{
				styles = value;
			}
		}
	}
}
