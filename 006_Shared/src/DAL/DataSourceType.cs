/*
 * Tells whether data comes from a relational database or XML.
 */
using System.Windows.Forms;
using System.Resources;

namespace Shared.DAL
{
	/// <summary>
	/// DataSourceType enum
	/// </summary>
	public enum DataSourceType
	{
		RelationalDatabase,
		XML,
		OLEDB
	}
}
