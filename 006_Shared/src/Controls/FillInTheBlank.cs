/*
 * Holds fill-in-the-blank answers in a grid with a narrow letters column and a wide text column,
 * one accepted answer per row. The constructor builds the table, adds seven rows, selects a cell,
 * opens the editor and forwards the grid's componentChanged to component_Changed. GetSaveStuff and
 * SetSaveStuff convert between grid rows and a list of answer strings. Both treat the last row as
 * a blank entry row that is never saved.
 */
using System;
using System.Windows.Forms;

using System.Collections;
using System.Drawing;


namespace Shared.Controls
{
	/// <summary>
    /// Summary description for FillInTheBlank.
	/// </summary>
	public class FillInTheBlank : BaseComponent
	{
		private MyGrid grid;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components = null;

		public FillInTheBlank()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			grid.Table = new MyTable();

			MySettingsColumnsCollection columns = new MySettingsColumnsCollection();

			columns.AddColumn(20, MySettingsColumnStyle.Letters);
			// The text column takes the full width less 40, which leaves room for the 20-wide
			// letters column.
			columns.AddColumn(Constants.fullWidth - 40, MySettingsColumnStyle.Text);

			
			grid.Table.Styles = new MySettings(columns);

			grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Center);
			grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Left);
			
			
			grid.Table.NewRow(7);
		
			grid.UpdateControlSize();

			grid.SelectionIndex = new Point(1, 0);
			grid.MaxColumnCount = columns.Count;
			grid.ShowCellEditor();
			grid.AddEvent();
			grid.componentChanged += new EventHandler(grid_componentChanged);
			
		}

		public MySettings Visual
		{
			get
			{
				return grid.Table.Styles;
			}
			set
			{
				grid.Table.Styles = value;
			}
		}
		
		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grid = new Shared.Controls.MyGrid();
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

		#region Generate XML
		/// <summary>
		/// Saved value - the non-empty answers the control has in it.
		/// </summary>
		/// <returns></returns>
		
		public override ArrayList GetSaveStuff()
		{
			ArrayList answers = new ArrayList();
			
			// The loop stops before the last row, so the blank entry row is left out. Rows with an
			// empty text cell are skipped, so no blank answers are stored.
			for(int i=0; i < grid.Table.Rows.Count - 1; i++)
			{
				if(grid.Table.Rows[i].Cells[1].Value != "")
					answers.Add(grid.Table.Rows[i].Cells[1].Value);
			}
		
			return answers;
		}

		/// <summary>
		/// Set the control to the values that were stored.
		/// </summary>
		/// <param name="saveStuff"></param>
		public override void SetSaveStuff(ArrayList saveStuff)
		{
			try
			{
				// The rows are cleared first, so loading replaces the grid contents instead of
				// adding to them. For example, the list ["Paris","paris"] gives two filled rows
				// plus one blank row, three rows in all.
				grid.Table.Rows.Clear();
			
				for(int i=0; i < saveStuff.Count; i++)
				{
					MyRow row = grid.Table.NewRow();
					
					row.Cells[1].Value = saveStuff[i].ToString();
					grid.Table.Rows.AddRow(row);
				}

				// Adds the trailing blank row that GetSaveStuff skips.
				grid.Table.Rows.AddRow(grid.Table.NewRow());
				grid.UpdateControlSize();
			}
			catch(Exception exc)
			{
				// The new exception keeps only the original message, with "Loading data failed."
				// in front of it.
				throw new Exception("Loading data failed.\n" + exc.Message);
			}
			
		}
		#endregion
		#region Base Overrides - ComponentBase
		
		/// <summary>
		/// Initialize the component.
		/// </summary>
		public override void Initialize()
		{
			ArrayList list = this.GetListOfFixedParameters();
			
			// The heading is cleared first, so a missing or empty parameter list leaves the column
			// untitled and returns before base.Initialize.
			grid.Table.Header[1].Value = "";
			
			if(list == null || list.Count < 1)
			{
			return;
			}
		
			// The first fixed parameter becomes the heading of the text column, and Invalidate
			// redraws the grid to show it.
			grid.Table.Header[1].Value = list[0].ToString();
			grid.Invalidate();

			base.Initialize ();
		}



		#endregion

		#region Events
		private void grid_componentChanged(object sender, EventArgs e)
		{
			// Passes grid edits on to the base component's change notification.
			component_Changed();
		}
		#endregion
		
    }
}
