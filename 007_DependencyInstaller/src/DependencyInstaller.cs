/*
 * Launches a second program after the product is installed or uninstalled, using setup parameters,
 * and waits for it to exit. Both hooks call Execute after their base handlers, and any failure
 * there is swallowed so setup carries on.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace DependencyInstaller
{
	[RunInstaller(true)]
	public class DependencyInstaller : Installer
	{
		private System.ComponentModel.Container components = null;

		public DependencyInstaller()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		// Install
		protected override void OnAfterInstall(IDictionary savedState)
		{
			base.OnAfterInstall(savedState);

			// Execute the actual installer
			Execute();
		}

		// Uninstall
		protected override void OnAfterUninstall(IDictionary savedState)
		{
			base.OnAfterUninstall(savedState);

			// Execute the actual installer
			Execute();
		}

		private void Execute()
		{
			// Run another installer, and "wait" for it to quit.
			try 
			{
				// Determine the full path of what needs to be executed
				string exe = Context.Parameters["InstallerName"];
				string path = Context.Parameters["Path"];
				string args = Context.Parameters["Args"];
				// An empty or missing "InstallerName" parameter throws here.
				if (string.IsNullOrEmpty(exe))
					throw new InstallException("Argument not supplied.");
				string cmd;
				// The folder is joined by plain concatenation, so it needs a trailing separator,
				// e.g. "C:\Tools\" + "setup.exe".
				if (path == null)
					cmd = exe;
				else
					cmd = path + exe;
			
				// Run the exe and wait for it to quit.
				Process proc = Process.Start(cmd, args);
				// Blocks setup until the program exits; a null result from Process.Start throws
				// here and is ignored.
				proc.WaitForExit();
			}
			catch
			{
				// Ignore
			}
		}
	}
}
