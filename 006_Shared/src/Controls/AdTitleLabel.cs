/*
 * Label that skips the base Tag setup, keeps its own text and appends " - " plus each populated
 * value, so "Title" then "x" shows "Title - x".
 */
using Shared.Dynamics;

namespace Shared.Controls
{
	public class AdTitleLabel : AdLabel
	{
		public AdTitleLabel() : base()
		{
		}

		public override void Initialize()
		{
			//intentially left blank!
		}
		
		public override void PopulateControl(object val)
		{
			if (val != null)
			{
				this.Text = this.Text + " - " + val.ToString();
			}
		}
	}
}
