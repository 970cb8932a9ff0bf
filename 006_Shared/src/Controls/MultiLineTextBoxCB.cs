/*
 * Edits multi-line text together with a checkbox whose state enables the text box. Initialize
 * hooks both change events to PropertyShared.SaveValue, takes the checkbox caption from field 0 of
 * the "Arguments" column of the DataRow in Tag, and syncs enablement. The saved form is the flag
 * and the encoded text joined by a semicolon, and PopulateControl reads them back as fields 0 and
 * 1.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace Shared.Controls
{
    public class MultiLineTextBoxCB : System.Windows.Forms.UserControl, IPropertyChild
    {

        private System.Windows.Forms.TextBox txtData;
        private System.Windows.Forms.CheckBox checkBox;
        private string propertyName;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public MultiLineTextBoxCB()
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
            this.checkBox = new System.Windows.Forms.CheckBox();
            this.txtData = new System.Windows.Forms.TextBox();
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
            this.txtData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtData.Name = "txtData";
            this.txtData.Size = new System.Drawing.Size(Constants.fullWidth, 60);
            this.txtData.TabIndex = 0;
            this.txtData.Text = "";
            this.txtData.BackColor = Constants.backgroundColor;
            // 
            // MultiLineTextBox
            // 
            this.Controls.Add(this.checkBox);
            this.Controls.Add(this.txtData);
            this.Name = "MultiLineTextBox";
            this.Size = new System.Drawing.Size(Constants.fullWidth, 84);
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
            txtData.TextChanged += new EventHandler(txtData_TextChanged);
            this.checkBox.CheckedChanged += new EventHandler(checkBox_CheckedChanged);
            // Tag must hold a DataRow with an "Arguments" column before Initialize runs, or the
            // cast or the lookup throws.
            checkBox.Text = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(((DataRow)Tag)["Arguments"].ToString(), ";", 0);
            // The text box can be edited only while the box is checked.
            txtData.Enabled = checkBox.Checked;
        }
        public string GetValueToSave()
        {
            // For example, checked with text "a" gives "True;" followed by the encoded "a". True
            // and False are accepted by Boolean.Parse on reload.
            return  string.Format( "{0};{1}", checkBox.Checked, 
                                               Shared.Miscellenous.HttpUtility.UrlEncode(txtData.Text));
        }
        public void PopulateControl(object val)
        {
            // Null, DBNull or an empty string leaves the controls unchanged. A field 0 other than
            // True or False throws FormatException.
            if (val == null || val == DBNull.Value || val.ToString().Length<1) return;
            // Checked is set before the text. If it changes after Initialize, the handler saves
            // the old text first, and the text change then saves again.
            checkBox.Checked    = Boolean.Parse(Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 0));
            txtData.Text  = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 1);
        }
        #endregion

        private void txtData_TextChanged(object sender, EventArgs e)
        {
            PropertyShared.SaveValue(this);
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Saves first, then updates enablement, so the saved flag always matches the box.
            PropertyShared.SaveValue(this);
            txtData.Enabled = checkBox.Checked;
        }
    }
}
