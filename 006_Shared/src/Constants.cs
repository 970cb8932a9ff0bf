/*
 * Holds application-wide values as public static fields: file and resource paths built from the
 * startup folder, UI sizes and colours, icon tables, the pending cut/copy state, XML reference
 * attribute names and licence details. Field initializers run in declaration order when the type
 * is first used, and then the static constructor creates the cache folder. Some fields start null
 * or at a default and are filled later, such as productName by InitializeConstants and
 * currentLanguageID by the application initializer, so reading them earlier gives those defaults.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Xml;
using System.ComponentModel;

namespace Shared
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public class Constants
	{
		#region File Path Constants

		// path of the file of the application being run.
		public static string strPath = System.Windows.Forms.Application.StartupPath + @"\";
		
		// Node System
		public static string strNodeSystemFileName		 = "NodeSystem.set";
		// Application Settings
		public static string strSettingsFileName		 = "AppSettings.set";
		// Settings path
		public static string strSettingsFilePath		 = strPath + strSettingsFileName;
		// NodeSystem path
		public static string strNodeSystemFilePath		 = strPath + strNodeSystemFileName;
		
		// Generic Messages file resource name
		public static string messageResourceFileName	 = "Shared.Generics.SharedText";
		// Generic Exceptions file resource name
		public static string expResourceFileName		 = "Shared.Generics.SharedExceptions";
		// Generic Menus file resource name
		public static string menusResourceName			 = "Shared.Generics.Menus";
		// Generic Node name file resource name
		public static string nodeNamesFileName			 = "Shared.Generics.NodeNames";
			
		// Node Icons file resource name
		public static string nodeIconPath				 = strPath + @"Skins\NodeIcons.resx";
		// Menu Icons file resource name
		public static string menuIconPath				 = strPath + @"Skins\MenuIcons.resx";
		// Context Node Icons file resource name
		public static string contextNodeIconPath		 = strPath + @"Skins\ContextNodeIcons.resx";

		// File Template Resource Name
		public static string fileTemplateResourceName	 = "QuestionWriter.Templates.FT.tem";
		// Style Template Resource Name
		public static string styleTemplateResourceName	 = "QuestionWriter.Templates.SFT.tem";
		// Export Template Resource Name
		public static string exportFileTemplateResourceName	 = "QuestionWriter.Templates.EFT.tem";

		// Style Composition Utility
		public static string supplementaryResourceName	 = "QuestionWriter.Supplementary.styles.xml";
		// The program's assembly, which holds the resources named above; a host with no entry
		// assembly, such as a test runner, finds it by name.
		public static System.Reflection.Assembly ProgramAssembly
		{
			get { return System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.Load("QuestionWriter"); }
		}
		
		// Manual File Path
		public static string manualPath					 = strPath + "Manual.chm";		
		#endregion

		#region Application Run-Time Constants

		// Current Culture of the application
		public static string currentCulture				 = "en-US";
						
		// Parameter to indicate if the splashscreen should be shown
		public static bool showSplash					 = true;
		// Parameter to indicate if the settings should be shown
		public static bool showSettings					 = false;
		
		// Parameter to indicate if the system is currently compiling a document.
		public static bool currentlyCompiling			 = false;
		
		// Background Label Font
		public static Font fntLbl						 = new Font( "Microsoft Sans Serif", 8.25f, FontStyle.Regular );
		// Background Label Color
		public static SolidBrush brLbl					 = new SolidBrush( Color.Black );
		// Pen used to draw the drag draw layout indicator.
		public static Pen layoutPen						 = new Pen(Color.Black);
		// Normal
		public static Font fntNormal					 = new Font( "Microsoft Sans Serif", 8.25f );
		// Background Color
		public static Color backgroundColor				 = Color.FromArgb(255, 255, 255 );
		// Disabled
		public static Color disabledColor				 = Color.FromArgb( 102, 95, 49 );

		// Color Dialog Instance
		public static ColorDialog cldGlobal				 = new ColorDialog();

		// Cache folder.
		public static string cacheFolder				 = strPath + @"\Cache\";

		// Product Name
		public static string productName;
		
		
		// Boolean Value indicating whether the loading of UI has been completed.
		public static bool loadingComplete				 = false;
		#endregion

		#region UI Constants
		//Horizontal spacer which will separate between elements horizontally
		public static int horizontalSpacer				 = 16;
		// Vertical spacer which will separate between elements vertically
		public static int verticalSpacer				 = 16;
		//width of tabMenu
		public static int tabmenuWidth					 = 128;
		//height of tabMenu
		public static int tabmenuHeight					 = 400;
		//height of panel
		public static int panelHeight					 = 400;
		//width of panel
		public static int panelWidth					 = 524;
		//width of scrollbar
		public static int scrollbarWidth				 = 20;
		// The full width of an element which occurs at the left of the panel.
		public static int fullWidth						 = 200;
		// Height of the component containing a label and several components.
		public static int componentHeight				 = 180;
		// height of the label for the property
		public static int propertyLabelHeight			 = 14;
		// the height of button 
		public static int buttonHeight					 = 23;
		// the width of button
		public static int buttonWidth					 = 91;

		// Width of text box which has to be the whole space.
		public static int txtWidth						 = fullWidth;
		// Width of text box which has proportional size(half the size) of full width elements.
		public static int ntxtWidth						 = 90;
		// the width of button
		public static int btnWidth						 = 100;

		// the width of the combobox which has the width of the full width component.
		public static int cboWidth						 = 180;
		// the width of combo tree
		public static int cboTreeWidth					 = cboWidth+70;
		/// <summary>
		/// Derived sizes such as cboTreeWidth (180 + 70 = 250) and txtWidth (200) are computed once
		/// at type initialization, so changing fullWidth or cboWidth later leaves them as they
		/// were.
		/// </summary>
		public static int cboTreeHeight					 = 20;
		// the width of check box
		public static int chkWidth						 = 300;

		/// <summary>
		/// Copies fullWidth, 200, once at initialization, as does fntcboWidth.
		/// </summary>
		public static int dgWidth						 = fullWidth;
		public static int dgHeight						 = 120;
		public static int tbWidth						 = 100;
		public static int fntcboWidth					 = fullWidth; 
		public static int chkcboWidth					 = 60;
		public static int ipchkWidth					 = 15;

		/// <summary>
		/// ctrHeight and vspace together make up the row step newLine.
		/// </summary>
		public static int ctrHeight						 = 25;
		public static int emptySpace					 = 25;

		public static int space							 = 5;
		public static int hspace						 = 16;
		public static int vspace						 = 10;
		
		public static int leftMargin					 = 5;
		public static int topMargin						 = 5;
		/// <summary>
		/// 25 + 10 = 35, fixed when the type is initialized; later changes to ctrHeight or vspace
		/// do not alter it.
		/// </summary>
		public static int newLine						 = ctrHeight + vspace;

		// XPath property string - used to locate a property within an xml style node.
		public static string propertyXPath				 = @"xsi:style[@id='{0}']/xsi:pair[@name='{1}']";
		#endregion

		#region Icons and images
		// Node Image List
		public static ImageList nodeIconList			 = null;
		// Node Context Image List
		public static ImageList nodeContextIconList		 = null;
		// Node Context Icons
		public static Hashtable htNodeContextIconList	 = null;
		// Node Icons
		public static Hashtable htNodeIcons				 = null;
		// Menu Image List
		public static ImageList menuIconsList;
		// Menu Icons
		public static Hashtable htMenuIcons;
		public static Hashtable previewTable = null;
		#endregion

		#region Node System Variables
		// Current Language to show node in - default value 1.
		public static int currentLanguageID				 = 1;
        #endregion

		#region Tree View Variables
		public static string textDel					     = " - "; // used to separate node texts in OnQuestionTree_AfterSelect
		#endregion

		#region ToolTip Variables
		public static int toolTipAutoPopDelay			 = 15000; // The time that the tooltip will be displayed..

		public static int toolTipInitialDelay			 = 1000; // The time that the mouse have to hover over a control for the tooltip to be displayed.

		public static int toolTipReshowDelay			 = 0; // The time that the system waits before displaying the tooltip.
		#endregion

		#region Node Manipulation Variables
		// the source document for either cut or copy action
		public static XmlDocument sourceDoc;
		// the last node clicked on and had the cut action...
		public static TreeNode lastUsedNode;
		// the reference to the node being cut or copied.
		public static TreeNode sourceNode;
		// the type of node manipulation being performed.
		public static NodeManipulationAction manAction;
		#endregion
		
		#region DMNode Constants
		// Reference Properties.
		public static string referenceNodeName			 = "Reference";
		public static string referencerID			 	 = "ReferencerID";
		public static string referencedID				 = "ReferencedID";
		public static string contentType				 = "ContentType";
		public static string propertyName				 = "PropertyName";
		public static string currentChainID				 = "CurrentChainID";
		public static string referenceNotAvailable	 	 = "REFERENCENOTAVAILABLE";
        
		// Settings Node System
		public static string settingsNodeName			 = "Settings";
		public static string structureUpdatesNodeName	 = "StructureUpdates";
		
		// Score Ref Node Name
		public static string scoreRefNodeName			 = "ScoreReference";
		#endregion

		#region Resource Constants
		// Temporary Constants
		public static ArrayList tempFiles				 = new ArrayList();
		// Temporary Constants
		public static long lastIdx						 = 0;
		#endregion
		
		/// <summary>
		/// The private constructor keeps the class from being instantiated; every member is static.
		/// </summary>
		private Constants()
		{
		}

		#region License Variables
		// License Organization..
		public static string licenseOrganization;
		// License User..
		public static string licenseUser;
		// License Serial Number.
		public static string licenseSerialNumber;
		// License Type.
		public static string licenseType;

		// QW Version
		public static Version qwVersion					 = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

		// Flaunt Version
		public static Version flauntVersion;

		// compiler
		public static ICompilationStatusHandler compilerHandler	 = null;
		#endregion
		
		/// <summary>
		/// Runs once before the first static member is used, after all field initializers, so
		/// cacheFolder is already built from strPath. CreateDirectory also creates any missing
		/// parent folders, and a failure here surfaces as TypeInitializationException on first use
		/// of Constants.
		/// </summary>
		static Constants()
		{
			// Make sure cache folder exists
			if(!Directory.Exists(cacheFolder))
			{
				Directory.CreateDirectory(cacheFolder);
			}
		}
	
		public static void InitializeConstants()
		{
			// Needs the message resources loaded first, which is why the initializer calls this
			// after Messages.InitializeMessages.
			productName						 = Miscellenous.Messages.MessageManager.GetString("QWTrial");
		}
	}
}
