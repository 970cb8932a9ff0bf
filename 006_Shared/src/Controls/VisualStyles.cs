/*
 * Lists the selectable visual drawing styles by number.
 */
using System.Windows.Forms;


namespace Shared.Controls
{
	/// <summary>
	/// VisualStyles enum
	/// </summary>
	public enum VisualStyles
	{
		Mozilla=0,
		XP=1,
		Win9x=2,
		DoubleDots=3,
		Lines=4
	}
}
