/*
 * Lists parts of the structure to refresh; the passes are distinct powers of two. UpdateAll and
 * FileChange name the pass they run (all, fonts); UpdateXslPaths has no pass of its own.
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
