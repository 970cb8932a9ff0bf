/*
 * Free-text property field that saves its URL-encoded text on every text change. On load it shows
 * the entry that ExtractUrlEncodedValue takes from the stored value at index 0, with ';' as the
 * separator.
 */
using System;
using System.Windows.Forms;

using Shared.Miscellenous;

namespace Shared.Controls
{
	public class AdTextBox : TextBox, IPropertyChild
	{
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

		public AdTextBox() : base()
		{}

		public void Initialize()
		{
			Height = Constants.ctrHeight;
			Width = Constants.fullWidth;
			TextChanged +=new EventHandler(TextBox_TextChanged);
		}

		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}
		
		public string GetValueToSave()
		{
			return HttpUtility.UrlEncode(this.Text);
		}

		public void PopulateControl(object val)
		{
			if (val != null)
			{
				// Once Initialize has wired TextChanged, setting Text here also triggers a save.
				this.Text = HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", 0);
			}
		}
	}
}
