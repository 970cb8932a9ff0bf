/*
 * Edits an item's placement as one saved string: a checkbox chooses the next available space, and
 * clearing it enables the panel of X, Y and width boxes. Initialize hooks every edit to
 * SaveDataHandler, which passes the control to PropertyShared.SaveValue. GetValueToSave and
 * PopulateControl write and read the same four semicolon-separated fields, and no edit is saved
 * until Initialize has run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class RestrictedLocationControl : System.Windows.Forms.UserControl, IPropertyChild
	{
		private System.Windows.Forms.CheckBox chkPlaceNext;
		private NumericTextBox txtRestrictWidth;
		private System.Windows.Forms.Label lblPixels3;
		private System.Windows.Forms.Label lblRestrictWidthTo;
		private NumericTextBox txtY;
		private NumericTextBox txtX;
		private System.Windows.Forms.Label lblPixels2;
		private System.Windows.Forms.Label lblPixels1;
		private System.Windows.Forms.Label lblX;
		private System.Windows.Forms.Label lblY;
		private System.Windows.Forms.Panel pnlBody;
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

		public RestrictedLocationControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The designer sets Checked before it attaches the handler, so no event fires for that
			// default; calling the handler here disables the panel to match it.
			chkPlaceNext_CheckedChanged(null,null);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is never assigned in this control, so only base.Dispose does any work
			// here.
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
			this.chkPlaceNext = new System.Windows.Forms.CheckBox();
			this.pnlBody = new System.Windows.Forms.Panel();
			this.txtRestrictWidth = new NumericTextBox();
			this.lblPixels3 = new System.Windows.Forms.Label();
			this.lblRestrictWidthTo = new System.Windows.Forms.Label();
			this.txtY = new NumericTextBox();
			this.txtX = new NumericTextBox();
			this.lblPixels2 = new System.Windows.Forms.Label();
			this.lblPixels1 = new System.Windows.Forms.Label();
			this.lblX = new System.Windows.Forms.Label();
			this.lblY = new System.Windows.Forms.Label();
			this.pnlBody.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkPlaceNext
			// 
			this.chkPlaceNext.Checked = true;
			this.chkPlaceNext.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkPlaceNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkPlaceNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(178)));
			this.chkPlaceNext.Location = new System.Drawing.Point(0, 0);
			this.chkPlaceNext.Name = "chkPlaceNext";
			this.chkPlaceNext.Size = new System.Drawing.Size(224, 24);
			this.chkPlaceNext.TabIndex = 0;
			this.chkPlaceNext.Text = "Place it in the next available space";
			this.chkPlaceNext.CheckedChanged += new System.EventHandler(this.chkPlaceNext_CheckedChanged);
			// 
			// pnlBody
			// 
			this.pnlBody.Controls.Add(this.txtRestrictWidth);
			this.pnlBody.Controls.Add(this.lblPixels3);
			this.pnlBody.Controls.Add(this.lblRestrictWidthTo);
			this.pnlBody.Controls.Add(this.txtY);
			this.pnlBody.Controls.Add(this.txtX);
			this.pnlBody.Controls.Add(this.lblPixels2);
			this.pnlBody.Controls.Add(this.lblPixels1);
			this.pnlBody.Controls.Add(this.lblX);
			this.pnlBody.Controls.Add(this.lblY);
			this.pnlBody.Location = new System.Drawing.Point(8, 32);
			this.pnlBody.Name = "pnlBody";
			this.pnlBody.Size = new System.Drawing.Size(256, 100);
			this.pnlBody.TabIndex = 10;
			// 
			// txtRestrictWidth
			// 
			this.txtRestrictWidth.Location = new System.Drawing.Point(96, 72);
			this.txtRestrictWidth.Name = "txtRestrictWidth";
			this.txtRestrictWidth.Size = new System.Drawing.Size(48, 20);
			this.txtRestrictWidth.TabIndex = 17;
			this.txtRestrictWidth.Text = "";
			// 
			// lblPixels3
			// 
			this.lblPixels3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(178)));
			this.lblPixels3.Location = new System.Drawing.Point(152, 72);
			this.lblPixels3.Name = "lblPixels3";
			this.lblPixels3.Size = new System.Drawing.Size(100, 20);
			this.lblPixels3.TabIndex = 18;
			this.lblPixels3.Text = "pixels";
			this.lblPixels3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblRestrictWidthTo
			// 
			this.lblRestrictWidthTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(178)));
			this.lblRestrictWidthTo.Location = new System.Drawing.Point(0, 72);
			this.lblRestrictWidthTo.Name = "lblRestrictWidthTo";
			this.lblRestrictWidthTo.Size = new System.Drawing.Size(96, 20);
			this.lblRestrictWidthTo.TabIndex = 16;
			this.lblRestrictWidthTo.Text = "Restrict Width to";
			this.lblRestrictWidthTo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtY
			// 
			this.txtY.Location = new System.Drawing.Point(96, 40);
			this.txtY.Name = "txtY";
			this.txtY.Size = new System.Drawing.Size(48, 20);
			this.txtY.TabIndex = 14;
			this.txtY.Text = "";
			// 
			// txtX
			// 
			this.txtX.Location = new System.Drawing.Point(96, 8);
			this.txtX.Name = "txtX";
			this.txtX.Size = new System.Drawing.Size(48, 20);
			this.txtX.TabIndex = 11;
			this.txtX.Text = "";
			// 
			// lblPixels2
			// 
			this.lblPixels2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(178)));
			this.lblPixels2.Location = new System.Drawing.Point(152, 40);
			this.lblPixels2.Name = "lblPixels2";
			this.lblPixels2.Size = new System.Drawing.Size(100, 20);
			this.lblPixels2.TabIndex = 15;
			this.lblPixels2.Text = "pixels";
			this.lblPixels2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPixels1
			// 
			this.lblPixels1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(178)));
			this.lblPixels1.Location = new System.Drawing.Point(152, 8);
			this.lblPixels1.Name = "lblPixels1";
			this.lblPixels1.Size = new System.Drawing.Size(100, 20);
			this.lblPixels1.TabIndex = 12;
			this.lblPixels1.Text = "pixels";
			this.lblPixels1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblX
			// 
			this.lblX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(178)));
			this.lblX.Location = new System.Drawing.Point(0, 8);
			this.lblX.Name = "lblX";
			this.lblX.Size = new System.Drawing.Size(96, 20);
			this.lblX.TabIndex = 10;
			this.lblX.Text = "X";
			this.lblX.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblY
			// 
			this.lblY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(178)));
			this.lblY.Location = new System.Drawing.Point(0, 40);
			this.lblY.Name = "lblY";
			this.lblY.Size = new System.Drawing.Size(96, 20);
			this.lblY.TabIndex = 13;
			this.lblY.Text = "Y";
			this.lblY.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// RestrictedLocationControl
			// 
			this.Controls.Add(this.chkPlaceNext);
			this.Controls.Add(this.pnlBody);
			this.Name = "RestrictedLocationControl";
			this.Size = new System.Drawing.Size(272, 136);
			this.pnlBody.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void chkPlaceNext_CheckedChanged(object sender, System.EventArgs e)
		{
			pnlBody.Enabled = !chkPlaceNext.Checked;
		}


		private void SaveDataHandler(object sender, EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		#region IPropertyChild Members

		public void Initialize()
		{
			// These handlers are attached here rather than in the designer, so values that
			// PopulateControl sets before Initialize do not trigger a save.
			this.chkPlaceNext.CheckedChanged += new EventHandler(SaveDataHandler);
			this.txtRestrictWidth.TextChanged += new EventHandler(SaveDataHandler);
			this.txtX.TextChanged += new EventHandler(SaveDataHandler);
			this.txtY.TextChanged += new EventHandler(SaveDataHandler);
		}

		public string GetValueToSave()
		{
			string toSave = "{0};{1};{2};{3}";
			// Example: checked, X 10, Y 20 and no width gives "True;10;20;". The bool is written
			// as True or False, which bool.Parse reads back.
			toSave = string.Format(toSave,this.chkPlaceNext.Checked,this.txtX.Text,this.txtY.Text,this.txtRestrictWidth.Text);
			return toSave;
		}

		public void PopulateControl(object val)
		{
			if (val==null || val==DBNull.Value)
				return;
			string vals = val.ToString();
			// Expects the fields in the order GetValueToSave writes them. A trailing empty width
			// still splits into a fourth, empty entry.
			string[] fields = vals.Split(';');
			this.chkPlaceNext.Checked = bool.Parse(fields[0]);
			this.txtX.Text = fields[1];
			this.txtY.Text = fields[2];
			this.txtRestrictWidth.Text = fields[3];
		}

		#endregion

	}
}
