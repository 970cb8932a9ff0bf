/*
 * Edits question-level feedback: one checkbox and two multiline boxes for the text shown after a
 * correct and after an incorrect answer. Initialize hooks the change handlers and needs Tag to
 * already hold a DataRow, because it takes the three captions from that row's "Arguments" column.
 * Each edit to either box, and each tick or untick, saves the whole value through
 * PropertyShared.SaveValue. GetValueToSave writes three encoded parts joined by ";", and
 * PopulateControl reads the same layout back by position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Shared.Miscellenous;

namespace Shared.Controls
{
	/// <summary>
	/// Summary description for FeedbackControl.
	/// </summary>
	public class FeedbackControl : System.Windows.Forms.UserControl, IPropertyChild
	{
		private System.Windows.Forms.CheckBox chkEnableOverallFeedback;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtDataCorrect;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtDataIncorrect;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private string propertyName;

		public FeedbackControl()
		{
			// This call is required by the Windows Form Designer.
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
					components.Dispose();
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
			this.txtDataIncorrect = new System.Windows.Forms.TextBox();
			this.chkEnableOverallFeedback = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// chkEnableOverallFeedback
			// 
			this.chkEnableOverallFeedback.Font = Constants.fntLbl;
			this.chkEnableOverallFeedback.Location = new System.Drawing.Point(0, 0);
			this.chkEnableOverallFeedback.Name = "chkEnableOverallFeedback";
			this.chkEnableOverallFeedback.Size = new System.Drawing.Size(Constants.fullWidth, 24);
			this.chkEnableOverallFeedback.TabIndex = 0;
			this.chkEnableOverallFeedback.Text = "Enable Question-level Feedback";
			this.chkEnableOverallFeedback.FlatStyle = FlatStyle.Flat;
			// 
			// label1
			// 
			this.label1.Font = Constants.fntLbl;
			this.label1.Location = new System.Drawing.Point(0, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(Constants.fullWidth, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "Display this feedback for a correct answer: ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtDataCorrect
			// 
			this.txtDataCorrect.AcceptsTab = false;
			this.txtDataCorrect.AutoSize = false;
			this.txtDataCorrect.Location = new System.Drawing.Point(0, 44);
			this.txtDataCorrect.Multiline = true;
			this.txtDataCorrect.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDataCorrect.Name = "txtDataCorrect";
			this.txtDataCorrect.Size = new System.Drawing.Size(Constants.fullWidth, 35);
			this.txtDataCorrect.TabIndex = 2;
			this.txtDataCorrect.Text = "";
			this.txtDataCorrect.BackColor = Constants.backgroundColor;
			// 
			// label2
			// 
			this.label2.Font = Constants.fntLbl;
			this.label2.Location = new System.Drawing.Point(0, 79);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(Constants.fullWidth, 20);
			this.label2.TabIndex = 3;
			this.label2.Text = "Display this feedback for an incorrect answer: ";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtDataIncorrect
			// 
			this.txtDataIncorrect.AcceptsTab = false;
			this.txtDataIncorrect.AutoSize = false;
			this.txtDataIncorrect.Location = new System.Drawing.Point(0, 99);
			this.txtDataIncorrect.Multiline = true;
			this.txtDataIncorrect.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDataIncorrect.Name = "txtDataIncorrect";
			this.txtDataIncorrect.Size = new System.Drawing.Size(Constants.fullWidth, 35);
			this.txtDataIncorrect.TabIndex = 4;
			this.txtDataIncorrect.Text = "";
			this.txtDataIncorrect.BackColor = Constants.backgroundColor;
			// 
			// FeedbackControl
			// 
			this.Controls.Add(this.chkEnableOverallFeedback);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtDataCorrect);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtDataIncorrect);
			this.Name = "FeedbackControl";
			this.Size = new System.Drawing.Size(Constants.fullWidth, 140);
			this.ResumeLayout(false);

		}
		#endregion
		#region IPropertyChild Members

		public string PropertyName
		{
            get
            {
                return this.propertyName;
            }
            set
            {
                this.propertyName = value;
            }
		}

		public void Initialize()
		{
			txtDataCorrect.TextChanged += new EventHandler(txtDataCorrect_TextChanged);
			txtDataIncorrect.TextChanged += new EventHandler(txtDataIncorrect_TextChanged);
			chkEnableOverallFeedback.CheckedChanged += new EventHandler(chkEnableOverallFeedback_CheckedChanged);

			// The captions are read from "Arguments" by position after splitting on ";": part 0 is
			// the checkbox, part 1 the correct label and part 2 the incorrect label.
			chkEnableOverallFeedback.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow)this.Tag)["Arguments"].ToString(), ";", 0);
			label1.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow)this.Tag)["Arguments"].ToString(), ";", 1);
			label2.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow)this.Tag)["Arguments"].ToString(), ";", 2);

			// The labels and boxes are usable only while the checkbox is ticked, so a fresh
			// unticked control starts with them greyed out.
			label1.Enabled = label2.Enabled = txtDataCorrect.Enabled = txtDataIncorrect.Enabled = chkEnableOverallFeedback.Checked;

		}

		public string GetValueToSave()
		{
			// The order is enabled flag, then correct text, then incorrect text. Each part is
			// encoded before joining, and PopulateControl reads the parts back in this same order.
			return string.Format("{0};{1};{2}",  HttpUtility.UrlEncode("" + chkEnableOverallFeedback.Checked), HttpUtility.UrlEncode(txtDataCorrect.Text), HttpUtility.UrlEncode(txtDataIncorrect.Text));
		}

		public void PopulateControl(object val)
		{
			// A null, DBNull or empty value returns at once and leaves the controls unchanged.
			if(val == null || val == DBNull.Value || val.ToString().Length < 1)
				return;
			// bool.Parse accepts only "True" or "False" (case-insensitive), so any other first
			// part throws here. Setting Checked and Text also fires the handlers, which save again
			// if Initialize has already run.
			chkEnableOverallFeedback.Checked = bool.Parse(HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 0));
			txtDataCorrect.Text = HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 1); 
			txtDataIncorrect.Text = HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 2);
		}

		#endregion
		
		private void txtDataCorrect_TextChanged(object sender, EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		private void txtDataIncorrect_TextChanged(object sender, EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		private void chkEnableOverallFeedback_CheckedChanged(object sender, EventArgs e)
		{
			// Updates the enabled state first, then saves the new flag.
			label1.Enabled = label2.Enabled = txtDataCorrect.Enabled = txtDataIncorrect.Enabled = chkEnableOverallFeedback.Checked;
			PropertyShared.SaveValue(this);
		}
	}
}
