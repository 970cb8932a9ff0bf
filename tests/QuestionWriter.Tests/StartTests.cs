/*
 * Checks the program's start: the main window in process, and the executable run twice as a
 * separate process around the single-instance lock. It also covers the About box, online help with
 * no browser, and a scripted publish given on the command line under different licence types.
 * Start runs the executable under Mono with a call trace on the licence provider's GetLicense and
 * returns the trace. StartScripted sets Constants.licenseType only while the main window is being
 * created.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuestionWriter;
using Shared;
using Xunit;

public class StartTests
{
	[Fact]
	public void J1_MainWindowOpensWithItsMenuAndToolbar()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			Assert.True(form.IsMdiContainer);
			Assert.Equal(Shared.Constants.productName, form.Text);
			form.Close();
		});
	}

	/// <summary>The README's start command, traced by Mono at the licence provider.</summary>
	static string Start()
	{
		// The trace prints an ENTER line when GetLicense is called, so its presence in the output
		// shows that the run reached the licence check.
		ProcessStartInfo info = new ProcessStartInfo("mono", "--trace=M:Xheo.Licensing.ExtendedLicenseProvider:GetLicense QuestionWriter.exe");
		info.WorkingDirectory = Ui.Dir;
		info.UseShellExecute = false;
		info.RedirectStandardOutput = true;
		using (Process process = Process.Start(info))
		{
			// Output is read while the process runs, and the process is killed after 60 seconds;
			// its exit code must still be 0.
			Task<string> output = process.StandardOutput.ReadToEndAsync();
			if (!process.WaitForExit(60000))
				process.Kill();
			Assert.Equal(0, process.ExitCode);
			return output.Result;
		}
	}

	[Fact]
	public void J1_MainEndsQuietlyAtTheLicenceCheck_ASecondCopyBeforeIt()
	{
		Assert.Contains("ENTER: Xheo.Licensing.ExtendedLicenseProvider:GetLicense", Start());
		// This process now holds the single-instance lock.
		Assert.False(SingleInstanceHandler.IsInstanceAlreadyRunning(typeof(MainForm)));
		Assert.DoesNotContain("GetLicense", Start());
	}

	[Fact]
	public void J18_AboutShowsVersionsAndLicence_ExitStillEnds()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			string text = null;
			Ui.WhenShown<About>(about =>
			{
				// The About box's version text and licence label, read by control name before the
				// box is closed.
				text = about.Controls["txtVersionInfo"].Text + about.Controls["lblLicense"].Text;
				about.Close();
			});
			Ui.Click(form, "Help", "About");
			Assert.Contains(Constants.qwVersion.ToString(), text);
			Assert.Contains("User: Test User", text);
			Assert.Contains("Type: Publisher", text);
			// The closed About box, left to its finalizer, once held Exit for ever under Mono.
			Ui.Click(form, "File", "Exit");
			Assert.True(form.IsDisposed);
		});
	}

	[Fact]
	public void J19_OnlineHelpWithoutABrowserIsReported()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			Ui.Messages.Clear();
			Ui.Click(form, "Help", "OnlineHelp");
			Assert.StartsWith("Error: ", Assert.Single(Ui.Messages));
			form.Close();
		});
	}

	static MainForm StartScripted(string licenseType, params string[] arguments)
	{
		Constants.licenseType = licenseType;
		try
		{
			return Ui.NewMainForm(arguments);
		}
		finally
		{
			// Restored in finally so that a failing start still leaves the "Publisher" licence for
			// later tests.
			Constants.licenseType = "Publisher";
		}
	}

	[Fact]
	public void J20_ScriptedPublishOpensPublishesAndExits()
	{
		Ui.Run(() =>
		{
			string file = DocumentTests.Sample("quiz.qwf");
			byte[] document = File.ReadAllBytes(file);
			Ui.Messages.Clear();
			// The theme marks the document changed; the scripted run closes it unsaved and unasked.
			MainForm form = StartScripted("ACADEMIC SITE LICENSE (50 seats)", "-html", file, Ui.Dir + "Themes/Parchment.qws");
			// The scripted run ends by disposing the main window; compiling must also have stopped
			// before the output is checked.
			Assert.True(Ui.WaitFor(() => form.IsDisposed && !Constants.currentlyCompiling));
			Assert.Equal(file, ProgramSettings.recentFiles[0]);
			Assert.True(File.Exists(Path.GetDirectoryName(file) + "/quiz - HtmlExport/quiz.swf"));
			Assert.Empty(Ui.Messages);
			// The sample file must be byte for byte unchanged, so the theme's changes were never
			// saved.
			Assert.Equal(document, File.ReadAllBytes(file));
		});
	}

	[Fact]
	public void J20_OtherLicencesOpenNothingFromTheScript()
	{
		Ui.Run(() =>
		{
			string file = DocumentTests.Sample("quiz.qwf");
			MainForm form = StartScripted("Academic License", "-html", file);
			// Under this licence the script opens no document window, and so no export folder
			// appears.
			Assert.Empty(form.MdiChildren);
			Assert.False(Directory.Exists(Path.GetDirectoryName(file) + "/quiz - HtmlExport"));
			form.Close();
		});
	}
}
