/*
 * Edits a multiple-choice question: a grid with a letter column, a tick column and two text
 * columns, plus an allow-feedback checkbox that shows or hides the fourth column. The constructor
 * builds the columns and header, sets single-tick mode and passes grid edits on to
 * component_Changed. GetSaveStuff writes the feedback flag and then a triple of tick, text and
 * feedback for each non-blank row. SetSaveStuff rebuilds the rows from that list and applies the
 * flag by driving the checkbox handler, which resizes the columns. Initialize takes three headings
 * and the checkbox caption from the fixed parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class MultipleChoice : BaseComponent
	{
        private MyGrid grid;
        private System.Windows.Forms.CheckBox chkAllowFeedback;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public MultipleChoice()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

          	grid.Table = new MyTable();
            grid.TabIndex = 1;
            MySettingsColumnsCollection columns = new MySettingsColumnsCollection();
            columns.AddColumn(20, MySettingsColumnStyle.Letters);
            columns.AddColumn(60, MySettingsColumnStyle.CheckImage);
            // The text columns split what is left after 100 pixels, of which the letter (20) and
            // tick (60) columns take 80.
            columns.AddColumn((Constants.fullWidth - 100) / 2, MySettingsColumnStyle.Text);
            columns.AddColumn((Constants.fullWidth - 100) / 2, MySettingsColumnStyle.Text);
            grid.Table.Styles = new MySettings(columns);

            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Center);
            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Center);
            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Left);
            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Left);
            chkAllowFeedback.Text = "";

            grid.Table.NewRow(7);

            // This must come after Styles is assigned. The box was checked by the designer, so
            // this change fires the handler, which hides column 3 and adds its width to column 2.
            // With text columns 170 wide, column 2 becomes 340.
            chkAllowFeedback.Checked = false;
            chkAllowFeedback.TabIndex = 0;

            grid.UpdateControlSize();

            // Replaces the designer's true, so only one row can be ticked.
            grid.MultipleTicks = false;

            grid.SelectionIndex = new Point(2,0);
            grid.MaxColumnCount  = columns.Count;
            grid.ShowCellEditor();
            grid.AddEvent();
            grid.componentChanged += new EventHandler(grid_componentChanged);
		}
        public MySettings Visual
        {
            get {return grid.Table.Styles;}
            set {grid.Table.Styles = value;}
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region INotificationUser Members

        public override ArrayList GetSaveStuff()
        {
            ArrayList saveStuff = new ArrayList();
            // The flag takes index 0, so SetSaveStuff starts its triples at index 1.
            saveStuff.Add(chkAllowFeedback.Checked.ToString());
            for (int i = 0; i < grid.Table.Rows.Count -1; i++)
            {
                // A row is kept when its text or feedback cell has content, and its tick cell is
                // saved either way. Two kept rows give 1 + 2 × 3 = 7 entries.
                if (grid.Table.Rows[i].Cells[2].Value != ""
                    || grid.Table.Rows[i].Cells[3].Value != "")
                {
                    saveStuff.Add(grid.Table.Rows[i].Cells[1].Value);
                    saveStuff.Add(grid.Table.Rows[i].Cells[2].Value);
                    saveStuff.Add(grid.Table.Rows[i].Cells[3].Value);
                }
            }
            return saveStuff; 
        }

        public override void SetSaveStuff(ArrayList saveStuff)
        {
            try
            {
                grid.Table.Rows.Clear();
                // A count that is not one more than a multiple of 3 sends an index out of range,
                // which is wrapped below.
                for (int i = 1; i < saveStuff.Count; i+=3)
                {
                    MyRow row   = grid.Table.NewRow();

                    row.Cells[1].Value = saveStuff[i].ToString(); 
                    row.Cells[2].Value = saveStuff[i + 1].ToString(); 
                    row.Cells[3].Value = saveStuff[i + 2].ToString(); 

                    grid.Table.Rows.AddRow(row);
                }
                grid.Table.Rows.AddRow(grid.Table.NewRow());

                // The handler shifts widths relative to their current values, so the number of
                // calls sets the final layout. The first assignment matches the current state and
                // fires nothing. Starting unchecked with column 2 at 340 and loading True: the
                // first call gives 510, setting Checked fires the handler for 340, and the second
                // call gives 170 and places column 3 after it. The reverse path ends at 340.
                if (chkAllowFeedback.Checked != Convert.ToBoolean(saveStuff[0].ToString()))
                {
                    chkAllowFeedback.Checked = !Convert.ToBoolean(saveStuff[0].ToString());
                    chkAllowFeedback_CheckedChanged(null, null);
                    chkAllowFeedback.Checked = Convert.ToBoolean(saveStuff[0].ToString());
                    chkAllowFeedback_CheckedChanged(null, null);
                }
                grid.UpdateControlSize();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception that keeps only the inner message.
                throw new Exception("Loading data failed.\n" + ex.Message);
            }
        }
        
        public override void Initialize()
        {
            ArrayList fixedParams   = GetListOfFixedParameters();
            grid.Table.Header[1].Value = "";
            grid.Table.Header[2].Value = "";
            grid.Table.Header[3].Value = "";
            chkAllowFeedback.Text = "";

            // The parameters are three headings followed by the checkbox caption. With fewer than
            // four, everything stays blank, and Invalidate and base.Initialize are skipped.
            if (fixedParams == null || fixedParams.Count < 4)
                return;

            grid.Table.Header[1].Value = fixedParams[0].ToString();
            grid.Table.Header[2].Value = fixedParams[1].ToString();
            grid.Table.Header[3].Value = fixedParams[2].ToString();
            chkAllowFeedback.Text = fixedParams[3].ToString();

            grid.Invalidate();
            base.Initialize();
        }
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.grid = new MyGrid();
            this.chkAllowFeedback = new System.Windows.Forms.CheckBox();
            this.chkAllowFeedback.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.grid.Location = new System.Drawing.Point(0, 32);
            this.grid.MultipleTicks = true;
            this.grid.Name = "grid";
            this.grid.SelectionIndex = new System.Drawing.Point(2, 3);
            this.grid.Size = new System.Drawing.Size(Constants.fullWidth, Constants.componentHeight);
            this.grid.TabIndex = 0;
            // 
            // chkAllowFeedback
            // 
            this.chkAllowFeedback.Checked = true;
            this.chkAllowFeedback.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAllowFeedback.Location = new System.Drawing.Point(0, 4);
            this.chkAllowFeedback.Name = "chkAllowFeedback";
            this.chkAllowFeedback.TabIndex = 1;
            this.chkAllowFeedback.Text = "Allow feedback";
            this.chkAllowFeedback.Size = new System.Drawing.Size(296, 24);
            this.chkAllowFeedback.CheckedChanged += new System.EventHandler(this.chkAllowFeedback_CheckedChanged);
            // 
            // MultipleChoice
            // 
            this.Controls.Add(this.chkAllowFeedback);
            this.Controls.Add(this.grid);
            this.Name = "MultipleChoice";
            this.Size = new System.Drawing.Size(Constants.fullWidth, Constants.componentHeight+32);
            this.ResumeLayout(false);

        }
		#endregion

        private void chkAllowFeedback_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!chkAllowFeedback.Checked)
            {
                // Moves column 3 out of view at -300, widens column 2 into its space, and limits
                // the grid to three columns.
                grid.Table.Styles.Columns[3].PositionX = -300;
                grid.Table.Styles.Columns[2].Width += grid.Table.Styles.Columns[3].Width;
                grid.MaxColumnCount = 3;
                grid.UpdateControlSize();
            }
            else
            {
                // Shrinks column 2 back and places column 3 right after column 2's new end.
                // Running this branch twice in a row shrinks column 2 twice.
                grid.Table.Styles.Columns[2].Width -= grid.Table.Styles.Columns[3].Width;
                grid.Table.Styles.Columns[3].PositionX = grid.Table.Styles.Columns[2].PositionX + grid.Table.Styles.Columns[2].Width;
                grid.MaxColumnCount = 4;
                grid.UpdateControlSize();
           }
        }
        private void grid_componentChanged(object sender, System.EventArgs e)
        {
            component_Changed();
        }
    }
}
