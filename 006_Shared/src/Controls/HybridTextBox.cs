/*
 * Edits a text together with a "Treat as HTML" flag and stores both as one string: the text, a
 * semicolon, then the flag. Initialize hooks both inputs so that every edit calls
 * PropertyShared.SaveValue with this control. PopulateControl splits a stored string back into the
 * two inputs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Shared.Controls
{
	/// <summary>
	/// Allow an input in text of HTML or HTML to optionnaly treat at as one.
	/// </summary>
	public class HybridTextBox : System.Windows.Forms.UserControl, IPropertyChild
	{
		private System.Windows.Forms.CheckBox chkTreatAsHtml;
		private System.Windows.Forms.TextBox txtData;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string propertyName;

		public HybridTextBox()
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
			this.txtData = new System.Windows.Forms.TextBox();
			this.chkTreatAsHtml = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// txtData
			// 
			this.txtData.AcceptsTab = false;
			this.txtData.AutoSize = false;
			this.txtData.Location = new System.Drawing.Point(0, 0);
			this.txtData.Multiline = true;
			this.txtData.Name = "txtData";
			this.txtData.Size = new System.Drawing.Size(296, 120);
			this.txtData.TabIndex = 0;
			this.txtData.Text = "";
			// 
			// chkTreatAsHtml
			// 
			this.chkTreatAsHtml.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.chkTreatAsHtml.Location = new System.Drawing.Point(0, 120);
			this.chkTreatAsHtml.Name = "chkTreatAsHtml";
			this.chkTreatAsHtml.Size = new System.Drawing.Size(296, 24);
			this.chkTreatAsHtml.TabIndex = 1;
			this.chkTreatAsHtml.Text = "Treat as HTML";
			// 
			// HybridTextBox
			// 
			this.Controls.Add(this.chkTreatAsHtml);
			this.Controls.Add(this.txtData);
			this.Name = "HybridTextBox";
			this.Size = new System.Drawing.Size(296, 144);
			this.ResumeLayout(false);

		}
		#endregion

		public string PropertyName
		{
			get 
			{
				return propertyName;
			}
			set 
			{
				propertyName = value;
			}
		}

		public void Initialize()
		{
			// No edit is saved until this runs. If it runs before PopulateControl, filling the
			// inputs also triggers saves.
			this.txtData.TextChanged+=new EventHandler(txtData_TextChanged);
			this.chkTreatAsHtml.CheckedChanged+=new EventHandler(chkTreatAsHtml_CheckedChanged);
		}	

		public string GetValueToSave()
		{
			// For example, the text "a;b" with the box unchecked gives "a;b;False".
			return String.Format("{0};{1}", txtData.Text, chkTreatAsHtml.Checked);		
		}

		public void PopulateControl(object val)
		{
			if (val==System.DBNull.Value || val.ToString().Length < 1)
				return;

			String valStr = val.ToString();
			if (valStr.IndexOf(';')==-1) 
			{
				// This is from an old value format: just a string
				txtData.Text = valStr;
				chkTreatAsHtml.Checked = true;
				return;
			}

			// Splitting at the last semicolon lets the text hold its own semicolons, so
			// "a;b;False" gives the text "a;b" and an unchecked box.
			string isHTML = valStr.Substring(valStr.LastIndexOf(';')+1);
			valStr = valStr.Substring(0,valStr.LastIndexOf(';'));
			
			txtData.Text = valStr;
			
			try 
			{
				chkTreatAsHtml.Checked = bool.Parse(isHTML);
			}
			catch 
			{
				// When the part after the last semicolon is not a bool, as in "x;y", the whole
				// value is taken as text and the box is checked, the same as for a value with no
				// semicolon.
				txtData.Text = val.ToString();
				chkTreatAsHtml.Checked = true;
			}
		}
		
		private void txtData_TextChanged(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		private void chkTreatAsHtml_CheckedChanged(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}
	}
}
