/*
 * Names two properties window steps: painting layout and header, or rendering controls.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared.Controls
{
	/// <summary>
	/// PropertiesWindowAction enum
	/// </summary>
	public enum PropertiesWindowAction
	{
		PaintLayoutAndHeader,
		RenderControls
	}
}
