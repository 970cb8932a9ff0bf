/*
 * Bundles a database connection with a command for system data access.
 */
using System.Data;

namespace Shared.DAL
{
	/// <summary>
	/// Getting DataAccess Objects
	/// </summary>
	public struct DataAccessObjects
	{
		public IDbConnection cnnSystem;
		public IDbCommand cmdSystem;
	}
}
