/*
 * Writes a per-user shell cache entry mapping the installed file's path to the product name after
 * install, and deletes it after uninstall. Both methods read the TargetFile and ProductName
 * installer context parameters.
 */
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;
using Microsoft.Win32;

namespace RegEditor
{
	/// <summary>
	/// The attribute marks this class for installer tools to run.
	/// </summary>
	[RunInstallerAttribute(true)]
	public class SetRegValue : Installer
	{
		private Container components = null;
		public SetRegValue()
		{
			InitializeComponent();
		}
		
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
		}
		#endregion

		protected override void OnAfterInstall(IDictionary savedState)
		{
			base.OnAfterInstall(savedState);
			
			string targetPath = Context.Parameters["TargetFile"];
			string productName = Context.Parameters["ProductName"];
			// An empty parameter aborts the install with an InstallException.
			if (targetPath == "" || productName == "")
			{
				throw new InstallException("Argument not supplied.");
			}

			// The key is opened writable. If it is absent, nothing is written and the install
			// still succeeds.
			RegistryKey muiCacheKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\ShellNoRoam\MUICache",true);
			if (muiCacheKey != null)
			{
				// The value name is the file path, and its data is the display name.
				muiCacheKey.SetValue(targetPath,productName);
				muiCacheKey.Close();
			}
		}

		protected override void OnAfterUninstall(IDictionary savedState)
		{
			// Every exception here is swallowed, including DeleteValue on a missing value, so this
			// method never fails the uninstall.
			try
			{
			base.OnAfterUninstall(savedState);
			string targetPath = Context.Parameters["TargetFile"];
			if (targetPath == "" )
			{
				throw new InstallException("Argument not supplied.");
			}

			using (RegistryKey muiCacheKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\ShellNoRoam\MUICache",true))
			if (muiCacheKey != null)
			{
				muiCacheKey.DeleteValue(targetPath);
			}
			}
			catch{}
		}
	}
}
