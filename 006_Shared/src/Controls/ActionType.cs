/*
 * Lists triggered actions: feedback, page branching, setting or showing scores, and showing
 * questions.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared.Controls
{
	/// <summary>
	/// ActionType enum
	/// </summary>
	public enum ActionType
	{
		//feedback action
		ShowFeedback = 0,
		BranchToPage = 1,
		SetScore = 2,
		DisplayScore = 3,
		DisplayQuestion = 4
	}
}
