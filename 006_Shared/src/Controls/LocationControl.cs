/*
 * Edits a screen position: either "place it in the next available space" or explicit X and Y pixel
 * values. The checkbox enables the coordinate panel only while it is unchecked. Once Initialize
 * has attached the handlers, every change to the checkbox or to either box saves the whole value
 * through PropertyShared.SaveValue. GetValueToSave and PopulateControl turn that value into, and
 * back from, a semicolon-joined string of flag, X and Y.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class LocationControl : System.Windows.Forms.UserControl, IPropertyChild
	{
        private string propertyName;
        private NumericTextBox txtY;
        private NumericTextBox txtX;
        private System.Windows.Forms.Label lblPixels2;
        private System.Windows.Forms.Label lblPixels1;
        private System.Windows.Forms.Label lblX;
        private System.Windows.Forms.Label lblY;
        private System.Windows.Forms.CheckBox chkPlaceNext;
        private System.Windows.Forms.Panel pnlBody;

        public string PropertyName
        {
            get { return propertyName; }
            set { propertyName = value; }
        }

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LocationControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Applies the designer's checked state, so the coordinate panel starts disabled.
            chkPlaceNext_CheckedChanged(null, null);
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.txtY = new NumericTextBox();
            this.txtX = new NumericTextBox();
            this.lblPixels2 = new System.Windows.Forms.Label();
            this.lblPixels1 = new System.Windows.Forms.Label();
            this.lblX = new System.Windows.Forms.Label();
            this.lblY = new System.Windows.Forms.Label();
            this.chkPlaceNext = new System.Windows.Forms.CheckBox();
            this.pnlBody = new System.Windows.Forms.Panel();
            this.pnlBody.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtY
            // 
            this.txtY.Location = new System.Drawing.Point(48, 32);
            this.txtY.Name = "txtY";
            this.txtY.Size = new System.Drawing.Size(48, 20);
            this.txtY.TabIndex = 14;
            this.txtY.Text = "";
            // 
            // txtX
            // 
            this.txtX.Location = new System.Drawing.Point(48, 0);
            this.txtX.Name = "txtX";
            this.txtX.Size = new System.Drawing.Size(48, 20);
            this.txtX.TabIndex = 13;
            this.txtX.Text = "";
            // 
            // lblPixels2
            // 
            this.lblPixels2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
            this.lblPixels2.Location = new System.Drawing.Point(104, 32);
            this.lblPixels2.Name = "lblPixels2";
            this.lblPixels2.Size = new System.Drawing.Size(100, 20);
            this.lblPixels2.TabIndex = 12;
            this.lblPixels2.Text = "pixels";
            this.lblPixels2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPixels1
            // 
            this.lblPixels1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
            this.lblPixels1.Location = new System.Drawing.Point(104, 0);
            this.lblPixels1.Name = "lblPixels1";
            this.lblPixels1.Size = new System.Drawing.Size(100, 20);
            this.lblPixels1.TabIndex = 11;
            this.lblPixels1.Text = "pixels";
            this.lblPixels1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblX
            // 
            this.lblX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
            this.lblX.Location = new System.Drawing.Point(0, 0);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(40, 20);
            this.lblX.TabIndex = 10;
            this.lblX.Text = "X";
            this.lblX.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblY
            // 
            this.lblY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
            this.lblY.Location = new System.Drawing.Point(0, 32);
            this.lblY.Name = "lblY";
            this.lblY.Size = new System.Drawing.Size(40, 20);
            this.lblY.TabIndex = 9;
            this.lblY.Text = "Y";
            this.lblY.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkPlaceNext
            // 
            this.chkPlaceNext.Checked = true;
            this.chkPlaceNext.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkPlaceNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkPlaceNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
            this.chkPlaceNext.Location = new System.Drawing.Point(0, 0);
            this.chkPlaceNext.Name = "chkPlaceNext";
            this.chkPlaceNext.Size = new System.Drawing.Size(224, 24);
            this.chkPlaceNext.TabIndex = 8;
            this.chkPlaceNext.Text = "Place it in the next available space";
            this.chkPlaceNext.CheckedChanged += new System.EventHandler(this.chkPlaceNext_CheckedChanged);
            // 
            // pnlBody
            // 
            this.pnlBody.Controls.Add(this.lblPixels1);
            this.pnlBody.Controls.Add(this.lblX);
            this.pnlBody.Controls.Add(this.lblY);
            this.pnlBody.Controls.Add(this.txtY);
            this.pnlBody.Controls.Add(this.txtX);
            this.pnlBody.Controls.Add(this.lblPixels2);
            this.pnlBody.Location = new System.Drawing.Point(0, 24);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(208, 52);
            this.pnlBody.TabIndex = 15;
            // 
            // LocationControl
            // 
            this.Controls.Add(this.chkPlaceNext);
            this.Controls.Add(this.pnlBody);
            this.Name = "LocationControl";
            this.Size = new System.Drawing.Size(224, 96);
            this.pnlBody.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        private void chkPlaceNext_CheckedChanged(object sender, System.EventArgs e)
        {
            pnlBody.Enabled = !chkPlaceNext.Checked;
        }
        private void SaveDataHandler(object sender, System.EventArgs e)
        {
            PropertyShared.SaveValue(this);
        }

        #region IPropertyChild Members

        public void Initialize()
        {
            chkPlaceNext_CheckedChanged(null, null);
            // The save handlers are attached only here, so values set before Initialize, for
            // example by PopulateControl, are not saved back.
            chkPlaceNext.CheckedChanged += new EventHandler(SaveDataHandler);
            txtX.TextChanged += new EventHandler(SaveDataHandler);
            txtY.TextChanged += new EventHandler(SaveDataHandler);
        }
        public string GetValueToSave()
        {
            // For example, checked with X "10" and Y "20" gives "True;10;20". The flag is written
            // as True or False, which Boolean.Parse accepts on reload.
            return string.Format("{0};{1};{2}", chkPlaceNext.Checked, txtX.Text, txtY.Text);
        }
        public void PopulateControl(object val)
        {
            // Null or DBNull leaves the current values. Fewer than three parts throws
            // IndexOutOfRangeException, and a first part that is not a boolean throws
            // FormatException.
            if (val == null || val == DBNull.Value) return;

            string[] parts = val.ToString().Split(';');
            // Setting Checked fires CheckedChanged, which updates the panel and saves once
            // Initialize has run.
            chkPlaceNext.Checked = Boolean.Parse(parts[0]);
            txtX.Text = parts[1];
            txtY.Text = parts[2];
        }

        #endregion
    }
}
