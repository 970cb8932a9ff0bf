using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;


namespace Shared.Controls
{
	/// <summary>
	/// Handler for node selection.
	/// </summary>
	public delegate void NodeSelectEventHandler();
}
