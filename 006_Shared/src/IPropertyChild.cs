/*
 * Contract for editor controls placed in a properties window: PopulateControl shows a value, which
 * may be null or a raw InitialValue, and GetValueToSave returns the string stored in the
 * Property's value attribute.
 */
using System;
using System.Windows.Forms;

namespace Shared
{
	/// <summary>
	/// Interface for Property Controls that can be inserted into PropertiesWindow
	/// </summary>
	public interface IPropertyChild
	{
		string PropertyName
		{
			get;
			set;
		}

		/// <summary>
		/// Initializes the control, adding event.
		/// </summary>
		void Initialize();

		/// <summary>
		/// Gets the property from user's control
		/// </summary>
		/// <returns></returns>
		string GetValueToSave();

		/// <summary>
		/// Populates the control
		/// </summary>
		/// <param name="val"></param>
		void PopulateControl(Object val);
	}
}
