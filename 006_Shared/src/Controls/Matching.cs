/*
 * Edits a matching question: a grid with a letter column and two text columns, where each row
 * pairs a left item with its match. The constructor builds the columns and header, seeds the rows,
 * selects the first text cell and passes grid edits on to component_Changed. GetSaveStuff flattens
 * the non-blank rows into a list of alternating left and right values. SetSaveStuff rebuilds the
 * rows from such a list and adds a trailing empty row. Initialize takes the two column headings
 * from the fixed parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class Matching : BaseComponent
	{
        private MyGrid grid;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Matching()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            grid.Table = new MyTable();
            MySettingsColumnsCollection columns = new MySettingsColumnsCollection();
            columns.AddColumn(20,       MySettingsColumnStyle.Letters);
            // The two text columns split what is left after 40 pixels, and the letter column uses
            // 20 of those. With a width of 440, each text column gets (440 - 40) / 2 = 200, and
            // integer division drops an odd pixel.
            columns.AddColumn((Constants.fullWidth - 40) / 2, MySettingsColumnStyle.Text);
            columns.AddColumn((Constants.fullWidth - 40) / 2, MySettingsColumnStyle.Text);
            grid.Table.Styles = new MySettings(columns);

            // The header gets one cell per column, so header indexes 1 and 2 match the text
            // columns set in Initialize.
            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Center);
            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Left);
            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Left);

            grid.Table.NewRow(7);
            grid.UpdateControlSize();

            // Column index 1 is the first text column, so selection skips the letter column.
            grid.SelectionIndex = new Point(1,0);
            grid.MaxColumnCount = columns.Count;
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
            // The loop stops before the last row, which is the empty row that SetSaveStuff always
            // appends. Rows with both cells empty are skipped.
            for (int i = 0; i < grid.Table.Rows.Count -1; i++)
            {
                if (grid.Table.Rows[i].Cells[1].Value != ""
                    || grid.Table.Rows[i].Cells[2].Value != "")
                {
                    // Each kept row adds exactly two entries. For example, rows ("cat","meow"),
                    // ("",""), ("dog","") give ["cat","meow","dog",""].
                    saveStuff.Add(grid.Table.Rows[i].Cells[1].Value);
                    saveStuff.Add(grid.Table.Rows[i].Cells[2].Value);
                }
            }
            return saveStuff; 
        }

        public override void SetSaveStuff(ArrayList saveStuff)
        {
            try
            {
                grid.Table.Rows.Clear();
                // Reads pairs. An odd count makes saveStuff[i + 1] go out of range, and a null
                // entry fails on ToString.
                for (int i = 0; i < saveStuff.Count; i+=2)
                {
                    MyRow row   = grid.Table.NewRow();

                    row.Cells[1].Value = saveStuff[i].ToString(); 
                    row.Cells[2].Value = saveStuff[i + 1].ToString(); 

                    grid.Table.Rows.AddRow(row);
                }
                // Adds the trailing empty row that GetSaveStuff leaves out through Rows.Count - 1.
                grid.Table.Rows.AddRow(grid.Table.NewRow());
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

            // The headings are cleared first, so with fewer than two parameters they stay blank.
            // The early return also skips Invalidate and base.Initialize.
            if (fixedParams == null || fixedParams.Count < 2)
                return;

            grid.Table.Header[1].Value = fixedParams[0].ToString();
            grid.Table.Header[2].Value = fixedParams[1].ToString();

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
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.Dock = System.Windows.Forms.DockStyle.Top;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.MultipleTicks = true;
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(Constants.fullWidth, Constants.componentHeight);
            this.grid.TabIndex = 0;
            // 
            // MultipleResponse
            // 
            this.Controls.Add(this.grid);
            this.Name = "MultipleResponse";
            this.Size = new System.Drawing.Size(Constants.fullWidth, Constants.componentHeight);
            this.ResumeLayout(false);

        }
		#endregion

        private void grid_componentChanged(object sender, System.EventArgs e)
        {
            component_Changed();
        }
    }
}
