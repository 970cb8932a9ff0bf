/*
 * Edits a value that pairs an on/off choice with a number: a checkbox enables or disables a
 * numeric text box and its label. Initialize takes the checkbox caption and label text from the
 * Arguments column of the DataRow held in Tag, then wires the change handlers, so edits made
 * before it are not saved. The value is stored as "Checked;Text", e.g. "True;50", and
 * PopulateControl splits it back the same way.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Shared;
using Shared.Miscellenous;


namespace Shared.Controls
{
	public class SingleLineTextBoxNumericCB : System.Windows.Forms.UserControl, IPropertyChild
	{
       private NumericTextBox txtData;
        private System.Windows.Forms.CheckBox checkBox;
        private string propertyName = null;
        private System.Windows.Forms.Label label1;

		private System.ComponentModel.Container components = null;

		public SingleLineTextBoxNumericCB()
		{	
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
        
        private void InitializeComponent()
		{
            this.checkBox = new System.Windows.Forms.CheckBox();
            this.txtData = new NumericTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // checkBox
            //
            this.checkBox.Font = Constants.fntLbl;
            this.checkBox.Location = new System.Drawing.Point(0, 0);
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size(296, 24);
            this.checkBox.TabIndex = 1;
            this.checkBox.Text = "Treat as HTML";
            this.checkBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            //
            // txtData
            //      
            this.txtData.AcceptsTab = false;
            this.txtData.AutoSize = false;
            this.txtData.Location = new System.Drawing.Point(0, 24);
            this.txtData.Multiline = true;
            this.txtData.Name = "txtData";
            this.txtData.Size = new System.Drawing.Size(decimal.ToInt32(40m), decimal.ToInt32(18m));
            this.txtData.TabIndex = 0;
            this.txtData.Text = "";
            this.txtData.BackColor = Constants.backgroundColor; 

            this.label1.Font = Constants.fntLbl;
            this.label1.Location = new System.Drawing.Point(40, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 22);
            this.label1.TabIndex = 1;
            this.label1.Text = "Percent ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
 
            //
            // SingleLineTextBoxNumericCB
            //
            this.Controls.Add(this.checkBox);
            this.Controls.Add(this.txtData);
            this.Controls.Add(this.label1);            
            this.Name = "SingleLineTextBoxNumeric";
            this.Size = new System.Drawing.Size(Constants.fullWidth, 48);
            this.ResumeLayout(false);
       }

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
			this.txtData.TextChanged += new System.EventHandler(this.txtData_TextChanged);
			this.checkBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);


            // Tag must already hold a DataRow with an Arguments column; piece 0 of its
            // ';'-separated text becomes the caption and piece 1 the label text.
            this.checkBox.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow) this.Tag)["Arguments"].ToString(), ";", 0);
            this.label1.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow) this.Tag)["Arguments"].ToString(), ";", 1);
            this.txtData.Enabled = this.checkBox.Checked;
            this.label1.Enabled = this.checkBox.Checked;
		}

		public string GetValueToSave()
		{	
            // bool formats as True or False, which bool.Parse in PopulateControl reads back.
            return string.Format("{0};{1}", checkBox.Checked, this.txtData.Text);            
		}

		public void PopulateControl(object val)
		{
			// A null, DBNull or empty value leaves the controls as they are.
			if(val == null || val == DBNull.Value || val.ToString().Length < 1)
			{		
				return;
			}

            // Once Initialize has run, these assignments raise the change handlers when they alter
            // a value, so loading also saves.
            this.checkBox.Checked = bool.Parse( HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 0) );
            this.txtData.Text = HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 1);
		}

        #endregion
		#region Event Handlers

        private void txtData_TextChanged(object sender, System.EventArgs e)
        {            
			PropertyShared.SaveValue(this);
        }

        private void checkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            PropertyShared.SaveValue(this);
            // The enabled state follows the checkbox after the save.
            this.txtData.Enabled = this.checkBox.Checked;
            this.label1.Enabled = this.checkBox.Checked;
        }
		#endregion

 	}
}
