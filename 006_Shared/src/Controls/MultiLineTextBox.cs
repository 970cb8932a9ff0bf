/*
 * Edits free text in a multi-line box. After Initialize attaches the handler, every text change
 * saves the whole value through PropertyShared.SaveValue. GetValueToSave URL-encodes the text, and
 * PopulateControl reads back field 0 of a semicolon-delimited value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Shared.Controls
{
    public class MultiLineTextBox : System.Windows.Forms.UserControl, IPropertyChild
    {

        private System.Windows.Forms.TextBox txtData;
        private string propertyName;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public MultiLineTextBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }



        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtData = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtData
            // 
            this.txtData.AcceptsTab = false;
            this.txtData.AutoSize = false;
            this.txtData.Location = new System.Drawing.Point(0, 0);
            this.txtData.Multiline = true;
            this.txtData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtData.Name = "txtData";
            this.txtData.Size = new System.Drawing.Size(Constants.fullWidth, 60);
            this.txtData.TabIndex = 0;
            this.txtData.Text = "";
            // 
            // MultiLineTextBox
            // 
            this.Controls.Add(this.txtData);
            this.Name = "MultiLineTextBox";
            this.Size = new System.Drawing.Size(Constants.fullWidth, 60);
            this.ResumeLayout(false);

        }
        #endregion

        #region INotificationUser Members
        public string PropertyName
        {
            get { return propertyName; }
            set { propertyName = value; }
        }
        public void Initialize()
        {
            // The handler is attached only here, so text loaded before Initialize is not saved
            // back.
            txtData.TextChanged += new EventHandler(txtData_TextChanged);
        }
        public string GetValueToSave()
        {
            // The text is encoded so that PopulateControl can recover it with
            // ExtractUrlEncodedValue as field 0.
            return Shared.Miscellenous.HttpUtility.UrlEncode(txtData.Text);
        }
        public void PopulateControl(object val)
        {
            // Only null is skipped. Any other value, DBNull included, goes through ToString, and
            // field 0 is taken.
            if (val != null)
                txtData.Text = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 0);
        }
        #endregion

        private void txtData_TextChanged(object sender, EventArgs e)
        {
            PropertyShared.SaveValue(this);
        }

        /// <summary>
        /// Saves the value the same way a text change does.
        /// </summary>
        private void chkTreatAsHtml_CheckedChanged(object sender, System.EventArgs e)
        {
            PropertyShared.SaveValue(this);
        }

    }
}
