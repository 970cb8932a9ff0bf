/*
 * Lists the database engines the data layer distinguishes between.
 */
using System.Windows.Forms;
using System.Resources;

namespace Shared.DAL
{
	/// <summary>
	/// DatabaseType enum
	/// </summary>
	public enum DatabaseType
	{
		SqlServer,
		Oracle,
		Access,
		MySql
	}
}
