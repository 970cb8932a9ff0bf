/*
 * Builds on the control-to-row binding with automatic row updates on each control change,
 * required-field marks, proper casing when a field is left, record navigation, checked insert and
 * confirmed delete. isUpdating decides whether control events write into drCurRow. It is false in
 * Add mode and after an insert, and is turned off while binding, so text set by code is not
 * written back.
 */
using System.Windows.Forms;
using System.Data;
using static Shared.Miscellenous.Messages;
using Shared.Miscellenous;
using Shared.Controls;


namespace Shared.DAL
{
	public class UIDisconnectedControlAutomation : DisconnectedOperations
	{
		public delegate void SecondaryInsertRowDetails();

		private Control[]			controlsToCheck ;
		private Control[]			controlsToCase;

		private Control				firstCon;
	
		/// <summary>
		/// Stays -1 until the first Move, so a first MoveNext lands on row 0.
		/// </summary>
		private int					currentRow = -1;
		private bool				isUpdating = true;	
		private bool				isChecking = true;
		private bool				isCasing = true;
		private ManipulationType	manType;
		private AdErrorProvider		errorProvider;
		
		public SecondaryInsertRowDetails insertRowDetails;

		/// <summary>
		/// The sort and can-flags parameters are not read here.
		/// </summary>
		public UIDisconnectedControlAutomation(Control host, DataSet dsSystem, string tableName, Control[] controlsToCheck, Control[] controlsToCase, Control firstCon, ManipulationType manType, string sort, bool canAdd, bool canEdit, bool canDelete, bool canUndo, bool autoSave) : base(host, dsSystem, tableName)
		{
			this.controlsToCheck	= controlsToCheck;
			this.controlsToCase		= controlsToCase;			
			
			this.firstCon			= firstCon;
			// The setter does nothing when manType equals the field's initial value, so isUpdating
			// is set again explicitly below.
			this.ManipulationType	= manType;

			SetAutoUpdateEvents();
			
			if(manType == ManipulationType.Edit)
				isUpdating = true;
			else
				isUpdating = false;

			errorProvider = new AdErrorProvider();
			
			if(controlsToCheck != null)
			{	
				SetCheckEvents();
			}

			if(controlsToCase != null)
			{
				SetProperCasingEvents();
			}

		}

		/// <summary>
		/// A tagged CheckBox column needs a DefaultValue whose text is "True" or "False"; a DBNull
		/// default gives "" and bool.Parse throws FormatException.
		/// </summary>
		public void ClearFields()
		{
			foreach(Control ctrl in host.Controls)
			{
				if(ctrl.Tag != null)
				{
					if(ctrl is TextBox)
					{
						ctrl.Text = "";
					}
					else if (ctrl is CheckBox)
					{
						((CheckBox)ctrl).Checked = bool.Parse(dtCurTable.Columns[ctrl.Tag.ToString()].DefaultValue.ToString());
					}
				}
			}
		}

		public ManipulationType ManipulationType
		{
			get
			{
				return manType;
			}
			set
			{
				if(manType != value)
				{
					manType = value;
					
					if(manType == ManipulationType.Add)
					{
						isUpdating = false;
					}
					else if(manType == ManipulationType.Edit)
					{
						isUpdating = true;
					}
					// Clearing the row keeps edits made in the new mode from reaching the row
					// bound in the old mode.
					drCurRow = null;
				}
			}
		}

		public void SetAutoUpdateEvents()
		{
			foreach(Control ctrl in host.Controls)
			{
				ApplyAutoUpdate(ctrl) ;
			}
		}

		private void ApplyAutoUpdate(Control con)
		{
			if(con.Tag != null)
			{
				if(con is TextBox) 
				{
					((TextBox)con).TextChanged             +=new System.EventHandler(this.UpdateData) ;
				}
				else if (con is ComboBox)
				{
					((ComboBox)con).SelectedIndexChanged   +=new System.EventHandler(this.UpdateData);
				}
				else if(con is ListBox)
				{
					((ListBox)con).SelectedIndexChanged    +=new System.EventHandler(this.UpdateData);
				}
				// This is a separate check rather than another else branch; a CheckBox matches
				// none of the branches above, so each control still gets only one handler.
				if(con is CheckBox)
				{
					((CheckBox)con).CheckedChanged +=new System.EventHandler(this.UpdateData);
				}
			}
		}

		protected void SetProperCasingEvents()
		{
			foreach(Control ctrl in controlsToCase)
			{
				ctrl.Leave += new System.EventHandler(this.ProperCasing);
			}
		}

		/// <summary>
		/// In Edit mode, rewriting the text raises TextChanged, so the cased text also reaches the
		/// current row.
		/// </summary>
		protected void ProperCasing(object sender, System.EventArgs e)
		{
			Control ctrl = (Control) sender;
			if(isCasing)
			{
				if(ctrl is TextBox || ctrl is ComboBox)
				{
					if(ctrl.Text != string.Empty)
						ctrl.Text = Validate.ProperCasing(ctrl.Text) ;
				}
			}
		}
		
		protected void SetCheckEvents()
		{
			foreach(Control ctrl in controlsToCheck)
			{
				ctrl.Leave += new System.EventHandler(this.Control_Leave);
			}
		}

