/*
 * Lists ways to reposition an item: one step, or to either end.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared
{
	/// <summary>
	/// MoveAction enum
	/// </summary>
	public enum MoveAction
	{
		MoveUp=0,
		MoveDown=1,
		MoveToTop=2,
		MoveToBottom=3
	}
}
