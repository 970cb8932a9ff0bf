/*
 * Lists record navigation steps: first, previous, next and last.
 */
using System.Windows.Forms;
using System.Resources;

namespace Shared.DAL
{
	/// <summary>
	/// MoveType enum
	/// </summary>
	public enum MoveType
	{
		MoveFirst = 0,
		MovePrevious = 1,
		MoveNext = 2,
		MoveLast = 3
	}
}
