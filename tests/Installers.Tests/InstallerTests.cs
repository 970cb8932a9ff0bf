/*
 * Drives the three installer actions the way examples/InstallerHost does: an InstallContext with
 * the setup parameters, then the install (with commit) or uninstall hooks. The file copies build
 * paths with backslashes, so the run needs MONO_IOMAP=all.
 */
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// Each test runs one installer class with InstallContext parameters and then asserts on what it
/// left in the file system, the registry or a marker file.
/// </summary>
public class InstallerTests
{
	// Mono's Installer.Install, Commit and Uninstall are empty, so the hooks are called directly.
	static void Run(Installer installer, string[] parameters, params string[] hooks)
	{
		installer.Context = new InstallContext();
		// The parameters come as name and value pairs, with the name at each even index and its
		// value after it: { "Target", t, "Source", s } sets Target to t and Source to s. The array
		// must therefore have an even length.
		for (int i = 0; i < parameters.Length; i += 2)
			installer.Context.Parameters[parameters[i]] = parameters[i + 1];
		// A single dictionary is handed to every hook of one Run, so whatever a before hook stores
		// is seen by the hooks after it. Separate Runs start with empty state.
		IDictionary state = new Hashtable();
		// The On… hooks are protected, so they are found with NonPublic on Installer. Invoke then
		// dispatches to the derived installer's override.
		foreach (string hook in hooks)
			typeof(Installer).GetMethod(hook, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
	}

	static string NewFolder()
	{
		// The trailing slash lets callers add a file name by concatenation, as in dir + "a.qwf".
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
		Directory.CreateDirectory(dir);
		return dir;
	}

	[Fact]
	public void J23_CopiesSamplesAndThemes_ThenRemovesCache()
	{
		string src = NewFolder(), target = NewFolder();
		File.WriteAllText(src + "a.qwf", "");
		File.WriteAllText(src + "b.qws", "");
		// Made beforehand so the test can see the uninstall remove it.
		Directory.CreateDirectory(target + "Cache");

		Run(new FileInstaller.FileManager(), new[] { "Target", target, "Source", src }, "OnBeforeInstall", "OnAfterInstall", "OnCommitting", "OnCommitted");
		Assert.True(File.Exists(target + "Samples/a.qwf"));
		Assert.True(File.Exists(target + "Themes/b.qws"));

		// The uninstall is given only Target.
		Run(new FileInstaller.FileManager(), new[] { "Target", target }, "OnBeforeUninstall", "OnAfterUninstall");
		Assert.False(Directory.Exists(target + "Cache"));
	}

	[Fact]
	public void J24_WritesShellCacheEntry_ThenDeletesIt()
	{
		const string keyName = @"Software\Microsoft\Windows\ShellNoRoam\MUICache";
		string file = NewFolder() + "QuestionWriter.exe";
		// The key is created first; the test expects a value named by the file's path, holding the
		// product name.
		Registry.CurrentUser.CreateSubKey(keyName).Close();

		Run(new RegEditor.SetRegValue(), new[] { "TargetFile", file, "ProductName", "QuestionWriter" }, "OnBeforeInstall", "OnAfterInstall", "OnCommitting", "OnCommitted");
		Assert.Equal("QuestionWriter", Registry.CurrentUser.OpenSubKey(keyName).GetValue(file));

		Run(new RegEditor.SetRegValue(), new[] { "TargetFile", file }, "OnBeforeUninstall", "OnAfterUninstall");
		Assert.Null(Registry.CurrentUser.OpenSubKey(keyName).GetValue(file));
	}

	[Fact]
	public void J25_RunsSecondProgram_AndWaits()
	{
		string dir = NewFolder();
		// The script sleeps one second before it writes the marker, so finding the marker straight
		// after Run shows the installer waited for it to exit. $1 receives Args, and echo adds the
		// "\n".
		File.WriteAllText(dir + "setup.sh", "#!/bin/sh\nsleep 1\necho \"$1\" > \"" + dir + "marker\"\n");
		// Marks the script executable so it can be started directly.
		System.Diagnostics.Process.Start("chmod", "+x " + dir + "setup.sh").WaitForExit();

		Run(new DependencyInstaller.DependencyInstaller(), new[] { "Path", dir, "InstallerName", "setup.sh", "Args", "done" }, "OnBeforeInstall", "OnAfterInstall", "OnCommitting", "OnCommitted");
		Assert.Equal("done\n", File.ReadAllText(dir + "marker"));
	}
}