		/// <summary>
		/// This check runs on each leave; unlike ApplyErrorChecking, it does not check ListBox
		/// controls.
		/// </summary>
		private void Control_Leave(object sender, System.EventArgs e)
		{
			if(isChecking)
			{
				Control ctrl = (Control) sender;
				if(ctrl is TextBox)
				{
					if(ctrl.Text == "")
					{
						errorProvider.SetError(ctrl, MessageManager.GetString("EmptyField")) ;
					}
					else
					{
						errorProvider.SetError(ctrl, "");
					}
				}
				else if(ctrl is ComboBox)
				{
					if(((ComboBox) ctrl).SelectedIndex == -1)
					{
						errorProvider.SetError(ctrl, MessageManager.GetString("EmptyField")) ;
					}
					else
					{
						errorProvider.SetError(ctrl, "");
					}
				}
			}
		}




		/// <summary>
		/// With 5 rows, MoveNext from index 4 tries 5, which is not below 5, so it stays at 4.
		/// MovePrevious from 0 tries -1 and clamps to 0. On an empty table it does nothing.
		/// </summary>
		public void Move(MoveType moveType)
		{
			if(dtCurTable.Rows.Count == 0)
				return;
			if(moveType == MoveType.MoveFirst)
			{
				currentRow = 0;
			}
			else if(moveType == MoveType.MovePrevious)
			{
				currentRow = --currentRow > 0 ? currentRow: 0 ;
			}
			else if (moveType == MoveType.MoveNext)
			{
				currentRow = ++currentRow < dtCurTable.Rows.Count ? currentRow : dtCurTable.Rows.Count - 1  ;
			}
			else
			{
				currentRow = dtCurTable.Rows.Count - 1;
			}

			drCurRow = dtCurTable.Rows[currentRow] ;
			Move();
		}

		/// <summary>
		/// idx is not range-checked.
		/// </summary>
		public void Move(int idx)
		{
			currentRow = idx;
			drCurRow = dtCurTable.Rows[currentRow];
			Move();
		}

		public void Move(DataRow drCurRow)
		{
			this.drCurRow = drCurRow;
			Move();
		}
		
		/// <summary>
		/// Afterwards isUpdating is true in Edit mode only, so control edits after a move write to
		/// the bound row in Edit mode and not in Add mode.
		/// </summary>
		private void Move()
		{
			isUpdating = false;
			BindData();
			isUpdating = manType == ManipulationType.Edit;
		}

		/// <summary>
		/// Returns true when errors were found; for example, one blank TextBox among three gives
		/// true. Every control is still visited, so all empty fields are marked in one pass.
		/// </summary>
		protected bool ApplyErrorChecking()
		{
			bool hasErrors = false;
			
			if(controlsToCheck != null)
			{
				foreach(Control ctrl in controlsToCheck)
				{
					if(ctrl is TextBox)
					{
						if(ctrl.Text == "")
						{
							errorProvider.SetError(ctrl, MessageManager.GetString("EmptyField")) ;
							hasErrors = true;
						}
						else
						{
							errorProvider.SetError(ctrl, "");
						}
					}
					else if(ctrl is ComboBox)
					{
						if(((ComboBox) ctrl).SelectedIndex == -1)
						{
							errorProvider.SetError(ctrl, MessageManager.GetString("EmptyField")) ;
							hasErrors = true;
						}
						else
						{
							errorProvider.SetError(ctrl, "");
						}
					}
					else if (ctrl is ListBox)
					{
						if(((ListBox)ctrl).SelectedIndex == -1)
						{
							errorProvider.SetError(ctrl, MessageManager.GetString("EmptyField")) ;
							hasErrors = true;
						}
						else
						{
							errorProvider.SetError(ctrl, "");
						}
					}
				}
			}
			return hasErrors;
		}

		
		private void UpdateData(object sender, System.EventArgs e)
		{
			ColumnUpdate(sender);
		}

		/// <summary>
		/// The flag is cleared during the write, so events raised while the row is written do not
		/// start another write.
		/// </summary>
		private void ColumnUpdate(object sender)
		{
			if(isUpdating)
			{
				isUpdating = false;
				UpdateColumnFromControl(sender);
				isUpdating = true;
			}
		}
		
		/// <summary>
		/// This method hides the base InsertRow and is not an override, so a call through a
		/// DisconnectedOperations reference skips the checks. insertRowDetails runs after the row
		/// is added, while drCurRow still refers to it. firstCon must not be null.
		/// </summary>
		public void InsertRow()
		{
			bool hasErrors = ApplyErrorChecking();
			if(hasErrors)
				Messages.Show("FieldError", "FieldErrorTitle", MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
			{
				base.InsertRow();
				if(insertRowDetails != null)
					insertRowDetails();

				firstCon.Focus() ;
			
				// The cleared fields are not written into the row just added.
				isUpdating = false;
				ClearFields() ;
				drCurRow = null;
			}			
		}

		/// <summary>
		/// The row is marked Deleted, so it appears as a deletion in the table's changes; a row
		/// added since the last AcceptChanges is taken out at once. Edits are not written to it
		/// afterwards. With no current row, as right after an insert, nothing is deleted.
		/// </summary>
		public void Delete()
		{
			DialogResult dr = MessageBox.Show("Are you sure you want to delete current record?", "Delete Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (dr == DialogResult.Yes && drCurRow != null)
			{
				DeleteRow();
				isUpdating = false;
			}
		}		
	}
	
}
