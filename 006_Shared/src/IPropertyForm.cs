/*
 * Lets a form hosting property editors point to the properties window that owns it.
 */
using System.Windows.Forms;

using Shared.Dynamics;
using Shared.Controls;

namespace Shared
{
	/// <summary>
	/// Summary description for IPropertyForm.
	/// </summary>
	public interface IPropertyForm
	{
		IPropertiesWindow OwnerPropertiesWindow
		{
			get;
			set;
		}
	}
}
