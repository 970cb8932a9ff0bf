/*
 * Filters typed characters by their code in OnKeyPress, and after Initialize saves its text
 * through PropertyShared.SaveValue on every change. Two public flags decide whether numbers and
 * spaces may also be typed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Shared.Controls
{
	/// <summary>
	/// TextBox that rejects digits and most punctuation.
	/// </summary>
	[ToolboxBitmap(typeof(TextBox))]
	public class LettersTextBox : TextBox, IPropertyChild
	{
		public delegate void InvalidUserEntryEvent(object sender, KeyPressEventArgs e);
		public event InvalidUserEntryEvent InvalidUserEntry;

		public bool canHaveSpaces = true;
		public bool canHaveNumbers = false;

		private string propertyName;
		
		public string PropertyName
		{
			get 
			{
				return propertyName;
			}
			set 
			{
				propertyName = value;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// this is kind of like a dirty hack, we want a textbox that only allows
			// letters to be typed.  in the future, we may wish to add options
			// to open up the restrictions somewhat
			int iKeyChar = Convert.ToInt32(e.KeyChar);

			// Codes above 57 and code 8 always pass. Lower codes pass only when canHaveNumbers is
			// set and the character is a number, or when canHaveSpaces is set and the code is 32.
			// Everything else is swallowed by setting Handled.
			if (iKeyChar > 57 || iKeyChar == 8 || (canHaveNumbers && char.IsNumber(e.KeyChar)) || (canHaveSpaces && iKeyChar == 32))
			{
				e.Handled = false;
			}
			else
			{
				e.Handled = true;
			}
			// Raised only for a swallowed key press.
			if (e.Handled && InvalidUserEntry != null)
				InvalidUserEntry(this, e);			
		}



		public void Initialize()
		{
			// Sizes the box from the shared constants before hooking the save handler.
			Height = Constants.ctrHeight;
			Width = Constants.txtWidth;

			this.TextChanged += new EventHandler(TextBox_TextChanged);
		}

		private void TextBox_TextChanged(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		public string GetValueToSave()
		{
			return this.Text;
		}

		public void PopulateControl(object val)
		{
			this.Text = val.ToString();
		}
	}
}
