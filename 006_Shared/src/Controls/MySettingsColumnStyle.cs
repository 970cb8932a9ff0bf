/*
 * Lists column display styles: text, check image or letters, valued as distinct powers of two.
 */
using System.Resources;
using System.Windows.Forms;

using Shared.Dynamics;
using Shared.Controls;

namespace Shared.Controls
{
	/// <summary>
	/// MySettingsColumnStyle enum
	/// </summary>
	public enum MySettingsColumnStyle
	{
		Text=1,
		CheckImage=2,
		Letters=4
	}
}
