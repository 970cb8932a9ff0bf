/*
 * Lists how an item is viewed: preview, file name, none or unknown.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared.Controls
{
	/// <summary>
	/// ViewType enum
	/// </summary>
	public enum ViewType
	{
		Unknown = 0,
		Preview = 1,
		FileName = 2,
		None = 3
	}
}
