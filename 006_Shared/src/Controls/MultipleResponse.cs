/*
 * Edits a multiple-response question: a grid with letter, tick and one wide text column, where the
 * designer allows several rows to be ticked. The constructor builds the columns and header, seeds
 * the rows, selects the text cell and passes grid edits on to component_Changed. GetSaveStuff
 * writes a leading "false", then tick, text and an empty entry for each row that has text.
 * SetSaveStuff therefore reads triples from index 1 and ignores both the leading entry and each
 * third entry. Initialize takes two column headings from the fixed parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class MultipleResponse : BaseComponent
	{
        private MyGrid grid;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public MultipleResponse()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

          	grid.Table = new MyTable();
            MySettingsColumnsCollection columns = new MySettingsColumnsCollection();
            columns.AddColumn(20, MySettingsColumnStyle.Letters);
            columns.AddColumn(60, MySettingsColumnStyle.CheckImage);
            // The text column is Constants.fullWidth less 100, and the letter and tick columns use
            // 80 of that margin.
            columns.AddColumn(Constants.fullWidth - 100, MySettingsColumnStyle.Text);
            grid.Table.Styles = new MySettings(columns);

            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Center);
            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Center);
            grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Left);

            grid.Table.NewRow(7);
            grid.UpdateControlSize();

            // Column index 2 is the text column, so selection starts in the first row's text.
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
            // Fills the flag slot so the list keeps the triple layout from index 1. SetSaveStuff
            // never reads it.
            saveStuff.Add("false");
            for (int i = 0; i < grid.Table.Rows.Count -1; i++)
            {
                // Only rows with text are kept, so a ticked row without text is dropped. Three
                // kept rows give 1 + 3 × 3 = 10 entries.
                if (grid.Table.Rows[i].Cells[2].Value != "")
                {
                    saveStuff.Add(grid.Table.Rows[i].Cells[1].Value);
                    saveStuff.Add(grid.Table.Rows[i].Cells[2].Value);
                    saveStuff.Add("");
                }
            }
            return saveStuff; 
        }

        public override void SetSaveStuff(ArrayList saveStuff)
        {
            try
            {
                grid.Table.Rows.Clear();
                // With 10 entries, i runs 1, 4, 7. Index i + 2 is never read, so a final triple
                // missing its third entry still loads, but one missing its text entry throws.
                for (int i = 1; i < saveStuff.Count; i+=3)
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
