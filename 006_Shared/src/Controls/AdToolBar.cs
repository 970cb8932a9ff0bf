/*
 * Toolbar with no behaviour beyond the Windows Forms ToolBar it extends.
 */
using System.Windows.Forms;

namespace Shared.Controls
{
	public class AdToolBar : System.Windows.Forms.ToolBar
	{
		public AdToolBar()
		{ }
	}
}
