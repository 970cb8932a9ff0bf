/*
 * Shows a drop-down of choices from the bound row's semicolon-separated Arguments beside a numeric
 * box, and stores both as one "choice;number" string. Populate fills the choices once,
 * PopulateControl applies a saved value, and after Initialize hooks the events every change calls
 * PropertyShared.SaveValue.
 */
using System; 
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Drawing;

namespace Shared.Controls {

	public class NumericChoice : UserControl, IPropertyChild {
		private NumericTextBox txtValue;
		private AdComboBox cboChoices;
		private string propertyName;

		public string PropertyName {
			get { return propertyName; }
			set { propertyName = value; }
		}

		private System.ComponentModel.Container components = null;
		

		public NumericChoice() {
			InitializeComponent();
		}
	

		protected override void Dispose( bool disposing ) {
	
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.txtValue = new NumericTextBox();
			this.cboChoices = new AdComboBox();
			this.SuspendLayout();
			// 
			// txtValue
			// 
			this.txtValue.Location = new System.Drawing.Point(136, 0);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(40, 20);
			this.txtValue.TabIndex = 1;
			this.txtValue.Text = "";
			// 
			// cboChoices
			// 
			this.cboChoices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboChoices.Location = new System.Drawing.Point(0, 0);
			this.cboChoices.Name = "cboChoices";
			this.cboChoices.Size = new System.Drawing.Size(121, 21);
			this.cboChoices.TabIndex = 2;

			// 
			// NumericChoice
			// 
			this.Controls.Add(this.cboChoices);
			this.Controls.Add(this.txtValue);
			this.Name = "NumericChoice";
			this.Size = new System.Drawing.Size(176, 21);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Must be called before changes are saved; once hooked, setting values in PopulateControl
		/// also saves.
		/// </summary>
		public void Initialize() {
			this.cboChoices.SelectedIndexChanged += new EventHandler(cboChoices_SelectedIndexChanged);
			this.txtValue.TextChanged += new EventHandler(txtValue_TextChanged);
		}

		public string GetValueToSave() {
			// An empty number is saved as 0, so choice "twelve" with an empty box gives
			// "twelve;0".
			return this.cboChoices.Text+";"+((this.txtValue.Text.Length>0)?this.txtValue.Text:"0");
		}

		/// <summary>
		/// Needs Tag to be a DataRow with an Arguments column.
		/// </summary>
		private void Populate() {
			string argString = ((DataRow)this.Tag)["Arguments"].ToString(); // e.g. '1.5;twelve;1;2'
			string[] args;
	
			args = argString.Split(';');
			foreach (string arg in args) {
				cboChoices.Items.Add(arg);
			}
		}

		public void PopulateControl(object val) {
			if (this.cboChoices.Items.Count<1)
				Populate();
			
			if (val == null || val.ToString().Length<1)
				return;
			string strVal = val.ToString();
			string[] values = strVal.Split(';');
			// A value with no semicolon is ignored; a choice that is not in the list gives IndexOf
			// -1, which clears the selection.
			if (values.Length>1) {
				this.cboChoices.SelectedIndex = this.cboChoices.Items.IndexOf(values[0]);	
				this.txtValue.Text = values[1];
			}
		}

		private void txtValue_TextChanged(object sender, EventArgs e) {
			PropertyShared.SaveValue(this);
		}

		private void cboChoices_SelectedIndexChanged(object sender, EventArgs e) {
			PropertyShared.SaveValue(this);
		}
	}
}
