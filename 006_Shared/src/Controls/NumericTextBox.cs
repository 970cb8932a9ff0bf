/*
 * Limits a text box to signed numbers and saves its trimmed text as a property value. OnKeyDown
 * decides whether the key is an allowed control or editing key and stores that in isAllowedKey, and
 * OnKeyPress, which follows it for the same keystroke, rejects any other character that
 * IsValidCharacter refuses and raises InvalidUserEntry. Initialize sets the size and hooks saving
 * on each text change.
 */
using System; 
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


namespace Shared.Controls {
	[ToolboxBitmap(typeof(TextBox))]
	public class NumericTextBox : TextBox,IPropertyChild {
		public delegate void InvalidUserEntryEvent(object sender, KeyPressEventArgs e);
		private InvalidUserEntryEvent invalidUserEntry;
		private bool isAllowedKey=false;
		private bool allowDecimals=true;
		private string propertyName;

		/// <summary>
		/// Raised with the rejected key press, only for characters blocked in OnKeyPress.
		/// </summary>
		public event InvalidUserEntryEvent InvalidUserEntry {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { 
				invalidUserEntry+=value;
			} 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				invalidUserEntry-=value;
			}
		}

		public string PropertyName {
			get { return propertyName; }
			set { propertyName = value; }
		}

		public bool AllowDecimals {
			get { return allowDecimals; }
			set { allowDecimals = value; }
		}


		protected override void OnKeyPress(KeyPressEventArgs e) {
		
				base.OnKeyPress (e);
			int asciiInteger = Convert.ToInt32(e.KeyChar);

				// Allowed when the preceding KeyDown set isAllowedKey, or when the character is a digit,
				// backspace, space, or a leading minus.
				e.Handled = (!isAllowedKey && !IsValidCharacter(asciiInteger));
				if (e.Handled &&  invalidUserEntry!= null) {
			//Invoke the appropriate method.
					invalidUserEntry(this,e);
				}

		}

		protected override void OnKeyDown(KeyEventArgs e) {
		
			base.OnKeyDown (e);
			
			// Ctrl combinations, arrow, Home, End and Delete keys pass. One minus passes only at
			// position 0, and one decimal point passes only when AllowDecimals is true.
			isAllowedKey = (e.Control || e.KeyCode == Keys.Left 
				|| e.KeyCode == Keys.Right 
				|| e.KeyCode == Keys.Up
				|| e.KeyCode == Keys.Down
				|| e.KeyCode == Keys.Home 
				|| e.KeyCode == Keys.End
				|| e.KeyCode == Keys.Delete
				|| (!e.Shift && e.KeyCode == Keys.OemMinus && SelectionStart==0 && Text.IndexOf("-")==-1) // negative sign at beginning, single one allowed
				|| (!e.Shift && (e.KeyCode == Keys.Decimal || e.KeyCode == Keys.OemPeriod) 
					&& Text.IndexOf(".")==-1 && allowDecimals));
			
			int asciiInteger = Convert.ToInt32(e.KeyCode);
			e.Handled = (!isAllowedKey && !IsValidCharacter(asciiInteger));
		}

		private bool IsValidCharacter(int asciiInteger ) {
			// Accepts codes 48 to 57 (digits), 8 (backspace), 32 (space), and 45 (minus) only
			// while the trimmed text is empty.
			if ((asciiInteger > 47 && asciiInteger < 58) 
				|| (asciiInteger == 8 
				|| (asciiInteger == 32)
				|| (Text.Trim().Length==0 && asciiInteger == 45))) {
				// return true if one of these is types:
				// numeric digit
				// backspace
				// spacebar
				// minus sign -> allow only whole numbers
				return true;
			} 
			return false;
		
		}

		public void Initialize() {
			this.Height = Constants.ctrHeight;
			this.Width = Constants.ntxtWidth;
			// Saving happens only once this handler is hooked.
			this.TextChanged +=new EventHandler(TextBox_TextChanged);
		}

		private void TextBox_TextChanged(object sender, EventArgs e) {
			PropertyShared.SaveValue(this);
		}

		public string GetValueToSave() {
			return this.Text.Trim();
		}

		/// <summary>
		/// A null value leaves the current text; otherwise setting Text raises TextChanged, which
		/// saves if Initialize has run.
		/// </summary>
		public void PopulateControl(Object val) {
			if (val!=null)
				this.Text = val.ToString();
		}

	}

}
