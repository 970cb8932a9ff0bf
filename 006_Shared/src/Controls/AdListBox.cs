/*
 * List box with no behaviour beyond the Windows Forms ListBox it extends.
 */
using System.Windows.Forms;

namespace Shared.Controls
{
	public class AdListBox : System.Windows.Forms.ListBox
	{
		public AdListBox()
		{

		}
	}
}
