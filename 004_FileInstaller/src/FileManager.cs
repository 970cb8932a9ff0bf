/*
 * Copies sample and theme files from a source folder into the install folder after installation,
 * and deletes a leftover cache folder after uninstallation. Both hooks read their folders from the
 * installer context parameters "Target" and "Source". Paths are built by plain string
 * concatenation, so Target must end with a path separator. Each hook calls the base class first
 * and then does its file work. All of it runs inside a try block whose empty catch discards any
 * exception, so no failure here stops the install or uninstall.
 */
using System;
using System.Collections;
using System.IO;
using System.ComponentModel;
using System.Configuration.Install;

namespace FileInstaller
{
	/// <summary>
	/// RunInstaller(true) lets installer tools find and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class FileManager : System.Configuration.Install.Installer
	{
		/// <summary>
		/// Created in InitializeComponent and released in Dispose.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FileManager()
		{			
			// This call is required by the Designer.
			InitializeComponent();
		}    			

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}		

		#region Component Designer generated code
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
		#endregion

        /// <summary>
        /// Posts install actions.
        /// </summary>
        protected override void OnAfterInstall(IDictionary savedState) {
            try {
                //Call the base class to ensure intallation works as defined
                base.OnAfterInstall(savedState);

                //Get the arguments passed in
                string szTarget = Context.Parameters["Target"];
                string szSource = Context.Parameters["Source"];

                //Make sure valid arguments were passed
                if ((szTarget == "") || (szSource == "")) {
                    throw new InstallException("Argument not supplied.");
                }

                //Add a Samples and Themes directory in the application directory
                Directory.CreateDirectory(szTarget + "Samples");
                Directory.CreateDirectory(szTarget + "Themes");

                //Put all the files in the source directory into an array
                string[] aszFiles = Directory.GetFiles(szSource);

                string szDest = "";
                foreach (string szFile in aszFiles) {
                    //Retrieve the extension
                    string szExt = szFile.Substring(szFile.LastIndexOf(".") + 1).ToLower();
                    //Determine the folder name
                    string szFolder = "";
                    // Only qwf files (to Samples) and qws files (to Themes) are copied. Any other
                    // extension falls through and is skipped.
                    switch (szExt) {
                        case "qwf":
                            //place it in the Samples directory    
                            szFolder = "Samples";
                            //Construct the new filename by combining the path of the target directory
                            //with the Sample directory and the name of the file
                            szDest = szTarget + szFolder + @"\" + new FileInfo(szFile).Name;
                            // The copy passes true, so it overwrites any file of the same name
                            // already in Samples.
                            if (szFolder != "") {
                                //Copy the file to its new home
                                File.Copy(szFile, szDest, true);
                            }
                            break;
                        case "qws":
                            //place it in the Themes directory
                            szFolder = "Themes";
                            //Construct the new filename by combining the path of the target directory
                            //with the Themes directory and the name of the file
                            szDest = szTarget + szFolder + @"\" + new FileInfo(szFile).Name;
                            // As with samples, an existing theme file of the same name is
                            // replaced.
                            if (szFolder != "") {
                                //Copy the file to its new home
                                File.Copy(szFile, szDest, true);
                            }
                            break;
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Posts uninstall actions.
        /// </summary>
        protected override void OnAfterUninstall(IDictionary savedState) {
            try {
                //Call the base class to ensure uninstallation works as defined
                base.OnAfterUninstall(savedState);

                //Get the arguments passed in
                string szTarget = Context.Parameters["Target"];

                //Make sure valid arguments were passed
                if (szTarget == "") {
                    // Throwing here is swallowed by the catch, so the Cache folder is left in
                    // place.
                    throw new InstallException("Argument not supplied.");
                }
                
                //If the Cache directory exists, remove it
                string szCache = szTarget + "Cache";
                // The existence check skips the delete when no cache was ever created. The
                // recursive delete removes the folder together with all its contents.
                if (Directory.Exists(szCache)) {
                    Directory.Delete(szTarget + "Cache", true);
                }
            }
            catch {
            }
        }
	}
}
