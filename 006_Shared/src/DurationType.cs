/*
 * Lists duration units, each valued at its length in seconds.
 */
using System.Resources;
using System.Windows.Forms;

using Shared;
using Shared.Controls;

namespace Shared
{
	/// <summary>
	/// DurationType enum
	/// </summary>
	public enum DurationType
	{
		Hours = 3600,
		Minutes = 60,
		Seconds = 1
	}
}
