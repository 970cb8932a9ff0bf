/*
 * Shows a true/false question as a grid of two answer rows, each with a letter, a tick image and
 * an answer text. The answers are saved as a seven-entry list that SetSaveStuff reads back by
 * position. Initialize takes the two header captions from the fixed parameters. Grid changes are
 * passed on to the base component through component_Changed.
 */
using System.Collections;
using System.ComponentModel;

namespace Shared.Controls
{
	public class TrueFalse : Shared.Controls.BaseComponent
	{
		private Shared.Controls.MyGrid grid;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public TrueFalse()
		{
			InitializeComponent();

			// instantiate the table
			grid.Table = new Shared.Controls.MyTable();

			// set the column styles
			Shared.Controls.MySettingsColumnsCollection cols = new MySettingsColumnsCollection();
			cols.AddColumn(20, MySettingsColumnStyle.Letters);
			cols.AddColumn(60, MySettingsColumnStyle.CheckImage);
			// The three columns take 20 + 60 + (fullWidth - 100) = fullWidth - 20 pixels in total.
			cols.AddColumn(Constants.fullWidth-100, MySettingsColumnStyle.Text);
			grid.Table.Styles = new Shared.Controls.MySettings(cols);

			// add the header
			grid.Table.Header.AddCell("", MySettingsCellTextAlignment.Center);
			grid.Table.Header.AddCell("Correct", MySettingsCellTextAlignment.Center);
			grid.Table.Header.AddCell("Text", MySettingsCellTextAlignment.Left);

			// add the rows
			Shared.Controls.MyRow firstRow = grid.Table.NewRow();
			firstRow.Cells[2].Value = "";
			grid.Table.Rows.AddRow(firstRow);
			Shared.Controls.MyRow secondRow = grid.Table.NewRow();
			secondRow.Cells[2].Value = "";
			grid.Table.Rows.AddRow(secondRow);

			// set up the grid with an empty table for now
			grid.UpdateControlSize();
			// This overrides the true value set in InitializeComponent.
			grid.MultipleTicks = false;
			grid.SelectionIndex = new System.Drawing.Point(2,0);
			grid.MaxColumnCount = cols.Count;
			grid.ShowCellEditor();
			grid.AddEvent();

			grid.componentChanged += new System.EventHandler(this.grid_componentChanged);
		}

		public Shared.Controls.MySettings Visual
		{
			get { return grid.Table.Styles; }
			set { grid.Table.Styles = value; }
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout: 0 "false", 1 row 0 correct flag, 2 row 0 text, 3 "", 4 row 1 correct flag, 5 row
		/// 1 text, 6 "". SetSaveStuff reads indices 1, 2, 4 and 5 from this same layout.
		/// </summary>
		public override System.Collections.ArrayList GetSaveStuff()
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			list.Add("false");
			list.Add(grid.Table.Rows[0].Cells[1].Value);	//Correct Ans
			list.Add(grid.Table.Rows[0].Cells[2].Value);	//Text Of opt1
			list.Add("");
			list.Add(grid.Table.Rows[1].Cells[1].Value);	//Correct Ans
			list.Add(grid.Table.Rows[1].Cells[2].Value);	//Text of opt2
			list.Add("");
			return list;
		}
		
		/// <summary>
		/// A list with fewer than six entries, or a null entry at a read index, fails here and is
		/// rethrown with a "Loading data failed." prefix.
		/// </summary>
		public override void SetSaveStuff(System.Collections.ArrayList saveStuff)
		{
			try
			{
				grid.Table.Rows.Clear();
				grid.Table.NewRow(2);

				grid.Table.Rows[0].Cells[1].Value = saveStuff[1].ToString();
				grid.Table.Rows[0].Cells[2].Value = saveStuff[2].ToString();
				grid.Table.Rows[1].Cells[1].Value = saveStuff[4].ToString();
				grid.Table.Rows[1].Cells[2].Value = saveStuff[5].ToString();
				grid.UpdateControlSize();
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Loading data failed.\n" + ex.Message);
			}
		}

		/// <summary>
		/// The captions are blanked first. They are filled from entries 0 and 1 only when at least
		/// four fixed parameters exist; otherwise the method returns before base.Initialize runs.
		/// </summary>
		public override void Initialize()
		{
			System.Collections.ArrayList fixedParams= GetListOfFixedParameters();
			grid.Table.Header[1].Value="";
			grid.Table.Header[2].Value="";
			
			if(fixedParams==null || fixedParams.Count < 4)
				return;
			
			grid.Table.Header[1].Value=fixedParams[0].ToString();
			grid.Table.Header[2].Value=fixedParams[1].ToString();
			this.grid.Invalidate(); 
			base.Initialize();
		}

		#region Component Designer generated code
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
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.MultipleTicks = true;
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(Constants.fullWidth, 100);
			this.grid.TabIndex = 0;
			// 
			// MultipleResponse
			// 
			this.Controls.Add(this.grid);
			this.Name = "MultipleResponse";
			this.Size = new System.Drawing.Size(Constants.fullWidth, 100);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Forwards every grid edit to the base component's change handling.
		/// </summary>
		private void grid_componentChanged(object sender, System.EventArgs e)
		{
			component_Changed();
		}
	}
}
