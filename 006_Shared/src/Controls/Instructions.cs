/*
 * Edits a feedback setting made of an on/off checkbox and a feedback text. Both are stored as the
 * checkbox state and the text, each passed through HttpUtility.UrlEncode and joined by a
 * semicolon. The checkbox and label captions come from the Arguments column of the DataRow in Tag.
 * The label and text box are enabled only while the box is checked, and every edit is saved
 * through PropertyShared.SaveValue once Initialize has hooked the inputs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Shared.Miscellenous;

namespace Shared.Controls
{
	/// <summary>
	/// Checkbox that enables a feedback text to display for a correct answer.
	/// </summary>
	public class Instructions : System.Windows.Forms.UserControl, IPropertyChild
	{
		private System.Windows.Forms.CheckBox chkEnableOverallFeedback;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtDataCorrect;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string propertyName;

		public Instructions()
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
			this.txtDataCorrect = new System.Windows.Forms.TextBox();
			this.chkEnableOverallFeedback = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// chkEnableOverallFeedback
			// 
			this.chkEnableOverallFeedback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.chkEnableOverallFeedback.Location = new System.Drawing.Point(0, 0);
			this.chkEnableOverallFeedback.Name = "chkEnableOverallFeedback";
			this.chkEnableOverallFeedback.Size = new System.Drawing.Size(Constants.fullWidth, 24);
			this.chkEnableOverallFeedback.TabIndex = 0;			
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.label1.Location = new System.Drawing.Point(0, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(Constants.fullWidth, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "Display this feedback for a correct answer: ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;			
			// 
			// txtDataCorrect
			// 
			this.txtDataCorrect.AcceptsTab = false;
			this.txtDataCorrect.AutoSize = false;
			this.txtDataCorrect.Location = new System.Drawing.Point(0, 44);
			this.txtDataCorrect.Multiline = true;
			this.txtDataCorrect.ScrollBars = ScrollBars.Vertical;
			this.txtDataCorrect.Name = "txtDataCorrect";
			this.txtDataCorrect.Size = new System.Drawing.Size(Constants.fullWidth, 35);
			this.txtDataCorrect.TabIndex = 2;
			this.txtDataCorrect.Text = "";
			// 
			// Feedback
			// 
			this.Controls.Add(this.chkEnableOverallFeedback);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtDataCorrect);
			this.Name = "FeedbackControl";
			this.Size = new System.Drawing.Size(Constants.fullWidth, 79);			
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
			this.txtDataCorrect.TextChanged+=new EventHandler(txtDataCorrect_TextChanged);			
			this.chkEnableOverallFeedback.CheckedChanged+=new EventHandler(chkEnableOverallFeedback_CheckedChanged);

			// Tag must hold a DataRow before this runs. Piece 0 of its Arguments becomes the
			// checkbox caption and piece 1 the label text.
			chkEnableOverallFeedback.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow)this.Tag)["Arguments"].ToString(), ";", 0);
			label1.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow)this.Tag)["Arguments"].ToString(), ";", 1);
			// Matches the enabled state to the checkbox now, since CheckedChanged fires only on a
			// later change.
			label1.Enabled = txtDataCorrect.Enabled = chkEnableOverallFeedback.Checked;
		}	

		public string GetValueToSave()
		{
			return String.Format("{0};{1}", 
				HttpUtility.UrlEncode("" +  chkEnableOverallFeedback.Checked),
				HttpUtility.UrlEncode(txtDataCorrect.Text));			
		}
		
		public void PopulateControl(object val)
		{
			if(val == System.DBNull.Value || val.ToString().Length < 1)
				return; // Default value
			// Piece 0 must parse as a bool. Once Initialize has run, setting Checked raises
			// CheckedChanged, which updates the enabled state and saves.
			chkEnableOverallFeedback.Checked = bool.Parse(HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 0));
			txtDataCorrect.Text = HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 1);
		}

		private void txtDataCorrect_TextChanged(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}
		private void chkEnableOverallFeedback_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps the label and text box usable only while the checkbox is checked.
			label1.Enabled = txtDataCorrect.Enabled = chkEnableOverallFeedback.Checked;
			PropertyShared.SaveValue(this);
		}
	}
}
