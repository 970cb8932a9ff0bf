/*
 * Reads the culture name from the "Globalization" section of a settings parser into one static
 * field, which any code can read or overwrite through CurrentCulture.
 */
using Shared.Xml;
using System.Collections;

namespace Shared.Globalization
{
	/// <summary>
	/// This class will initialize Globalization settings of the application
	/// </summary>
	public class GlobalizationInitializer
	{
		#region Private Fields

		/// <summary>
		/// Static, so the last constructor run or setter call decides the value for the whole
		/// application.
		/// </summary>
		private static string strCulture;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Constructor of GlobalizationInitializer
		/// </summary>
		/// <param name="xmlParser">
		/// xml containing data(settings) required by Initializer
		/// </param>
		public GlobalizationInitializer( XmlParser xmlParser )
		{
			ReadGlobalizationParametersFromXML( xmlParser );
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This method will read the settings related to globalization from the xml parser
		/// </summary>
		/// <param name="xmlParser">
		/// xml containing data(settings) required by Globalization Initializer
		/// </param>
		private void ReadGlobalizationParametersFromXML( XmlParser xmlParser )
		{
			// Moving the parser to this child first means GetAllTags returns only that section's
			// tags.
			xmlParser.MoveToChild( "Globalization" );
			Hashtable globlizationInfoHashtable = xmlParser.GetAllTags();

			// Without a Culture tag, the earlier value stays; it is null if it was never set.
			if( globlizationInfoHashtable[ "Culture" ] != null )
				strCulture = globlizationInfoHashtable["Culture"].ToString() ;
		}

		#endregion

		#region Public Properties

		public static string CurrentCulture
		{
			get
			{
				return strCulture;
			}
			set
			{
				strCulture = value;
			}
		}

		#endregion
	}
}
