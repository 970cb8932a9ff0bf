/*
 * Selects whether adapter setup covers only selecting or all commands.
 */
using System.Windows.Forms;
using System.Resources;

namespace Shared.DAL
{
	/// <summary>
	/// AdapterOptions enum
	/// </summary>
	public enum AdapterOptions
	{
		SelectOnly=0,
		All=1
	}
}
