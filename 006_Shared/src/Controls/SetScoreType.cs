/*
 * Lists sources for a set-score action: a constant, a score or a question.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared.Controls
{
	/// <summary>
	/// SetScoreType enum
	/// </summary>
	public enum SetScoreType
	{
		//setscore action
		Constant = 0,
		Score = 1,
		Question = 2
	}
}
