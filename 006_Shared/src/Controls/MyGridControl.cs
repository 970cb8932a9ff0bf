/*
 * Draws an editable, keyboard-driven grid on a double-buffered panel inside an auto-scrolling
 * carrier panel, with one borderless text box over the selected cell as the only editor. The text
 * box's key handlers write its text into the table cell, move selectionIndex and call
 * ShowCellEditor. ShowCellEditor repositions the editor and moves the hidden txtInput box, which
 * the carrier then scrolls into view. txtInput also holds a "1" flag from KeyDown to KeyUp, so a
 * move already made on KeyDown is not repeated. AddEvent links column setting changes to
 * UpdateControlSize, and MySettingsColumnsCollection places each added column right after the ones
 * before it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace Shared.Controls
{
	/// <summary>
	/// Control MyGrid
	/// </summary>
    public partial class MyGrid : System.Windows.Forms.UserControl
    { 
        private Shared.Controls.MyPanel panel;
        private System.Windows.Forms.TextBox txtInput;
        private System.Windows.Forms.Panel panelText;
        private System.Windows.Forms.TextBox txtText;
        private System.Windows.Forms.Panel pnlCarrier;
        
        /// <summary>
        /// X is the column index and Y the row index of the selected cell; keyboard moves keep X at
        /// 1 or more, so column 0 is never selected from the keyboard.
        /// </summary>
        private Point selectionIndex; 
        private Rectangle selectionRect;
        private string editingCompleted; 
        private MyTable table;
        private Icon iconChecked; 
        private bool canSelectTick;
        private bool isMultipleTicksEnabled;
        /// <summary>
        /// Navigation keeps X within 1..maxColumnCount-1, and painting stops before column
        /// maxColumnCount.
        /// </summary>
        private int maxColumnCount;

        #region EVENT - componentChanged

        /// <summary>
        /// Raised with a null sender and null args after a check cell is toggled, or after a key
        /// other than an arrow edits a cell.
        /// </summary>
        public event EventHandler componentChanged;
		
		#endregion

		#region Component Designer generated code
		
		/// <summary>
		/// Nests the controls as carrier, then grid panel, then the hidden txtInput and panelText,
		/// with txtText inside panelText; the carrier scrolls because the grid panel is later sized
		/// to the full grid.
		/// </summary>
		private void InitializeComponent()
        {
            this.panel = new Shared.Controls.MyPanel();
            this.txtInput = new System.Windows.Forms.TextBox();
            this.panelText = new System.Windows.Forms.Panel();
            this.txtText = new System.Windows.Forms.TextBox();
            this.pnlCarrier = new System.Windows.Forms.Panel();
            this.panel.SuspendLayout();
            this.panelText.SuspendLayout();
            this.pnlCarrier.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Controls.Add(this.txtInput);
            this.panel.Controls.Add(this.panelText);
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.TabIndex = 0;
            this.panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
            this.panel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Paint);
            // 
            // txtInput
            // 
            this.txtInput.AcceptsReturn = true;
            this.txtInput.AcceptsTab = true;
            this.txtInput.Location = new System.Drawing.Point(8, 8);
            this.txtInput.Multiline = true;
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(16, 64);
            this.txtInput.TabIndex = 1;
            this.txtInput.Text = "";
            this.txtInput.Visible = false;
            // 
            // panelText
            // 
            this.panelText.Controls.Add(this.txtText);
            this.panelText.Location = new System.Drawing.Point(32, 8);
            this.panelText.Name = "panelText";
            this.panelText.Size = new System.Drawing.Size(104, 32);
            this.panelText.TabIndex = 2;
            this.panelText.Visible = false;
            // 
            // txtText
            // 
            this.txtText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtText.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.txtText.Location = new System.Drawing.Point(8, 8);
            this.txtText.Name = "txtText";
            this.txtText.Size = new System.Drawing.Size(88, 14);
            this.txtText.TabIndex = 3;
            this.txtText.Text = "celleditor";
            this.txtText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtText_KeyDown);
            this.txtText.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtText_KeyUp);
            // 
            // pnlCarrier
            // 
            this.pnlCarrier.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right;
            this.pnlCarrier.AutoScroll = true;
            this.pnlCarrier.Controls.Add(this.panel);
            this.pnlCarrier.Location = new System.Drawing.Point(0, 0);
            this.pnlCarrier.Name = "pnlCarrier";
            this.pnlCarrier.Size = new System.Drawing.Size(272, 248);
            this.pnlCarrier.TabIndex = 2;
            // 
            // MyGrid
            // 
            this.Controls.Add(this.pnlCarrier);
            this.Name = "MyGrid";
            this.Size = new System.Drawing.Size(272, 248);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MyGrid_Paint);
            this.panel.ResumeLayout(false);
            this.panelText.ResumeLayout(false);
            this.pnlCarrier.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region Properties

        public int MaxColumnCount
        {
            get
            {
                return this.maxColumnCount;
            }
            set
            {
                this.maxColumnCount = value;
            }
        }

        public Point SelectionIndex
        {
            get { return this.selectionIndex; }
            set { this.selectionIndex = value; }
        } 

        public MyTable Table
        {
            get { return table; }
            set { table = value; }
        }
        /// <summary>
        /// Reads and writes table.Styles directly, so Table must be set before this property is
        /// used.
        /// </summary>
        public MySettings Visual
        {
            get { return table.Styles; }
            set { table.Styles = value; }
        }

        /// <summary>
        /// When false, Enter on a check column clears that column in every row before toggling the
        /// selected cell, so at most one tick remains.
        /// </summary>
        public bool MultipleTicks
        {
            get { return isMultipleTicksEnabled; }
            set { isMultipleTicksEnabled = value; }
        }

		#endregion

		#region Functions
        //function for changed event of visual property
        public void AddEvent()
        {
            // Call this once Table and its Styles exist; each call adds another subscription, so
            // calling it twice runs UpdateControlSize twice for each change.
            table.Styles.__visualPropertyChanged += 
                new EventHandler(this.Styles___visualPropertyChanged);

            // Only columns present at the time of the call are subscribed; columns added later
            // raise no layout update here.
            for(int ix = 0; ix < table.Styles.Columns.Count; ix++)
            {
                table.Styles.Columns[ix].__visualPropertyChanged +=
                    new EventHandler(this.MyGrid___visualPropertyChanged);
            }
        }
        //función para actualizar los tamanios del control
		public void UpdateControlSize()
		{
            // Running sum of widths, so each column starts where the previous columns end: widths
            // 20, 100 and 60 give PositionX 0, 20 and 120.
            int columnsWidth = 0; 
            for (int ix = 0; ix < table.Styles.Columns.Count; ix++)
            {
                // A column whose PositionX is -300 keeps that value, but its width still counts
                // toward the offsets of the columns after it.
                if (table.Styles.Columns[ix].PositionX != -300)
                {
                    table.Styles.Columns[ix].PositionX = columnsWidth;
                }
                columnsWidth += table.Styles.Columns[ix].Width; 
            }

            // Height covers the header plus every row: 3 rows of 20 with a header of 24 give
            // 3*20+24+1 = 85. Width comes from RowWidth, not from the column sum.
            panel.Size = new Size(table.Styles.RowWidth + 1, 
                table.Rows.Count * table.Styles.RowHeight + 
                table.Styles.HeaderHeight + 1);
                        
            // Re-places the editor so it follows the new column offsets and panel size.
            ShowCellEditor();

            panel.Invalidate(); 
		}
        //function for clear grid
        public void ClearStuff()
        {
            // Leaves one empty row, so the editor always has a row to sit in.
            this.table.Rows.Clear();
            this.table.Rows.AddRow(this.table.NewRow());
        }
        //text editor key down
        private void txtText_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Works on a copy; selectionIndex changes only when keyAction becomes 1.
            Point index = new Point(this.selectionIndex.X, this.selectionIndex.Y);
            int keyAction = 0;

			// When the whole text is selected, the first Left only collapses the selection and
			// does not move.
			if (e.KeyCode == Keys.Left && this.txtText.SelectionLength == this.txtText.Text.Length && this.txtText.Text != "")
			{
				this.txtText.SelectionLength = 0;
				return;
			}

			if (e.KeyCode == Keys.Left)
			{
				// Left leaves the cell only when the caret is at the start with nothing selected,
				// or the cell is empty.
				if ((this.txtText.SelectionStart == 0 && this.txtText.SelectionLength == 0) || this.txtText.Text == "")
				{
					// Wraps from column 1 to the last column of the previous row: with
					// maxColumnCount 4, (1,2) becomes (3,1).
					if (index.X == 1)
					{
						index.X = this.maxColumnCount - 1;
						index.Y -= 1;
					}
					else
					{
						index.X -= 1;
					}
					keyAction = 1;
				}
			}
			if (e.KeyCode == Keys.Right)
			{
				// Right leaves the cell only when the caret is at the end of the text, wrapping
				// from the last column to column 1 of the next row.
				if (this.txtText.SelectionStart >= this.txtText.Text.Length)
				{
					if (index.X == this.maxColumnCount - 1)
					{
						index.X = 1;
						index.Y += 1;
					}
					else
					{
						index.X += 1;
					}
					keyAction = 1;
				}
			}

			// Clamping after wrapping: Left at (1,0) gives (3,-1), which becomes (3,0), so the
			// caret stays in the first row.
			if (index.Y < 0)
			{
				index.Y = 0;
			}

			if (index.Y > table.Rows.Count - 1)	
			{
				index.Y = table.Rows.Count - 1;
			}

			if (index.X < 1)
			{
				index.X = 1;
			}

			if (index.X > this.maxColumnCount - 1)
			{
				index.X = this.maxColumnCount - 1;
			}


			if (keyAction == 1)
			{
				// The old cell's text is stored before the selection moves, except for check
				// columns and locked cells.
				if (table.Styles.Columns[this.selectionIndex.X].Style != Shared.Controls.MySettingsColumnStyle.CheckImage
					&& !this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Locked)
				{
					this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Value = txtText.Text;
				}

				this.selectionIndex = index;
				this.ShowCellEditor();
				txtText.Tag = this.editingCompleted;
				// Tells txtText_KeyUp that this key already moved, so on release it only selects
				// all text and returns.
				this.txtInput.Text = "1";
			}

        	panel.Invalidate();
        }

        protected bool txtText_ProcessDialogKey(Keys keyData)
        {
            System.Windows.Forms.MessageBox.Show("Override: " + keyData);
            base.ProcessDialogKey(keyData);
            return true;
        }

        private void txtText_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Consumes the flag set by KeyDown, so the same key press is not handled twice.
			if(this.txtInput.Text == "1")
			{
				this.txtInput.Text = "";
                this.txtText.SelectAll();
				return;
			}
			Point index = new Point(selectionIndex.X, selectionIndex.Y);
			int keyAction = 0;
			// Any key except Enter, Escape and Shift+Delete, typed into an editable non-check
			// cell, may append a row when the last row is selected.
			if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape )
			 {
				if(e.KeyCode != Keys.Delete || (Control.ModifierKeys & Keys.Shift) == 0)
				{
                    if (table.Styles.Columns[this.selectionIndex.X].Style != Shared.Controls.MySettingsColumnStyle.CheckImage
                        && !this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Locked)
                    {
                        CheckIfWeHaveToAddOneRow(index.Y);
                    }
				}
			} 

            if (e.KeyCode == Keys.Enter)
            {
                keyAction = 1;
            }
            if (e.KeyCode == Keys.Escape)
            {
                keyAction = -1;
            }
            // Steps back by the control height divided by HeaderHeight rows: a height of 248 and a
            // header of 24 give 10 rows (integer division).
            if (e.KeyCode == Keys.PageUp)
            {
                keyAction = 1;
                index.Y -= (base.Height / table.Styles.HeaderHeight);
            }

            if (e.KeyCode == Keys.PageDown)
            {
                keyAction = 1;
                // Steps forward by the rows visible below the header: a carrier of 248, a header
                // of 24 and rows of 20 give (248-24)/20 = 11.
                index.Y += ((this.pnlCarrier.Height - table.Styles.HeaderHeight) / table.Styles.RowHeight); 
            }

            if (e.KeyCode == Keys.Up)
            { 
                index.Y -= 1;
                keyAction = 1;
            }
            if (e.KeyCode == Keys.Down)
            {
                index.Y += 1;
                keyAction = 1;
            }
            //control the range of x and y
            if (index.Y < 0)
            {
                // Clamps Y into 0..Rows.Count-1 and X into 1..maxColumnCount-1, so PageUp and
                // PageDown stop at the first and last rows.
                index.Y = 0;
            }
            if (index.Y > table.Rows.Count - 1)
            {
                index.Y = table.Rows.Count - 1; 
            }
            if (index.X < 1)
            {
                index.X = 1; 
            } 
            if (index.X > this.maxColumnCount - 1)
            {
                index.X = this.maxColumnCount - 1; 
            } 

            // Shift+Delete with two rows resets the table to one empty row; with one row nothing
            // is removed.
            if (e.KeyCode == Keys.Delete && (Control.ModifierKeys & Keys.Shift) != 0)
			{
				if(this.table.Rows.Count == 2)
				{
					this.ClearStuff();
					this.selectionIndex.Y = 0;
					this.UpdateControlSize();
				}
				if(this.table.Rows.Count > 2)
				{
					// The last row is never deleted this way and is left in place.
					if(this.selectionIndex.Y == this.table.Rows.Count-1)
						return;
					
					// Deleting the second-to-last row moves the selection up one: with 5 rows and
					// row 3 selected, row 3 is removed and Y becomes 2.
					bool lastSelectedRow = (this.selectionIndex.Y == this.table.Rows.Count-2);
					this.table.Rows.RemoveAt(this.selectionIndex.Y);

					if (lastSelectedRow)
					{
						this.selectionIndex.Y -= 1;
						this.CalcSelectionRectangle();
					}

					this.ShowCellEditor();
					this.UpdateControlSize();
				}
				txtText.Tag = this.editingCompleted;
				return;
            }
            else if (e.KeyCode == Keys.Enter && table.Styles.Columns[selectionIndex.X].Style == MySettingsColumnStyle.CheckImage)
            {
				if(!isMultipleTicksEnabled)
				{
					for(int i = 0; i < table.Rows.Count; i++)
					{
						// Check values are stored as Boolean strings from Convert.ToString.
						table.Rows[i].Cells[selectionIndex.X].Value = 
							Convert.ToString(false); 
					}
				}
                this.table.Rows[selectionIndex.Y].Cells[selectionIndex.X].Value = 
                    Convert.ToString(!Convert.ToBoolean(table.Rows[selectionIndex.Y].Cells[selectionIndex.X].Value)); 
                
				// Toggling a check in the last row can append a new row.
				CheckIfWeHaveToAddOneRow(selectionIndex.Y);
				panel.Invalidate();
				txtText.Tag = this.editingCompleted;
				if(componentChanged != null)
					componentChanged( null ,null );
				return;
            }
            else if (keyAction == 0)
            {
                // Non-navigation keys: a text cell takes the editor text on every key release,
                // while other columns and locked cells get an empty editor, so typed text never
                // shows there.
                if (table.Styles.Columns[selectionIndex.X].Style != MySettingsColumnStyle.Text)
                {
                    this.txtText.Clear();
                }
                else if (!this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Locked)
                {
                    table.Rows[selectionIndex.Y].Cells[selectionIndex.X].Value = txtText.Text;
                }

                if (this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Locked)
                {
                    this.txtText.Clear();
                }

                // The if has no braces, so componentChanged is raised only for keys other than
                // arrows.
                if (e.KeyCode != Keys.Left && e.KeyCode != Keys.Right && 
                    e.KeyCode != Keys.Up && e.KeyCode != Keys.Down)
                if(componentChanged != null)
					componentChanged( null ,null );
                return;
            }
            else if (keyAction == 1)
            {
                if (table.Styles.Columns[selectionIndex.X].Style != MySettingsColumnStyle.CheckImage
                    && !this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Locked)
                {
                    table.Rows[selectionIndex.Y].Cells[selectionIndex.X].Value = txtText.Text;
                }

                // Commits the old cell first, then moves and re-places the editor.
                this.selectionIndex = index;
                this.ShowCellEditor();
                txtText.Tag = this.editingCompleted; 
                // Enter on a text cell re-enters this handler as a Down key, so the cell is
                // committed and the selection moves one row down.
                if (e.KeyCode == Keys.Enter)
                    txtText_KeyUp(this, new KeyEventArgs(Keys.Down));
            }
			 
			panel.Invalidate();
        }

        public void ShowCellEditor()
        {
            // selectionRect is read below, so CalcSelectionRectangle must run first; the editor is
            // hidden and emptied before it is placed again.
            CalcSelectionRectangle();
            txtText.Visible = false;
            txtText.Tag = ""; 
            txtText.Text = ""; 

            // Pulls row 26 back to 25, keeping the selection within the 26 rows that are lettered
            // A to Z.
            if(selectionIndex.Y == 26)
            {
                selectionIndex.Y -= 1;
                    CalcSelectionRectangle();
            }
 
            panelText.Visible = true;
            panelText.BackColor = table.Styles.CellSelectionBackColor;
            // Insets the editor 3 px on each side: a 100x20 cell gives a 94x14 editor panel.
            panelText.Location = new Point(selectionRect.X + 3, selectionRect.Y + 3);
            panelText.Size = new Size(selectionRect.Width - 6, selectionRect.Height - 6);
            txtText.BackColor = panelText.BackColor;

            // Centers the text box vertically inside the editor panel.
            txtText.Location = new Point(2, (panelText.Height - txtText.Height) / 2); 
            txtText.Width = panelText.Width - 5;

            if (table.Styles.Columns[selectionIndex.X].Style == MySettingsColumnStyle.Text)
            {
                this.txtText.Text = this.table.Rows[this.selectionIndex.Y].Cells[this.selectionIndex.X].Value;
            }

            // Check columns and locked cells shrink the editor panel to width 0; txtText still
            // takes focus below, so it keeps receiving the keys that toggle ticks or move.
            if (table.Styles.Columns[selectionIndex.X].Style == MySettingsColumnStyle.CheckImage)
            {
                this.panelText.Width = 0;
            }
            if(table.Rows[selectionIndex.Y].Cells[selectionIndex.X].Locked == true)
            {
                this.panelText.Width = 0;
                this.txtText.Text = "";
            }
            txtText.Visible = true;
            txtText.Focus();  
            txtText.SelectAll();

            // Scrolls only after the selection, and any row correction above, are final.
            ScrollControl(); 
        }
        //función if we write some data in last row
        private void CheckIfWeHaveToAddOneRow(int y)
        {
            //this step is because ticks have two columns but the first is to insert the ticks
            //and the second is to enter information the problem is that in the first column 
            //you can add a new row but the one we should ad the row is in the second one
            if(    (table.Styles.Columns[selectionIndex.X].Style == MySettingsColumnStyle.CheckImage) 
                && (table.Rows[selectionIndex.Y].Cells.Count > 2)
                && table.Rows[selectionIndex.Y].Cells[selectionIndex.X+1].Locked)
            {
                return;
            }
            else
            {
                // Appends only when the last row is selected and there are fewer than 27 rows, so
                // the table never grows past 27 rows this way.
                if (y == table.Rows.Count - 1 && table.Rows.Count < 27)
                {
                    // An empty text cell does not append, so a new row appears only once something
                    // is typed.
                    if (txtText.Text == "" && table.Styles.Columns[selectionIndex.X].Style != 
                        MySettingsColumnStyle.CheckImage)
                    {
                        return;
                    }
                    // Stores the text first, so the value typed into the old last row is kept.
                    if(table.Styles.Columns[selectionIndex.X].Style != MySettingsColumnStyle.CheckImage)
                        table.Rows[selectionIndex.Y].Cells[selectionIndex.X].Value = txtText.Text;
                    
                    table.Rows.AddRow(table.NewRow());
                    // Uses the same size formula as UpdateControlSize, so the carrier can scroll
                    // to the new row.
                    panel.Size = new Size(table.Styles.RowWidth + 1, 
                        table.Rows.Count * table.Styles.RowHeight + 
                        table.Styles.HeaderHeight + 1);

                    ScrollControl(); 
                    panel.Invalidate();
                }
            }
        }
        //function to scroll the selected row into view
        private void ScrollControl()
        {
            // Hidden txtInput works as a scroll target: 4 rows plus 2 px tall, centered on the top
            // of the selected row. With RowHeight 20 and header 24, row 5 gives height 82 and top
            // 24+100-41 = 83.
            this.txtInput.Height = 4 * table.Styles.RowHeight + 2; 
            this.txtInput.Top = Convert.ToInt32(table.Styles.HeaderHeight + selectionIndex.Y * 
                table.Styles.RowHeight - (this.txtInput.Height / 2)); 
            // The carrier scrolls so that this band, about two rows on each side of the selection,
            // is visible.
            pnlCarrier.ScrollControlIntoView(txtInput);
        }
		#endregion

		#region Events

		private void MyGrid_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{			
			// Repainting the outer control forces the grid panel to repaint as well.
			this.panel.Invalidate();
		}       
        private void panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Paints column by column: first the header cell, then every row of that column.
            Graphics g = e.Graphics;
            Pen pen = new Pen(table.Styles.GridColor);
            Font myFont = new Font("Verdana", 8);
            String cellValue = "";
            SizeF s = new SizeF(0,0);
            SolidBrush brush = new SolidBrush(table.Styles.HeaderForeColor);
            for(int i = 0; i < this.table.Header.Count; i++)
            {
                // Columns at maxColumnCount or beyond are never drawn.
                if(i >= this.maxColumnCount)
                {
                    return;
                }
                int columnWidth = this.table.Styles.Columns[i].Width;

                // If the next column is at -300, this column is drawn wide enough to cover it; the
                // check is skipped for the last two header entries.
                if(i < this.table.Header.Count - 2)
                    if (this.table.Styles.Columns[i+1].PositionX == -300)
                        columnWidth += this.table.Styles.Columns[i+1].Width; 


                //draw column
                g.FillRectangle(new SolidBrush(table.Styles.HeaderBackColor),
                    table.Styles.Columns[i].PositionX, 0, columnWidth, table.Styles.HeaderHeight);
                g.DrawRectangle(pen, 
                    table.Styles.Columns[i].PositionX, 
                    0,
                    columnWidth,
                    table.Styles.HeaderHeight);
                
                // Write the column names
                cellValue = this.table.Header[i].Value; 
                s = g.MeasureString(cellValue, myFont); 

                if (this.table.Header[i].Alignment == MySettingsColumnAlign.Left)
                {
                    g.DrawString(cellValue, myFont, brush, 
                        table.Styles.Columns[i].PositionX + 5,
                        (table.Styles.HeaderHeight - s.Height) / 2);
                }
                else
                {
                    g.DrawString(cellValue, myFont, brush, 
                        table.Styles.Columns[i].PositionX + ((columnWidth - s.Width) / 2),
                        (table.Styles.HeaderHeight - s.Height) / 2);
                }

                for(int j = 0; j < table.Rows.Count; j++)
                {
                    Color foreColor = table.Styles.Row1ForeColor;
                    Color backColor = table.Styles.Row1BackColor;
                    // Even rows use the Row2 colors, so row 0 (A) uses Row2 and row 1 uses Row1.
                    if(j % 2 == 0)
                    {
                        foreColor = table.Styles.Row2ForeColor;
                        backColor = table.Styles.Row2BackColor;
                    }
					// Skips the letter cell of the last row, leaving the new-row slot unlabeled,
					// unless that row has a locked third cell.
					if((table.Styles.Columns[i].Style != MySettingsColumnStyle.Letters) || (j != table.Rows.Count - 1) ||
						((table.Rows[j].Cells.Count >= 3) && table.Rows[j].Cells[2].Locked))
					{
						//dibuja el color a las otras filas
						g.FillRectangle(new SolidBrush(backColor),
							table.Styles.Columns[i].PositionX, 
							table.Styles.HeaderHeight + table.Styles.RowHeight * j,
							columnWidth,
							table.Styles.RowHeight);

						// The selected cell gets the selection fill and an inner border 2 px
						// inside.
						if(selectionIndex.X == i && selectionIndex.Y == j)
						{
							//cambia el color a la celda actual
							g.FillRectangle(new SolidBrush(table.Styles.CellSelectionBackColor),
								table.Styles.Columns[i].PositionX, 
								table.Styles.HeaderHeight + table.Styles.RowHeight * j,
								columnWidth,
								table.Styles.RowHeight);

							g.DrawRectangle(pen, 
								table.Styles.Columns[i].PositionX + 2, 
								table.Styles.HeaderHeight + table.Styles.RowHeight * j + 2,
								columnWidth - 4,
								table.Styles.RowHeight - 4);
						}
						//columna letra
						if(this.table.Styles.Columns[i].Style == MySettingsColumnStyle.Letters)
						{
							// Letter cells are then filled with the header background, covering
							// the selection fill.
							g.FillRectangle(new SolidBrush(this.table.Styles.HeaderBackColor),
								table.Styles.Columns[i].PositionX, 
								table.Styles.HeaderHeight + table.Styles.RowHeight * j,
								columnWidth,
								table.Styles.RowHeight);
						}
						
						g.DrawRectangle(pen, 
							table.Styles.Columns[i].PositionX, 
							table.Styles.HeaderHeight + table.Styles.RowHeight * j,
							columnWidth,
							table.Styles.RowHeight);

						if(table.Styles.Columns[i].Style == MySettingsColumnStyle.Text)
						{
							cellValue = this.table.Rows[j].Cells[i].Value;
							s = g.MeasureString(cellValue, myFont);
							// Text narrower than the column is drawn on one line, left-aligned or
							// centered; wider text wraps inside a rectangle inset 5 px on each
							// side.
							if(s.Width < columnWidth)
							{
								if (this.table.Rows[j].Cells[i].Alignment == MySettingsColumnAlign.Left)
								{
									g.DrawString(cellValue, myFont, 
										new SolidBrush(foreColor),
										table.Styles.Columns[i].PositionX + 5,
										table.Styles.HeaderHeight + 
										table.Styles.RowHeight * j + (table.Styles.RowHeight - s.Height) / 2);
								}
								else
								{
									g.DrawString(cellValue, myFont, 
										new SolidBrush(foreColor),
										table.Styles.Columns[i].PositionX + (columnWidth - s.Width) / 2,
										table.Styles.HeaderHeight + table.Styles.RowHeight * j + 
										(table.Styles.RowHeight - s.Height) / 2);
								}
							}
							else
							{
								g.DrawString(cellValue, myFont, 
									new SolidBrush(foreColor),
									new RectangleF(table.Styles.Columns[i].PositionX + 5, 
									table.Styles.HeaderHeight + table.Styles.RowHeight * j + 5,
									columnWidth - 10, table.Styles.RowHeight - 10));
							}
						}
						else if(table.Styles.Columns[i].Style == MySettingsColumnStyle.CheckImage)
						{
							// The check icon is drawn centered only when the cell value converts
							// to true.
							if(Convert.ToBoolean(table.Rows[j].Cells[i].Value))
							{
								g.DrawIcon(iconChecked, 
									table.Styles.Columns[i].PositionX + (columnWidth - iconChecked.Width) / 2,
									table.Styles.HeaderHeight + table.Styles.RowHeight * j + 
									(table.Styles.RowHeight - iconChecked.Height) / 2);
							}
						}
						else if(table.Styles.Columns[i].Style == MySettingsColumnStyle.Letters)
						{
							// The letter comes from the row index: row 0 gives 'A' and row 2 gives
							// 'C'.
							cellValue = Convert.ToChar('A' + j).ToString();
							s = g.MeasureString(cellValue, myFont);
                            if (this.table.Rows[j].Cells[i].Alignment == MySettingsColumnAlign.Left)
                            {
                                g.DrawString(cellValue, myFont, 
                                    new SolidBrush(foreColor),
                                    table.Styles.Columns[i].PositionX  + 5,
                                    table.Styles.HeaderHeight + 
                                    table.Styles.RowHeight * j + (table.Styles.RowHeight - s.Height) / 2);
                            }
                            else
                            {
                                g.DrawString(cellValue, myFont, 
                                    new SolidBrush(foreColor),
                                    table.Styles.Columns[i].PositionX + (columnWidth - s.Width) / 2,
                                    table.Styles.HeaderHeight + table.Styles.RowHeight * j + 
                                    (table.Styles.RowHeight - s.Height) / 2);
                            }
						}
						
					}// end if settingscolumn 
                }//end for a
            }//end for b
        }

		#endregion
		
		/// <summary>
		/// A change to the grid settings lays the grid out again.
		/// </summary>
		private void Styles___visualPropertyChanged(object sender, System.EventArgs e)
		{
			UpdateControlSize();
		}
		/// <summary>
		/// A change to a column's Width or Style lays the grid out again.
		/// </summary>
		private void MyGrid___visualPropertyChanged(object sender, System.EventArgs e)
		{
			UpdateControlSize();
		}
    }//fin clase

    public class MyPanel:System.Windows.Forms.Panel
    {
        public MyPanel()
        {
            // The panel paints only through its Paint handler, drawing into an off-screen buffer.
            this.SetStyle( ControlStyles.AllPaintingInWmPaint| 
                ControlStyles.UserPaint |ControlStyles.DoubleBuffer, 
                true);
        }
    }

    public class MySettingsColumn
    {
        private int width;
        private int positionX;
        private MySettingsColumnStyle style;

		/// <summary>
		/// Raised with a null sender only from the Width and Style setters.
		/// </summary>
		internal event EventHandler __visualPropertyChanged;
		private void VisualSettingsChanged() 
		{ 
			if(__visualPropertyChanged != null)
				__visualPropertyChanged( null, null );
		}

        //constructor
        public MySettingsColumn (int width_, 
            MySettingsColumnStyle style_, 
            int positionX_)
        {
            width = width_;
            style = style_;
            positionX = positionX_;
        }
        public int Width
        {
            get { return width; }
            set
            {
                width = value;
				VisualSettingsChanged();
            }
        }
        public MySettingsColumnStyle Style
        {
            get
            {
                return this.style;
            }
            set
            {
                this.style = value;
				VisualSettingsChanged();
            }
        }
        public int PositionX
        {
            get
            {
                return this.positionX;
            }
            set
            {
                // Raises no event, so UpdateControlSize can assign offsets without starting
                // another layout pass.
                this.positionX = value;
            }
        }
    }

    public class MySettingsColumnsCollection
    {
        private ArrayList	columnStyles;

        public MySettingsColumnsCollection()
        {
            columnStyles = new ArrayList();
        }
        /// <summary>
        /// Keeps the given list itself, so changes made through either reference show in both.
        /// </summary>
        public MySettingsColumnsCollection(ArrayList columnStyles_)
        {
            columnStyles = columnStyles_;
        }


        public void AddColumn(int width, 
            MySettingsColumnStyle style)
        {
            // A new column starts after all existing columns: existing widths 20 and 100 put it at
            // PositionX 120.
            int columnWidth = 0;
            for(int i = 0; i < columnStyles.Count; i++)
            {
                columnWidth += this[i].Width;
            }

            columnStyles.Add(new MySettingsColumn(width,
                style,
                columnWidth));
        }
        public MySettingsColumn this[int index] 
        {
            // Casts each stored item, so a list passed to the constructor must contain only
            // MySettingsColumn items.
            get { return (MySettingsColumn)columnStyles[index]; }
            set { columnStyles[index] = value; } 
        }
        public int Count 
        {
            get { return columnStyles.Count; }
        }
    }
}//fin namespace
