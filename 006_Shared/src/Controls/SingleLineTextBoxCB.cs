/*
 * Stores a line of text behind a checkbox as one value: the checkbox state, a semicolon, then the
 * URL-encoded text, e.g. "True;" followed by the encoded text. Initialize takes the checkbox
 * caption from the first field of the Tag row's Arguments and hooks handlers that save on every
 * edit. The text box is enabled only while the box is checked.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Shared;
using Shared.Miscellenous;
using Shared.DAL;

namespace Shared.Controls
{
	/// <summary>
	/// Summary description for SingleLineTextBox.
	/// </summary>
	public class SingleLineTextBoxCB : System.Windows.Forms.UserControl, IPropertyChild
	{
		private System.Windows.Forms.TextBox txtData;
		private System.Windows.Forms.CheckBox checkBox;

		// Data related variables
		string propertyName = null;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SingleLineTextBoxCB()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBox = new System.Windows.Forms.CheckBox();
			this.txtData = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// checkBox
			// 
			this.checkBox.Font = Constants.fntLbl;
			this.checkBox.Location = new System.Drawing.Point(0, 0);
			this.checkBox.Name = "checkBox";
			this.checkBox.Size = new System.Drawing.Size(Constants.fullWidth, 24);
			this.checkBox.TabIndex = 1;
			this.checkBox.Text = "Treat as HTML";
			this.checkBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// 
			// txtData
			// 
			this.txtData.AcceptsTab = false;
			this.txtData.AutoSize = false;
			this.txtData.Location = new System.Drawing.Point(0, 24);
			this.txtData.Multiline = false;
			this.txtData.Name = "txtData";
			this.txtData.Size = new System.Drawing.Size(Constants.fullWidth, 24);
			this.txtData.TabIndex = 0;
			this.txtData.Text = "";
			this.txtData.BackColor = Constants.backgroundColor;
			// 
			// SingleLineTextBox
			// 
			this.Controls.Add(this.checkBox);
			this.Controls.Add(this.txtData);
			this.Name = "SingleLineTextBox";
			this.Size = new System.Drawing.Size(Constants.fullWidth, 48);
			this.ResumeLayout(false);


		}
		#endregion

		#region IPropertyChild Members

		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}

		public void Initialize()
		{
			txtData.TextChanged += new System.EventHandler(this.txtData_TextChanged);
			checkBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);		
			checkBox.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow) Tag)["Arguments"].ToString(), ";", 0);
			txtData.Enabled = checkBox.Checked;
		}

		public string GetValueToSave()
		{
			// The text is kept even when the box is cleared, so an unchecked value still carries
			// it.
			return string.Format("{0};{1}", checkBox.Checked, HttpUtility.UrlEncode(txtData.Text));
		}

		public void PopulateControl(object val)
		{
			// An empty value leaves both controls unchanged.
			if(val == null || val == DBNull.Value || val.ToString().Length < 1) return;
                  
			// Extract portions of string
			checkBox.Checked = bool.Parse(HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 0));
			txtData.Text = HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 1);
		}

		#endregion

		private void txtData_TextChanged(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		private void checkBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Saves before toggling the text box; clearing the box does not erase the text.
			PropertyShared.SaveValue(this);
			txtData.Enabled = checkBox.Checked;
		}
	}
}
