/*
 * Pairs a font button with a checkbox, and the button is enabled only while the box is ticked. The
 * checkbox caption comes from the Tag row's "Arguments" column. The saved value is "flag;font":
 * the flag is written as bool text and the font name is encoded. Initialize hooks the checkbox
 * handler and needs Tag to be a DataRow, while the button handler is hooked in the constructor.
 */
using System;
using Shared.Miscellenous;
using System.Windows.Forms;
using System.Drawing;

namespace Shared.Controls
{
    /// <summary>
    /// Summary description for FontControlCB.
    /// </summary>
    public class FontControlCB : System.Windows.Forms.UserControl, IPropertyChild
    {
        private System.Windows.Forms.CheckBox checkBox;
        private System.Windows.Forms.Button btnFont;
        private string propertyName;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public FontControlCB()
        {
            InitializeComponent();
            // Hooked here, so picking a font works even before Initialize runs.
            btnFont.Click += new EventHandler(btnFont_Click);
        }

		#region Properties
		/// <summary>
		/// Return reference to font button.
		/// </summary>
		public Button ChangeFontButton
		{
			get{return this.btnFont;}
		}
		#endregion
		
        #region Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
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
			this.btnFont = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkBox
			// 
			this.checkBox.Font = Constants.fntLbl;
			this.checkBox.Location = new System.Drawing.Point(0, 0);
			this.checkBox.Name = "checkBox";
			this.checkBox.Size = new System.Drawing.Size(296, 24);
			this.checkBox.TabIndex = 0;
			this.checkBox.Text = "Treat as HTML";
			this.checkBox.FlatStyle = FlatStyle.Flat;
			// 
			// btnFont
			// 
			this.btnFont.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnFont.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnFont.Location = new System.Drawing.Point(0, 24);
			this.btnFont.Name = "btnFont";
			this.btnFont.Size = new System.Drawing.Size(240, 25);
			this.btnFont.TabIndex = 1;
			// 
			// FontControlCB
			// 
			this.Controls.Add(this.checkBox);
			this.Controls.Add(this.btnFont);
			this.Name = "FontControlCB";
			this.Size = new System.Drawing.Size(296, 49);
			this.ResumeLayout(false);
		}
        #endregion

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
            this.checkBox.CheckedChanged += new EventHandler(checkBox_CheckedChanged);
            // The checkbox caption is the first ";"-separated part of "Arguments".
            this.checkBox.Text = HttpUtility.ExtractUrlEncodedValue(((System.Data.DataRow)this.Tag)["Arguments"].ToString(), ";", 0);
			// Sets the button's starting state to match the checkbox.
			this.btnFont.Enabled = this.checkBox.Checked;
        }

        public string GetValueToSave()
        {
            // Checked is formatted as "True" or "False", which bool.Parse reads back in
            // PopulateControl. Only the font name is encoded.
            return string.Format("{0};{1}", this.checkBox.Checked, HttpUtility.UrlEncode(this.btnFont.Text));
        }

        public void PopulateControl(object val)
        {
            if (val == null || val == DBNull.Value || val.ToString().Length < 1)
                return;
            // The caption is read from Tag again, so PopulateControl also needs Tag to be a
            // DataRow.
            this.checkBox.Text = HttpUtility.ExtractUrlEncodedValue(((System.Data.DataRow)this.Tag)["Arguments"].ToString(), ";", 0);

            // The second part is the font family, and the button keeps its current size.
            this.btnFont.Font = new Font(HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 1), this.btnFont.Font.Size);
            this.btnFont.Text = HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 1);
            // bool.Parse throws on anything but "True" or "False". If Initialize has run, setting
            // Checked triggers a save, so it comes after the font part above is applied.
            this.checkBox.Checked = bool.Parse(HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 0));
        }
        #endregion

        #region Events
        private void checkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Saves first and then updates the button's enabled state. The saved value does not
            // depend on Enabled.
            PropertyShared.SaveValue(this);
            this.btnFont.Enabled = this.checkBox.Checked;
        }

        private void btnFont_Click(object sender, System.EventArgs e)
        {
            FontForm fontForm = new FontForm(this.btnFont.Text);

            DialogResult dr = fontForm.ShowDialog();
            if (dr == DialogResult.OK)
            {
                // Sets the font and caption directly, because PopulateControl expects the whole
                // "flag;font" string, not a bare family name.
                this.btnFont.Font = new Font(fontForm.FontFamilyName, this.btnFont.Font.Size);
                this.btnFont.Text = fontForm.FontFamilyName;

                PropertyShared.SaveValue(this);
            }
            fontForm.Dispose();
        }
        #endregion
    }
}
