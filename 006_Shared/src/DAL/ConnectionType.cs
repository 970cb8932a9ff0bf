/*
 * Lists database connection kinds: ODBC, OLE DB or native provider.
 */
using System.Windows.Forms;
using System.Resources;

namespace Shared.DAL
{
	/// <summary>
	/// ConnectionType enum
	/// </summary>
	public enum ConnectionType
	{
		ODBC,
		OLEDB,
		Native
	}
}
