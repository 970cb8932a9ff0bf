/*
 * Lists the installed font families that have a regular style, previews the selected one, and
 * returns the pick through FontFamilyName. Selecting an item raises SelectedIndexChanged, which
 * rebuilds the preview font. Both constructors select an item, so a preview is shown as soon as
 * the dialog opens. Closing with OK is refused while nothing is selected.
 */
namespace Shared.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;

	/// <summary>
	/// Dialog that lets the user pick one of the installed font families.
	/// </summary>
	public class FontForm : Shared.BaseForms.BaseForm
	{
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.ListBox lstFonts;
		private System.Windows.Forms.Label lblPreview;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public FontForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			FillFontList();

			// Selecting the first family raises SelectedIndexChanged, so the preview is filled
			// before the dialog is shown.
			lstFonts.SelectedItem = lstFonts.Items[0];
		}

		public FontForm(string familyName):this()
		{
			// Runs after the default constructor has filled the list, so the name is matched
			// against the installed family names.
			lstFonts.SelectedItem = familyName;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstFonts = new System.Windows.Forms.ListBox();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblPreview = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lstFonts
			// 
			this.lstFonts.Location = new System.Drawing.Point(8, 8);
			this.lstFonts.Name = "lstFonts";
			this.lstFonts.Size = new System.Drawing.Size(256, 212);
			this.lstFonts.TabIndex = 0;
			this.lstFonts.SelectedIndexChanged += new System.EventHandler(this.lstFonts_SelectedIndexChanged);
			// 
			// btnApply
			// 
			this.btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnApply.Location = new System.Drawing.Point(344, 121);
			this.btnApply.Name = "btnApply";
			this.btnApply.TabIndex = 2;
			this.btnApply.Text = "Select";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnCancel.Location = new System.Drawing.Point(344, 161);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Visible = false;
			// 
			// lblPreview
			// 
			this.lblPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.lblPreview.Location = new System.Drawing.Point(272, 16);
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Size = new System.Drawing.Size(216, 96);
			this.lblPreview.TabIndex = 4;
			this.lblPreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// FontForm
			// 
			this.AcceptButton = this.btnApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(498, 232);
			this.ControlBox = false;
			this.Controls.Add(this.lblPreview);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.lstFonts);
			this.Name = "FontForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "System Fonts";
			this.ResumeLayout(false);

		}
		#endregion

		private void FillFontList()
		{
			foreach(FontFamily ff in FontFamily.Families)
			{
				// SetFont builds a regular-style Font from the name, so families without a regular
				// style are left out of the list.
				if (!ff.IsStyleAvailable(FontStyle.Regular))
					continue;
				
				lstFonts.Items.Add(ff.Name);
			}
		}

		private void lstFonts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstFonts.SelectedItem != null)
				SetFont(lstFonts.SelectedItem.ToString());
		}

		private void SetFont(string fontName)
		{
			// Keeps the label's current size, so every preview is shown at the same size and only
			// the family changes.
			Font previous = lblPreview.Font;
			lblPreview.Font = new Font(fontName, previous.Size);
			previous.Dispose();
			lblPreview.Text = lblPreview.Font.Name;
		}

		public string FontFamilyName
		{
			get
			{
				if (lstFonts.SelectedItem != null)
					return lstFonts.SelectedItem.ToString();

				return null;
			}
			set
			{
				lstFonts.SelectedItem = value;
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);

			// Keeps the dialog open when it is accepted with no font selected, so FontFamilyName
			// does not return null after OK.
			if (this.DialogResult == DialogResult.OK && lstFonts.SelectedItem == null)
				e.Cancel = true;
		}

	}
}
