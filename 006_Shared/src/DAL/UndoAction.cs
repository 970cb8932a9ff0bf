/*
 * Records which change an undo entry reverts: insert, update or delete.
 */
using System.Windows.Forms;
using System.Resources;

namespace Shared.DAL
{
	/// <summary>
	/// UndoAction enum
	/// </summary>
	public enum UndoAction
	{
		Inserted=0,
		Updated=1,
		Deleted=2
	}
}
