/*
 * Lists kinds of generated content, each a distinct power of two from 1 to 128.
 */
using Shared.DAL;

namespace Shared.Dynamics
{
	/// <summary>
	/// DynamicContentType enum
	/// </summary>
	public enum DynamicContentType
	{
		Questions = 1,
		QuestionsWithIndex = 2,
		ScoresWithAggregation = 4,
		ScoresOnly = 8,
		LocalScores = 16,
		LocalFeedbacks = 32,
		ForwardPages = 64,
		Options = 128
	}
}
