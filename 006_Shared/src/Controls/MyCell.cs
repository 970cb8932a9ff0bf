/*
 * Holds one cell's text, its alignment and a Locked flag that starts false; the class only stores
 * these values and does not act on the flag itself.
 */
namespace Shared.Controls
{
	public class MyCell
	{
		private string val;
		MySettingsCellTextAlignment alignment;
		private bool isLocked;

		public MyCell(string val_, MySettingsCellTextAlignment alignment_)
		{
			val = val_;
			alignment = alignment_;
			isLocked = false;
		}

		public string Value
		{
			get
			{
				return val;
			}
			set
			{
				val = value;
			}
		}

		public MySettingsCellTextAlignment Alignment
		{
			get
			{
				return alignment;
			}
			set
			{
				alignment = value;
			}
		}

		public bool Locked
		{
			get
			{
				return isLocked;
			}
			set
			{
				isLocked = value;
			}
		}
	}
}
