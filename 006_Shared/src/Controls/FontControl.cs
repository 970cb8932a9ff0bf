/*
 * Lets the user pick a font family with a button whose caption and typeface show the current
 * choice. Clicking the button opens FontForm with the current caption. On OK, the chosen family
 * goes through PopulateControl and is then saved through PropertyShared.SaveValue. The saved value
 * is just the family name from the button caption. Initialize does nothing, so this control never
 * reads Tag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Shared.Miscellenous;

namespace Shared.Controls
{
    /// <summary>
    /// Summary description for FontControl.
    /// </summary>
    public class FontControl : System.Windows.Forms.UserControl, IPropertyChild
    {
        #region Data members
        private System.Windows.Forms.Button btnFont;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private string propertyName;
        #endregion

        #region Constructor, Destructor
        public FontControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // The click handler is hooked in the constructor, so the button works without
            // Initialize being called.
            btnFont.Click += new EventHandler(btnFont_Click);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Return reference to font button.
        /// </summary>
        public Button ChangeFontButton
        {
            get
            {
                return this.btnFont;
            }
        }
        #endregion

        #region Designer Generated Code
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
            this.btnFont = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnFont
            // 
            this.btnFont.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnFont.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
            this.btnFont.Location = new System.Drawing.Point(0, 0);
            this.btnFont.Name = "btnFont";
            this.btnFont.Size = new System.Drawing.Size(240, 25);
            this.btnFont.TabIndex = 0;
            // 
            // FontControl
            // 
            this.Controls.Add(this.btnFont);
            this.Name = "FontControl";
            this.Size = new System.Drawing.Size(240, 25);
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
        }

        public string GetValueToSave()
        {
            // The caption is the saved value, and it stays empty until PopulateControl sets it.
            return this.btnFont.Text;
        }

        public void PopulateControl(object val)
        {
            // DBNull.Value.ToString() returns an empty string, so DBNull is skipped here too.
            if (val != null && val.ToString().Length > 0)
            {
                // Only the family changes and the current size is kept, so the button previews the
                // chosen font.
                this.btnFont.Font = new Font(val.ToString(), this.btnFont.Font.Size);
                this.btnFont.Text = val.ToString();
            }
        }
        #endregion

        #region Events
        private void btnFont_Click(object sender, System.EventArgs e)
        {
            // Passes the current caption to FontForm.
            FontForm fontForm = new FontForm(this.btnFont.Text);

            DialogResult dr = fontForm.ShowDialog();
            if (dr == DialogResult.OK)
            {
                // Goes through PopulateControl so that a picked font updates the button the same
                // way a loaded value does. It then saves.
                this.PopulateControl(fontForm.FontFamilyName);

                PropertyShared.SaveValue(this);
            }
            fontForm.Dispose();
        }
        #endregion
    }
}
