/*
 * Menu item that adds a Tag property holding any object the caller sets.
 */
using System.Windows.Forms;

namespace Shared.Controls
{
	public class AdMenuItem : MenuItem
	{
		private object tag;

		public AdMenuItem(): base()
		{ }

		public object Tag
		{
			get{ return tag;}
			set{ tag = value;}
		}
	}
}
