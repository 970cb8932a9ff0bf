/*
 * Lists splitter states, including the transitional expanding and collapsing ones.
 */
namespace Shared.Controls
{
	/// <summary>
	/// SplitterState enum
	/// </summary>
	public enum SplitterState
	{
		Collapsed,
		Expanding,
		Expanded,
		Collapsing
	}
}
