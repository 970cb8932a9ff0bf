/*
 * Tells whether a record edit adds a new entry or changes one.
 */
using System.Windows.Forms;
using System.Resources;

namespace Shared.DAL
{
	/// <summary>
	/// ManipulationType enum
	/// </summary>
	public enum ManipulationType
	{
		Add,
		Edit
	}
}
