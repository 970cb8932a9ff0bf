/*
 * Edits a width and height in pixels, optionally locked to a width-to-height ratio and optionally
 * replaced by a default size. While "use default dimensions" is checked the panel is disabled and
 * the boxes take the defaults, which come from the first SimpleFileControl among this control's
 * siblings and are cached in two hidden labels. With the ratio locked, editing one box recomputes
 * the other, each handler detaching the other's TextChanged so they do not call each other back
 * and forth. Initialize must run to wire the handlers; every change then saves the seven fields
 * built by GetValueToSave.
 */
using System;
using Shared;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Shared.Controls
{
	public class SizeControl : System.Windows.Forms.UserControl, IPropertyChild
	{
		public System.Windows.Forms.CheckBox chkUseDefaultDimensions;
		public System.Windows.Forms.CheckBox chkMaintainAspectRatio;
		private System.Windows.Forms.Label lblHeight;
		private System.Windows.Forms.Label lblWidth;
		private System.Windows.Forms.Label lblPixels1;
		private System.Windows.Forms.Label lblPixels2;
		public NumericTextBox txtWidth;
		public NumericTextBox txtHeight;
		private System.Windows.Forms.Label label1;
		public NumericTextBox txtAspectRatio;
		private System.Windows.Forms.Panel pnlSize;		
		public System.Windows.Forms.Label lblDefaultWidth;
		public System.Windows.Forms.Label lblDefaultHeight;
		/// <summary>
		/// Cleared while default sizes are copied in, so the locked ratio does not overwrite the
		/// copied height.
		/// </summary>
		private bool aspectRatioEnabled = true;
		private bool canUpdate = true;
		private string propertyName;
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

		private System.ComponentModel.Container components = null;

		public SizeControl()
		{			
			InitializeComponent();	
		    // The designer starts with defaults checked, so the panel starts disabled.
		    this.pnlSize.Enabled = !this.chkUseDefaultDimensions.Checked;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkUseDefaultDimensions = new System.Windows.Forms.CheckBox();
			this.chkMaintainAspectRatio = new System.Windows.Forms.CheckBox();
			this.lblHeight = new System.Windows.Forms.Label();
			this.lblWidth = new System.Windows.Forms.Label();
			this.lblPixels1 = new System.Windows.Forms.Label();
			this.lblPixels2 = new System.Windows.Forms.Label();
			this.txtWidth = new NumericTextBox();
			this.txtHeight = new NumericTextBox();
			this.txtAspectRatio = new NumericTextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pnlSize = new System.Windows.Forms.Panel();
			this.lblDefaultWidth = new System.Windows.Forms.Label();
			this.lblDefaultHeight = new System.Windows.Forms.Label();
			this.pnlSize.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkUseDefaultDimensions
			// 
			this.chkUseDefaultDimensions.Checked = true;
			this.chkUseDefaultDimensions.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkUseDefaultDimensions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseDefaultDimensions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.chkUseDefaultDimensions.Location = new System.Drawing.Point(0, 0);
			this.chkUseDefaultDimensions.Name = "chkUseDefaultDimensions";
			this.chkUseDefaultDimensions.Size = new System.Drawing.Size(168, 24);
			this.chkUseDefaultDimensions.TabIndex = 0;
			this.chkUseDefaultDimensions.Text = "Use default dimensions";
			// 
			// chkMaintainAspectRatio
			// 
			this.chkMaintainAspectRatio.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.chkMaintainAspectRatio.Location = new System.Drawing.Point(0, 0);
			this.chkMaintainAspectRatio.Name = "chkMaintainAspectRatio";
			this.chkMaintainAspectRatio.Size = new System.Drawing.Size(152, 24);
			this.chkMaintainAspectRatio.TabIndex = 0;
			this.chkMaintainAspectRatio.Text = "Maintain Aspect ratio of ";
			// 
			// lblHeight
			// 
			this.lblHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.lblHeight.Location = new System.Drawing.Point(0, 64);
			this.lblHeight.Name = "lblHeight";
			this.lblHeight.Size = new System.Drawing.Size(40, 20);
			this.lblHeight.TabIndex = 7;
			this.lblHeight.Text = "Height";
			this.lblHeight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblWidth
			// 
			this.lblWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.lblWidth.Location = new System.Drawing.Point(0, 32);
			this.lblWidth.Name = "lblWidth";
			this.lblWidth.Size = new System.Drawing.Size(40, 20);
			this.lblWidth.TabIndex = 3;
			this.lblWidth.Text = "Width";
			this.lblWidth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblPixels1
			// 
			this.lblPixels1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.lblPixels1.Location = new System.Drawing.Point(88, 32);
			this.lblPixels1.Name = "lblPixels1";
			this.lblPixels1.Size = new System.Drawing.Size(100, 20);
			this.lblPixels1.TabIndex = 5;
			this.lblPixels1.Text = "pixels";
			this.lblPixels1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPixels2
			// 
			this.lblPixels2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.lblPixels2.Location = new System.Drawing.Point(88, 64);
			this.lblPixels2.Name = "lblPixels2";
			this.lblPixels2.Size = new System.Drawing.Size(100, 20);
			this.lblPixels2.TabIndex = 9;
			this.lblPixels2.Text = "pixels";
			this.lblPixels2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtWidth
			// 
			this.txtWidth.AllowDecimals = false;
			this.txtWidth.Location = new System.Drawing.Point(40, 32);
			this.txtWidth.Name = "txtWidth";
			this.txtWidth.PropertyName = null;
			this.txtWidth.Size = new System.Drawing.Size(48, 20);
			this.txtWidth.TabIndex = 4;
			this.txtWidth.Text = "0";
			// 
			// txtHeight
			// 
			this.txtHeight.AllowDecimals = false;
			this.txtHeight.Location = new System.Drawing.Point(40, 64);
			this.txtHeight.Name = "txtHeight";
			this.txtHeight.PropertyName = null;
			this.txtHeight.Size = new System.Drawing.Size(48, 20);
			this.txtHeight.TabIndex = 8;
			this.txtHeight.Text = "0";
			// 
			// txtAspectRatio
			// 
			this.txtAspectRatio.AllowDecimals = true;
			this.txtAspectRatio.Location = new System.Drawing.Point(152, 0);
			this.txtAspectRatio.Name = "txtAspectRatio";
			this.txtAspectRatio.PropertyName = null;
			this.txtAspectRatio.Size = new System.Drawing.Size(40, 20);
			this.txtAspectRatio.TabIndex = 1;
			this.txtAspectRatio.Text = "1";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.label1.Location = new System.Drawing.Point(200, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "to 1";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlSize
			// 
			this.pnlSize.Controls.Add(this.lblDefaultWidth);
			this.pnlSize.Controls.Add(this.lblDefaultHeight);
			this.pnlSize.Controls.Add(this.chkMaintainAspectRatio);
			this.pnlSize.Controls.Add(this.lblHeight);
			this.pnlSize.Controls.Add(this.lblWidth);
			this.pnlSize.Controls.Add(this.lblPixels1);
			this.pnlSize.Controls.Add(this.lblPixels2);
			this.pnlSize.Controls.Add(this.txtWidth);
			this.pnlSize.Controls.Add(this.txtHeight);
			this.pnlSize.Controls.Add(this.txtAspectRatio);
			this.pnlSize.Controls.Add(this.label1);
			this.pnlSize.Location = new System.Drawing.Point(8, 32);
			this.pnlSize.Name = "pnlSize";
			this.pnlSize.Size = new System.Drawing.Size(256, 96);
			this.pnlSize.TabIndex = 10;
			// 
			// lblDefaultWidth
			// 
			this.lblDefaultWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.lblDefaultWidth.Location = new System.Drawing.Point(200, 32);
			this.lblDefaultWidth.Name = "lblDefaultWidth";
			this.lblDefaultWidth.Size = new System.Drawing.Size(50, 20);
			this.lblDefaultWidth.TabIndex = 6;
			this.lblDefaultWidth.Text = "0";
			this.lblDefaultWidth.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblDefaultWidth.Visible = false;
			// 
			// lblDefaultHeight
			// 
			this.lblDefaultHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.lblDefaultHeight.Location = new System.Drawing.Point(200, 64);
			this.lblDefaultHeight.Name = "lblDefaultHeight";
			this.lblDefaultHeight.Size = new System.Drawing.Size(50, 20);
			this.lblDefaultHeight.TabIndex = 10;
			this.lblDefaultHeight.Text = "0";
			this.lblDefaultHeight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblDefaultHeight.Visible = false;
			// 
			// SizeControl
			// 
            this.Controls.Add(this.pnlSize);
			this.Controls.Add(this.chkUseDefaultDimensions);
			this.Name = "SizeControl";
			this.Size = new System.Drawing.Size(288, 128);
			this.pnlSize.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion		
		private void chkUseDefaultDimensions_CheckedChanged(object sender, System.EventArgs e)
		{
			pnlSize.Enabled = !chkUseDefaultDimensions.Checked;
			if(chkUseDefaultDimensions.Checked)
			{
				// Both defaults are taken as they are and the ratio is then derived from them,
				// e.g. 640 by 480 gives Math.Round(640/480, 4) = 1.3333.
				aspectRatioEnabled = false;
				CheckDefaultValues(true);
				// A zero height leaves the ratio as it was.
				if(int.Parse(this.txtHeight.Text) != 0)
					this.txtAspectRatio.Text = Math.Round((float.Parse(this.txtWidth.Text)/int.Parse(this.txtHeight.Text)),4).ToString();
				aspectRatioEnabled = true;
			}
			
			SaveDataHandler(null, null);
		}

		/// <summary>
		/// The hidden labels act as a cache: the default size is looked up again only when either
		/// label fails to parse or is zero, as they are at the start ("0"). With replace set, the
		/// boxes are overwritten, which raises their TextChanged handlers.
		/// </summary>
		private void CheckDefaultValues(bool replace)
		{			
			try
			{
				if(Double.Parse(this.lblDefaultWidth.Text) == 0 || Double.Parse(this.lblDefaultHeight.Text) == 0)
					throw new FormatException();
			}
			catch
			{
				Size defaultSize = GetDefaultSize();
				lblDefaultWidth.Text = defaultSize.Width.ToString();
				lblDefaultHeight.Text = defaultSize.Height.ToString();
			}
			if(replace)
			{
				this.txtWidth.Text = lblDefaultWidth.Text;
				this.txtHeight.Text = lblDefaultHeight.Text;			
			}
		}

		private void txtWidth_TextChanged(object sender, System.EventArgs e)
		{
			// Detached so that writing the height below does not run txtHeight_TextChanged and
			// write the width back.
			this.txtHeight.TextChanged -= new System.EventHandler(this.txtHeight_TextChanged);
			if(aspectRatioEnabled && this.chkMaintainAspectRatio.Checked)
			{
				if(this.txtWidth.Text.Length > 0)
				{
					try
					{
						double aspectRatio = double.Parse(this.txtAspectRatio.Text);
						// Height is width divided by ratio, rounded by Convert.ToInt32, e.g. 300
						// at ratio 1.5 gives 200; text that fails to parse leaves the height
						// unchanged.
						double height = double.Parse(this.txtWidth.Text) / aspectRatio;
						this.txtHeight.Text = System.Convert.ToInt32(height).ToString();
					}
					catch(Exception 
						){}
				}
				else
				{
					this.txtHeight.Text = "";
				}
			}
			this.txtHeight.TextChanged += new System.EventHandler(this.txtHeight_TextChanged);
			SaveDataHandler(null, null);
		}

		private void txtHeight_TextChanged(object sender, System.EventArgs e)
		{
			this.txtWidth.TextChanged -= new System.EventHandler(this.txtWidth_TextChanged);			
			if(aspectRatioEnabled && this.chkMaintainAspectRatio.Checked)
			{
				if(this.txtHeight.Text.Length > 0)
				{
					try
					{
						double aspectRatio = double.Parse(this.txtAspectRatio.Text);
						// Width is height times ratio, e.g. 200 at 1.5 gives 300.
						double width = double.Parse(this.txtHeight.Text) * aspectRatio;
						this.txtWidth.Text = System.Convert.ToInt32(width).ToString();
					}
					catch(Exception){}
				}
				else
				{
					this.txtWidth.Text = "";
				}
			}
			SaveDataHandler(null, null);		
			this.txtWidth.TextChanged += new System.EventHandler(this.txtWidth_TextChanged);
		}
				

		private void SaveDataHandler(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		#region IPropertyChild Members

		public void Initialize()
		{
			this.pnlSize.Enabled = !this.chkUseDefaultDimensions.Checked;
			this.txtAspectRatio.TextChanged += new System.EventHandler(this.txtAspectRatio_TextChanged);
			this.txtWidth.TextChanged += new System.EventHandler(this.txtWidth_TextChanged);
			this.chkMaintainAspectRatio.CheckedChanged += new System.EventHandler(this.chkMaintainAspectRatio_CheckedChanged);
			this.chkUseDefaultDimensions.CheckedChanged += new System.EventHandler(this.chkUseDefaultDimensions_CheckedChanged);
			this.txtHeight.TextChanged += new System.EventHandler(this.txtHeight_TextChanged);
		}

		public string GetValueToSave()
		{
			// Order: use defaults, keep ratio, ratio, width, height, default width, default
			// height, e.g. "False;True;1.5;300;200;640;480".
			string valToSave = "{0};{1};{2};{3};{4};{5};{6}";
			return string.Format(valToSave,this.chkUseDefaultDimensions.Checked, this.chkMaintainAspectRatio.Checked, this.txtAspectRatio.Text, 
				this.txtWidth.Text, this.txtHeight.Text, this.lblDefaultWidth.Text, this.lblDefaultHeight.Text);
		}

		public void PopulateControl(object val)
		{
			if(val == null || val == DBNull.Value)
			{
				return;
			}
			string valStr = val.ToString();
			// At least five fields are needed; the two default sizes are read only when more are
			// present.
			string[] pieces = valStr.Split(';');
			// Once Initialize has run, each assignment can raise its handler, so checking the
			// defaults box may copy defaults before the stored width and height overwrite them.
			this.chkUseDefaultDimensions.Checked = bool.Parse(pieces[0]);
			this.chkMaintainAspectRatio.Checked = bool.Parse(pieces[1]);
			this.txtAspectRatio.Text = pieces[2];
			this.txtWidth.Text = pieces[3];
			this.txtHeight.Text = pieces[4];
			if(pieces.Length > 5)
			{
				this.lblDefaultWidth.Text = pieces[5];
				this.lblDefaultHeight.Text = pieces[6];
				// If the stored width or height is not numeric, the defaults take their place.
				try
				{
					Double.Parse(this.txtWidth.Text);
					Double.Parse(this.txtHeight.Text);
				}
				catch
				{
				    CheckDefaultValues(true);
				}
			}
		}
		#endregion
		#region Event Handlers
		
		private void txtAspectRatio_TextChanged(object sender, System.EventArgs e)
		{
			UpdateData();
		}

		private void chkMaintainAspectRatio_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateData();
		}

		#endregion

		/// <summary>
		/// Runs when the ratio or the lock changes: the other dimension is re-derived from the
		/// width if it has text, else from the height, and if both are empty the defaults are
		/// filled in.
		/// </summary>
		private void UpdateData()
		{
			if(this.txtWidth.Text.Length > 0)
			{					
				txtWidth_TextChanged(null, null);
			}
			else if(this.txtHeight.Text.Length > 0)
			{					
				txtHeight_TextChanged(null, null);
			}
			else
			{
				CheckDefaultValues(true);
			}
			SaveDataHandler(null, null);
		}
		private Size GetDefaultSize()
		{
			// Search for file control
			SimpleFileControl fileControl = null;
			// Parent must be set; only siblings are searched and the first SimpleFileControl found
			// is used.
			foreach(Control control in this.Parent.Controls)
			{
				if(control is SimpleFileControl)
				{
					fileControl = (SimpleFileControl) control;
					break;
				}
			}
			if(fileControl != null)
			{
				return Miscellenous.Utilities.GetDefaultDimensions(fileControl.FileName);
			}
			// With no file control the default is 0 by 0.
			return new Size(0,0);
		}
	}
}
