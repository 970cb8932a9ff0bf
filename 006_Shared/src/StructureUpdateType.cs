/*
 * Lists parts of the structure to refresh; values are distinct powers of two.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared
{
	/// <summary>
	/// StructureUpdateType enum
	/// </summary>
	public enum StructureUpdateType
	{
		All=1,
		Font=2,
		ScoreReference=4,
		References=8,
		UpdateAll=All,
		UpdateXslPaths=16,
		ConfiguredTheme=32,
		FileChange=Font
	}
}
