/*
 * Keeps a numeric text box and a track bar in step: typing moves the slider, capped at its
 * Maximum, and scrolling rewrites the text. Every change is handed to PropertyShared.SaveValue
 * with this control, and GetValueToSave returns the current text. PopulateControl copies the
 * control's Tag to the track bar and calls PrePopulate before it loads the value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class TextSlider : System.Windows.Forms.UserControl, IPropertyChild
	{
		private NumericTextBox txtValue;
		private AdTrackBar tbValue;
		private string propertyName;

		public string PropertyName
		{
			get{return this.propertyName ;}
			set{propertyName = value ;}
		}
		private System.ComponentModel.Container components = null;

		public TextSlider()
		{
			InitializeComponent();
		}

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
		private void InitializeComponent()
		{
			this.txtValue = new NumericTextBox();
			this.tbValue = new AdTrackBar();
			((System.ComponentModel.ISupportInitialize)(this.tbValue)).BeginInit();
			this.SuspendLayout();
			// 
			// txtValue
			// 
			this.txtValue.Location = new System.Drawing.Point(0, 10);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(40, 20);
			this.txtValue.TabIndex = 0;
			this.txtValue.Text = "";
			this.txtValue.TextChanged += new System.EventHandler(this.txtValue_TextChanged);
			// 
			// tbValue
			// 
			this.tbValue.Location = new System.Drawing.Point(48, 0);
			this.tbValue.Name = "tbValue";
			this.tbValue.Size = new System.Drawing.Size(104, 45);
			this.tbValue.TabIndex = 1;
			this.tbValue.Scroll += new System.EventHandler(this.tbValue_Scroll);
			// 
			// TextSlider
			// 
			this.Controls.Add(this.tbValue);
			this.Controls.Add(this.txtValue);
			this.Name = "TextSlider";
			this.Size = new System.Drawing.Size(152, 40);
			((System.ComponentModel.ISupportInitialize)(this.tbValue)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public void Initialize()
		{
			this.tbValue.Scroll += new EventHandler(this.tbValue_Scroll) ;
			this.txtValue.TextChanged += new EventHandler(this.txtValue_TextChanged) ;
		}

		public string GetValueToSave()
		{
				return this.txtValue.Text;
		}

		/// <summary>
		/// val must not be null, and it must parse as an int when non-empty. Setting the text also
		/// raises TextChanged, so the slider is moved and the value saved there as well.
		/// </summary>
		public void PopulateControl(object val)
		{
			tbValue.Tag = this.Tag;
			this.tbValue.PrePopulate();
			txtValue.Text = val.ToString();
			if (val.ToString().Length > 0)
			{
				// The text, capped at Maximum by txtValue_TextChanged, is what the slider takes.
				tbValue.Value = int.Parse(txtValue.Text) ;
			}
		}

		private void txtValue_TextChanged(object sender, EventArgs e)
		{
			if (this.txtValue.Text.Length > 0)
			{
				int typedValue = int.Parse(this.txtValue.Text);
				// With Maximum 10, typing 25 sets the slider to 10 and rewrites the text to "10",
				// which runs this handler once more with 10.
				if (typedValue > this.tbValue.Maximum)
				{
					this.tbValue.Value = this.tbValue.Maximum;
					this.txtValue.Text = this.tbValue.Maximum.ToString();
				}
				else
					this.tbValue.Value = int.Parse(this.txtValue.Text);
			}
			PropertyShared.SaveValue(this);
		}

		private void tbValue_Scroll(object sender, EventArgs e)
		{
			this.txtValue.Text = this.tbValue.Value.ToString() ;
			PropertyShared.SaveValue(this);
		}
	}
}
