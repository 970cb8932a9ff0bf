/*
 * Does the installer host's part for one installer assembly: loads it by path, gives each
 * RunInstaller(true) class an InstallContext holding the /Name=value parameters from the command
 * line, and runs the install steps (with commit) or the uninstall steps.
 * Usage: InstallerHost install|uninstall path/to/Installer.dll [/Name=value ...]
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

namespace InstallerHost
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 2 || (args[0] != "install" && args[0] != "uninstall"))
			{
				Console.WriteLine("Usage: InstallerHost install|uninstall path/to/Installer.dll [/Name=value ...]");
				return 1;
			}

			// Mono's InstallContext keeps the leading "/" in parameter names, so the
			// parameters are filled in here.
			InstallContext context = new InstallContext();
			for (int i = 2; i < args.Length; i++)
			{
				string arg = args[i].TrimStart('/', '-');
				int eq = arg.IndexOf('=');
				if (eq < 0)
					context.Parameters[arg] = "";
				else
					context.Parameters[arg.Substring(0, eq)] = arg.Substring(eq + 1);
			}

			Assembly assembly = Assembly.LoadFrom(args[1]);
			foreach (Type type in assembly.GetExportedTypes())
			{
				RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
				if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
					continue;

				Installer installer = (Installer)Activator.CreateInstance(type);
				installer.Context = context;
				if (args[0] == "install")
				{
					IDictionary state = new Hashtable();
					Run(installer, state, "OnBeforeInstall", "OnAfterInstall", "OnCommitting", "OnCommitted");
				}
				else
				{
					// No state was kept from the install; null tells the installer so.
					Run(installer, null, "OnBeforeUninstall", "OnAfterUninstall");
				}
				Console.WriteLine(args[0] + " done: " + type.FullName);
			}
			return 0;
		}

		// Mono's Installer.Install, Commit and Uninstall are empty, so the host calls the
		// protected hooks that they call on .NET, in the same order.
		static void Run(Installer installer, IDictionary state, params string[] hooks)
		{
			foreach (string hook in hooks)
			{
				MethodInfo method = typeof(Installer).GetMethod(hook, BindingFlags.Instance | BindingFlags.NonPublic);
				method.Invoke(installer, new object[] { state });
			}
		}
	}
}
