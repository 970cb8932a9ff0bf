/*
 * Loads application settings from a file and then, in a fixed order, sets the UI culture, loads
 * message resources, fills constants, reads the node system, resolves the current language id and
 * loads the icon lists. The constructor runs the whole sequence, so creating an instance prepares
 * the application, and Finalize later releases the message resources.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

using  Shared.Miscellenous;

using Shared.DAL;

namespace Shared
{
	/// <summary>
	/// This class initializes application settings.
	/// -class which will read parameters from file, and initialize relevant classes.
	/// </summary>
	public class ApplicationInitializer
	{
		// Application Settings file path.
		private string applicationSettingsFilePath;

		/// <summary>
		/// Initializes an instance of the ApplicationInitializer class.
		/// </summary>
		/// <param name="applicationSettingsFilePath">The path of the application setttings file.</param>
		public ApplicationInitializer( string applicationSettingsFilePath )
		{

			// No instance is returned when any step throws; the exception goes on to the caller.
			try
			{
				// Set the application settings file path through its property.
				this.ApplicationSettingsFilePath = applicationSettingsFilePath;

				//Initialize settigns.n
				this.Initialize();

			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		
		/// <summary>
		/// Gets and sets the application settings file path.
		/// </summary>
		public string ApplicationSettingsFilePath
		{
			get
			{
				return this.applicationSettingsFilePath;
			}
			set
			{
				this.applicationSettingsFilePath = value;
			}
		}

		/// <summary>
		/// Reads the settings below and initialize each class/component in the system by considering them.
		/// </summary>
		public void Initialize()
		{
			// Read the application settings from file.
			ProgramSettings.ReadApplicationSettings( this.applicationSettingsFilePath );
			
			// Set the current culture information for the apps.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo( Constants.currentCulture );
			
			// Initialize the messages to be used throughout the system.
			Messages.InitializeMessages(Constants.messageResourceFileName, Constants.expResourceFileName, Constants.menusResourceName);

			// Initialize Constants.
			Constants.InitializeConstants();

			// Instatiate a new DataAccess instance and read the node system.
			DataAccess nsReader = new DataAccess();
			// Constants.InitializeConstants, called above, reads a message and so must follow
			// InitializeMessages; the language lookup below needs the node system loaded here.
			nsReader.Initialize(Constants.strNodeSystemFilePath);

            // Get the language id for the current culture.
            System.Data.DataRow[] langRows = DataAccess.dsNodeSystem.Languages.Select("LanguageName = '" + Constants.currentCulture + "'");

            // Exactly one Languages row must match the culture name; for example "en-US" gives the
            // filter LanguageName = 'en-US'. No matching row, or several, throws ArgumentException
            // before any icons load.
            if (langRows.Length != 1)
                throw new ArgumentException("Invalid Language");
            
            // Set the current language id for constants.
			Constants.currentLanguageID = int.Parse(langRows[0]["LanguageID"].ToString());

			// Initialize Node Icon list.
			Utilities.InitializeNodeIcons();

			// Initialize Context Node Icon list.
			Utilities.InitializeContextNodeIcons();

			// Initialize Menu Icon list.
			Utilities.InitializeMenuIcons();
		}
		
		/// <summary>
		/// Finalize all assigned settings - free references.
		/// </summary>
		public void Finalize()
		{
			// Finalize Language TextResource instances.
			Messages.Finalize();
		}
	}
}
