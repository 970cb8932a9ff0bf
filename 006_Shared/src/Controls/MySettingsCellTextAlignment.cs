/*
 * Lists the cell text alignments available: left or centred.
 */
using System.Resources;
using System.Windows.Forms;

using Shared.Dynamics;
using Shared.Controls;

namespace Shared.Controls
{
	/// <summary>
	/// MySettingsCellTextAlignment enum
	/// </summary>
	public enum MySettingsCellTextAlignment
	{
		Left=0,
		Center=1
	}
}
