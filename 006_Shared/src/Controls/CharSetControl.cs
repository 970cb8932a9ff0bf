/*
 * Character-set picker with an Embed Font check box that enables a drop-down of labelled US-ASCII
 * and ISO-8859 sets. It saves "<checked>;<charset name>", such as "True;ISO-8859-5", and
 * PopulateControl parses the same format back. Changes to the check box and to the list both save
 * through PropertyShared once Initialize has run.
 */
using System;
using Shared.Miscellenous;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class CharSetControl : System.Windows.Forms.UserControl, IPropertyChild
	{
		private System.Windows.Forms.CheckBox chkEmbedFont;
		private System.Windows.Forms.ComboBox cboEmbedFont;
		private string propertyName;
		public string PropertyName
		{
			get{return propertyName;}
			set{propertyName = value;}
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Display labels shown in the drop-down; each index must match the same index in names,
		/// which holds the name that gets saved.
		/// </summary>
		ArrayList visualNames = new ArrayList(new string [] {
				"US-ASCII    (US English)", 
				"ISO-8859-1  (West European)", 
				"ISO-8859-2  (East European)", 
				"ISO-8859-3  (South European)", 
				"ISO-8859-4  (North European)", 
				"ISO-8859-5  (Cyrillic)", 
				"ISO-8859-6  (Arabic)", 
				"ISO-8859-7  (Greek)",
				"ISO-8859-8  (Hebrew)",
				"ISO-8859-9  (Turkish)",
				"ISO-8859-10 (Nordic)",
				"ISO-8859-11 (Thai)",
				"ISO-8859-13 (Baltic)",
				"ISO-8859-14 (Celtic)",
				"ISO-8859-15 (West European Update)"
											 });
		ArrayList names = new ArrayList(new string [] {
												"US-ASCII", 
												"ISO-8859-1", 
												"ISO-8859-2", 
												"ISO-8859-3", 
												"ISO-8859-4", 
												"ISO-8859-5", 
												"ISO-8859-6", 
												"ISO-8859-7",
												"ISO-8859-8",
												"ISO-8859-9",
												"ISO-8859-10",
												"ISO-8859-11",
												"ISO-8859-13",
												"ISO-8859-14",
												"ISO-8859-15"
											});
		

		public CharSetControl()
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
            this.chkEmbedFont = new System.Windows.Forms.CheckBox();
            this.cboEmbedFont = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // chkEmbedFont
            // 
            this.chkEmbedFont.Font = Constants.fntLbl;
            this.chkEmbedFont.Location = new System.Drawing.Point(0, 0);
            this.chkEmbedFont.Name = "chkEmbedFont";
            this.chkEmbedFont.TabIndex = 0;
            this.chkEmbedFont.Text = "Embed Font";
            this.chkEmbedFont.CheckedChanged += new System.EventHandler(this.chkEmbedFont_CheckedChanged);
            this.chkEmbedFont.FlatStyle = System.Windows.Forms.FlatStyle.System;
            // 
            // cboEmbedFont
            // 
            this.cboEmbedFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEmbedFont.Location = new System.Drawing.Point(8, 32);
            this.cboEmbedFont.Name = "cboEmbedFont";
            this.cboEmbedFont.Size = new System.Drawing.Size(192, 21);
            this.cboEmbedFont.TabIndex = 1;
            this.Controls.Add(this.cboEmbedFont);
            this.Controls.Add(this.chkEmbedFont);
            this.Name = "CharSetControl";
            this.Size = new System.Drawing.Size(200, 56);

            this.ResumeLayout(false);

		}
		
		public void Initialize()
		{
			chkEmbedFont.CheckedChanged +=new EventHandler(ValueChanged);
			cboEmbedFont.SelectedIndexChanged +=new EventHandler(ValueChanged);
		}
		
		public string GetValueToSave()
		{
			// With no selection the value is null rather than a partial string.
			if (cboEmbedFont.SelectedIndex < 0)
			{
				return null;
			}
			// Maps the shown label to the saved name by index, so "ISO-8859-5  (Cyrillic)" at
			// index 5 becomes "ISO-8859-5".
			return chkEmbedFont.Checked.ToString() + ";" + names[visualNames.IndexOf(cboEmbedFont.Text)];
		}

		public void PopulateControl(object val)
		{
			if (cboEmbedFont.Items.Count < 1)
			{
				// The label list is bound only once, on the first populate.
				cboEmbedFont.DataSource = visualNames;
			}
			if (val == null || val.ToString().Length < 1) {return;}
			
			string strValue = val.ToString();
			
			string [] saveValues = strValue.Split(';');
			// The first field must parse as a bool, as bool.ToString writes it. Enabled is set
			// here as well because CheckedChanged does not fire when Checked already matches.
			chkEmbedFont.Checked = cboEmbedFont.Enabled = bool.Parse(saveValues[0]);
			// The saved name must be in names; otherwise IndexOf returns -1 and indexing
			// visualNames throws.
			cboEmbedFont.SelectedItem = visualNames[names.IndexOf(saveValues[1])];
		}
		
		private void ValueChanged(object sender, EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		private void chkEmbedFont_CheckedChanged(object sender, System.EventArgs e)
		{
			cboEmbedFont.Enabled = chkEmbedFont.Checked;
		}
	}
}
