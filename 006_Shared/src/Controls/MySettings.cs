/*
 * Holds the display settings of a table: header, alternating-row, selection and grid colours, row
 * and header heights, an icon and the column list. The constructor fills in fixed defaults and
 * takes the columns from the caller. Every visual property setter stores its value and then raises
 * __visualPropertyChanged, so a listener in the same assembly can react to any change; Columns is
 * the only setter that raises nothing. RowWidth is worked out from the columns on every read
 * rather than stored.
 */
using System.Drawing;

namespace Shared.Controls
{
	public class MySettings
	{
		/// <summary>
		/// Colours used for drawing; the Row1 and Row2 pairs alternate between rows, and the
		/// selection colours apply to the selected row and the selected cell.
		/// </summary>
		private Color 
			headerBackColor, headerForeColor, 
			row1BackColor, row1ForeColor, 
			row2BackColor, row2ForeColor,
			rowSelectionBackColor, rowSelectionForeColor,
			cellSelectionBackColor, gridColor;
		/// <summary>
		/// rowHeight is the backing field of RowHeight (default 36); headerHeight backs
		/// HeaderHeight (default 24).
		/// </summary>
		private int rowHeight, headerHeight;
		private MySettingsColumnsCollection columns;
		/// <summary>
		/// Stays null until the Icon setter runs.
		/// </summary>
		private Icon icon;

		/// <summary>
		/// The columns collection is kept by reference, so later changes made to it by the caller
		/// show up in RowWidth.
		/// </summary>
		public MySettings(MySettingsColumnsCollection columns_)
		{
			//sets default values
			headerBackColor = Color.FromArgb(214, 222, 231);
			headerForeColor = Color.DarkBlue;
			row1BackColor = Color.AntiqueWhite;
			row1ForeColor = Color.Black;
			row2BackColor = Color.White;
			row2ForeColor = Color.Black;
			rowSelectionBackColor = Color.FromArgb(255, 255, 225);
			rowSelectionForeColor = Color.DarkBlue;
			cellSelectionBackColor = Color.Azure;
			gridColor = Color.FromArgb(172, 168, 153);
			rowHeight = 36;
			headerHeight = 24;
			columns = columns_;
			icon = null;
		}

		/// <summary>
		/// Internal, so only code in this assembly can subscribe; it is raised with a null sender
		/// and null event args, so handlers must not read either.
		/// </summary>
		internal event System.EventHandler __visualPropertyChanged;


		/// <summary>
		/// This function was added to fire the visualPropertyChanged event.
		/// </summary>
		private void VisualSettingsChanged()
		{
			// Checking for null first avoids a NullReferenceException when nobody has subscribed.
			if(__visualPropertyChanged != null)
			{
				__visualPropertyChanged(null, null);
			}
		}

		/// <summary>
		/// gets the width of a row, the sum of the visible column widths
		/// </summary>
		public int RowWidth
		{
			get
			{
				int width = 0;
				// Example: widths 50, 80 and 40, where the second column has PositionX -300, give
				// 50 + 40 = 90; an empty collection gives 0.
				for(int i = 0; i < this.columns.Count; i++)
				{
					if(this.columns[i].PositionX != -300)
						width = width + columns[i].Width;
				}
				return width;
			}
		}

		/// <summary>
		/// gets or sets this table's columns
		/// </summary>
		public MySettingsColumnsCollection Columns
		{
			get
			{
				return columns;
			}
			// Unlike the other setters, this one raises no change event.
			set
			{
				columns = value;
			}
		}
		
		/// <summary>
		/// gets or sets the row height
		/// </summary>
		public int RowHeight
		{
			get
			{
				return rowHeight;
			}
			set
			{
				rowHeight = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or sets the header's height
		/// </summary>
		public int HeaderHeight
		{
			get
			{
				return headerHeight;
			}
			set
			{
				headerHeight = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or sets the header's background color
		/// </summary>
		public Color HeaderBackColor
		{
			get
			{
				return headerBackColor;
			}
			set
			{
				headerBackColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or sets the header's font color
		/// </summary>
		public Color HeaderForeColor
		{
			get
			{
				return headerForeColor;
			}
			set
			{
				headerForeColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or set's the background color of odd rows
		/// </summary>
		public Color Row1BackColor
		{
			get
			{
				return row1BackColor;
			}
			set
			{
				row1BackColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or sets the font color of odd rows
		/// </summary>
		public Color Row1ForeColor
		{
			get
			{
				return row1ForeColor;
			}
			set
			{
				row1ForeColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or set's the background color of even rows
		/// </summary>
		public Color Row2BackColor
		{
			get
			{
				return row2BackColor;
			}
			set
			{
				row2BackColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or sets the font color of even rows
		/// </summary>
		public Color Row2ForeColor
		{
			get
			{
				return row2ForeColor;
			}
			set
			{
				row2ForeColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or set's the back color of a selected row
		/// </summary>
		public Color RowSelectionBackColor
		{
			get
			{
				return rowSelectionBackColor;
			}
			set
			{
				rowSelectionBackColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or sets the fore color of a selected row
		/// </summary>
		public Color RowSelectionForeColor
		{
			get
			{
				return rowSelectionForeColor;
			}
			set
			{
				rowSelectionForeColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or sets the selection color of a selected cell
		/// </summary>
		public Color CellSelectionBackColor
		{
			get
			{
				return cellSelectionBackColor;
			}
			set
			{
				cellSelectionBackColor = value;
				VisualSettingsChanged();
			}
		}

		/// <summary>
		/// gets or sets the color of the grid
		/// </summary>
		public Color GridColor
		{
			get
			{
				return gridColor;
			}
			set
			{
				gridColor = value;
				VisualSettingsChanged();
			}
		}
		/// <summary>
		/// gets or sets the icon of this table
		/// </summary>
		public Icon Icon
		{
			get
			{
				return icon;
			}
			set
			{
				// Stores a new Icon built from the given one at its own width and height, so this
				// object holds its own instance rather than the caller's.
				icon = new Icon(value, value.Width, value.Height);
				VisualSettingsChanged();
			}
		}
	}
}
