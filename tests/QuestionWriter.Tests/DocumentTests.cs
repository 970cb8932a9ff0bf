/*
 * Each test runs its body through Ui.Run and drives a MainForm the way a user does: menu items are
 * clicked by their names, and every dialog a click will raise is answered before that click.
 * Ui.Messages collects the message boxes shown, so a test clears it and then checks the exact
 * text. ProgramSettings fields such as lastQwsPath and recentFiles are set before the form is
 * built, because the form reads them as it starts. Each test gets its own copy of
 * Samples/Sample.qwf in a fresh folder, so no test changes a file another one reads. A document
 * built from the Parchment theme has a width of 800 and one from Default has 640, which is how the
 * tests tell which theme was used.
 */
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using QuestionWriter;
using Shared;
using Xunit;

public class DocumentTests
{
	/// <summary>A copy of the sample document in a new folder.</summary>
	public static string Sample(string name)
	{
		// A new folder for each copy, so two tests given the same name still never share a file.
		string file = Path.Combine(Ui.NewFolder(), name);
		File.Copy(Ui.Dir + "Samples/Sample.qwf", file);
		return file;
	}

	static SimpleChildForm Child(MainForm form)
	{
		// Read straight after an open or a new, when the active child is the window that was just
		// made.
		return (SimpleChildForm)form.ActiveMdiChild;
	}

	static string Width(XmlDocument document)
	{
		// local-name() matches the pair element whatever namespace it is in. If no width pair
		// exists, SelectSingleNode returns null and reading .Value throws, which fails the test.
		return document.SelectSingleNode("//*[local-name()='pair'][@name='width']/@value").Value;
	}

	[Fact]
	public void J2_NewAssessmentFromTheRememberedTheme()
	{
		Ui.Run(() =>
		{
			// Set before the form is built; the menu handler later reads it to find the theme.
			ProgramSettings.lastQwsPath = Ui.Dir + "Themes/Parchment.qws";
			MainForm form = Ui.NewMainForm();
			Ui.Click(form, "File", "NewAssessment");
			SimpleChildForm child = Child(form);
			Assert.Equal("Untitled Assessment", child.Text);
			// 800 belongs to Parchment, while Default gives 640, so this shows the remembered
			// theme was used.
			Assert.Equal("800", Width(child.SimpleView.NodeTreeView.XmlDocument));
			Assert.NotEmpty(child.SimpleView.NodeTreeView.Nodes);
			// The new window's menu has become the form's current menu.
			Assert.Same(child.menuControl, form.currentMenuControl);
			// Declines the save prompt that closing an unsaved new document raises.
			Ui.Answer(DialogResult.No);
			form.Close();
		});
	}

	[Fact]
	public void J2_NewAsksForAThemeWhenTheRememberedOneIsGone()
	{
		Ui.Run(() =>
		{
			// A path inside a fresh folder where nothing of that name was ever written, so the
			// remembered theme cannot be found.
			ProgramSettings.lastQwsPath = Ui.NewFolder() + "/gone.qws";
			MainForm form = Ui.NewMainForm();
			Ui.Click(form, "File", "NewAssessment");
			// No file was given to the theme dialog raised by this click, so no document is
			// created.
			Assert.Empty(form.MdiChildren);
			Ui.AnswerFile(Ui.Dir + "Themes/Default.qws");
			Ui.Click(form, "File", "NewAssessment");
			Assert.Equal("640", Width(Child(form).SimpleView.NodeTreeView.XmlDocument));
			// Choosing a theme also replaces the remembered path, so the next new document uses it
			// without asking.
			Assert.EndsWith("Default.qws", ProgramSettings.lastQwsPath);
			Ui.Answer(DialogResult.No);
			form.Close();
		});
	}

	[Fact]
	public void J3_OpenFromTheCommandLine()
	{
		Ui.Run(() =>
		{
			string file = Sample("quiz.qwf");
			MainForm form = Ui.NewMainForm(file);
			SimpleChildForm child = Child(form);
			Assert.Equal(file, child.SimpleView.NodeTreeView.FilePath);
			Assert.EndsWith("quiz.qwf", child.Text);
			// A document just loaded from disk counts as saved.
			Assert.True(child.DocumentSaved);
			Assert.NotEmpty(child.SimpleView.NodeTreeView.Nodes);
			form.Close();
		});
	}

	[Fact]
	public void J3_OpenFromTheDialog_AnOpenFileIsNotLoadedAgain()
	{
		Ui.Run(() =>
		{
			string first = Sample("first.qwf"), second = Sample("second.qwf");
			MainForm form = Ui.NewMainForm(first);
			Ui.AnswerFile(second);
			Ui.Click(form, "File", "OpenAssessment");
			Assert.Equal(second, Child(form).SimpleView.NodeTreeView.FilePath);
			Ui.AnswerFile(first);
			Ui.Click(form, "File", "OpenAssessment");
			// Asking for first.qwf again, while it is already open, adds no third window.
			Assert.Equal(2, form.MdiChildren.Length);
			form.Close();
		});
	}

	[Fact]
	public void J3_AMissingRecentFileIsReportedAndDropped()
	{
		Ui.Run(() =>
		{
			string file = Sample("gone.qwf");
			MainForm form = Ui.NewMainForm(file);
			Child(form).Close();
			File.Delete(file);
			// Cleared so that Assert.Single below sees only the message raised by this click.
			Ui.Messages.Clear();
			// The recent file opened last is listed first, as "&1 " followed by its full path.
			Ui.Click(form, "File", "&1 " + file);
			Assert.Equal("File Not Found: The file could not be found.", Assert.Single(Ui.Messages));
			Assert.DoesNotContain(file, ProgramSettings.recentFiles.ToArray());
			Assert.Empty(form.MdiChildren);
			form.Close();
		});
	}

	[Fact]
	public void J3_AnOlderFileOpensOnlyAfterItsStructureUpdate()
	{
		Ui.Run(() =>
		{
			string file = Sample("old.qwf");
			XmlDocument old = new XmlDocument();
			old.Load(file);
			// Removing this marker makes the file look as if it predates the structure update; the
			// test expects the marker back after the update has run.
			XmlNode marker = old.SelectSingleNode("Document/Settings/StructureUpdates/ScoreReference");
			marker.ParentNode.RemoveChild(marker);
			// A score reference to a node deleted since: the update drops it.
			old.SelectSingleNode("Document/References").InnerXml = "<Reference ReferencerID=\"70001-5\" ReferencedID=\"70001-99\" ContentType=\"ScoresOnly\" PropertyName=\"QuestionText\" CurrentChainID=\"70001-99\" />";
			old.Save(file);
			MainForm form = Ui.NewMainForm();
			Ui.Messages.Clear();
			// Declining the update leaves the file unopened, and only the "older version" message
			// is shown.
			Ui.Answer(DialogResult.No);
			Ui.AnswerFile(file);
			Ui.Click(form, "File", "OpenAssessment");
			Assert.Empty(form.MdiChildren);
			Assert.Contains("older version", Assert.Single(Ui.Messages));
			// Accepting runs the update: the marker is present again and the dangling
			// ScoreReference to 70001-99 has been dropped.
			Ui.Answer(DialogResult.Yes);
			Ui.AnswerFile(file);
			Ui.Click(form, "File", "OpenAssessment");
			Assert.NotNull(Child(form).SimpleView.NodeTreeView.XmlDocument.SelectSingleNode("Document/Settings/StructureUpdates/ScoreReference"));
			Assert.Null(Child(form).SimpleView.NodeTreeView.XmlDocument.SelectSingleNode("Document/References/Reference"));
			form.Close();
		});
	}

	[Fact]
	public void J4_RecentFilesAreListedReopenedAndKept()
	{
		Ui.Run(() =>
		{
			string file = Sample("recent.qwf");
			MainForm form = Ui.NewMainForm(file);
			Child(form).Close();
			Ui.Click(form, "File", "&1 " + file);
			Assert.Equal(file, Child(form).SimpleView.NodeTreeView.FilePath);
			// Exit writes the settings file, whose first RecentFiles entry must be the file
			// reopened above.
			Ui.Click(form, "File", "Exit");
			XmlDocument settings = new XmlDocument();
			settings.Load(Constants.strSettingsFilePath);
			Assert.Equal(file, settings.SelectSingleNode("AppSettings/RecentFiles/File").InnerText);
		});
	}

	[Fact]
	public void J4_TheFileMenuListsAtMostRecentFileCountFiles()
	{
		Ui.Run(() =>
		{
			// Five entries; the loop below counts the File menu items whose text starts with "&",
			// a digit and a space, and the test expects four of them.
			ProgramSettings.recentFiles = new ArrayList { "/q/1.qwf", "/q/2.qwf", "/q/3.qwf", "/q/4.qwf", "/q/5.qwf" };
			MainForm form = Ui.NewMainForm();
			int listed = 0;
			foreach (MenuItem item in form.Menu.MenuItems[0].MenuItems)
				if (Regex.IsMatch(item.Text, @"^&\d "))
					listed++;
			Assert.Equal(4, listed);
			form.Close();
		});
	}

	[Fact]
	public void J5_SaveAsksForANameOnce_SaveAsMovesToANewFile()
	{
		Ui.Run(() =>
		{
			string dir = Ui.NewFolder();
			ProgramSettings.lastQwsPath = Ui.Dir + "Themes/Default.qws";
			MainForm form = Ui.NewMainForm();
			Ui.Click(form, "File", "NewAssessment");
			SimpleChildForm child = Child(form);
			// No file is given to the save dialog, so the first Save stores nothing and the
			// document stays unsaved.
			Ui.Click(form, "File", "Save");
			Assert.False(child.DocumentSaved);
			Ui.AnswerFile(dir + "/first.qwf");
			Ui.Click(form, "File", "Save");
			Assert.True(File.Exists(dir + "/first.qwf"));
			Assert.False(child.SimpleView.NodeTreeView.HasChanges);
			Ui.AnswerFile(dir + "/second.qwf");
			Ui.Click(form, "File", "SaveAs");
			Assert.Equal(dir + "/second.qwf", child.SimpleView.NodeTreeView.FilePath);
			// Save As puts the new path at the head of the recent files, and the content it writes
			// matches what the first save wrote.
			Assert.Equal(dir + "/second.qwf", ProgramSettings.recentFiles[0]);
			Assert.Equal(File.ReadAllText(dir + "/first.qwf"), File.ReadAllText(dir + "/second.qwf"));
			form.Close();
		});
	}

	[Fact]
	public void J6_ClosingAChangedDocumentAsksToSave()
	{
		Ui.Run(() =>
		{
			string file = Sample("close.qwf");
			string saved = File.ReadAllText(file);
			MainForm form = Ui.NewMainForm(file);
			// Switching the theme changes the document, so closing it raises the save prompt.
			Child(form).switchTheme(Ui.Dir + "Themes/Parchment.qws");
			// Cancel keeps the window open; No then closes it without writing, so the file still
			// holds its original text.
			Ui.Answer(DialogResult.Cancel);
			Ui.Click(form, "File", "Close");
			Assert.Single(form.MdiChildren);
			Ui.Answer(DialogResult.No);
			Ui.Click(form, "File", "Close");
			Assert.Empty(form.MdiChildren);
			Assert.Equal(saved, File.ReadAllText(file));
			Ui.Click(form, "File", "&1 " + file);
			Child(form).switchTheme(Ui.Dir + "Themes/Parchment.qws");
			// Yes writes before closing, so the file on disk now has Parchment's width of 800.
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "File", "Close");
			XmlDocument document = new XmlDocument();
			document.Load(file);
			Assert.Equal("800", Width(document));
			form.Close();
		});
	}

	[Fact]
	public void J6_ADocumentStaysOpenWhenTheSaveOnCloseIsCancelledOrFails()
	{
		Ui.Run(() =>
		{
			ProgramSettings.lastQwsPath = Ui.Dir + "Themes/Default.qws";
			MainForm form = Ui.NewMainForm();
			Ui.Click(form, "File", "NewAssessment");
			// Yes to saving a new document raises a save dialog, but no file is given to it, so
			// the window stays open.
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "File", "Close");
			Assert.Single(form.MdiChildren);
			Ui.Answer(DialogResult.No);
			Ui.Click(form, "File", "Close");
			string file = Sample("gone.qwf");
			Ui.AnswerFile(file);
			Ui.Click(form, "File", "OpenAssessment");
			Child(form).switchTheme(Ui.Dir + "Themes/Parchment.qws");
			// The file's folder is removed, so the save chosen below fails and the window remains
			// with its changes unsaved.
			Directory.Delete(Path.GetDirectoryName(file), true);
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "File", "Close");
			Assert.True(Child(form).SimpleView.NodeTreeView.HasChanges);
			// Answers the save prompt that closing the form raises for the document still open.
			Ui.Answer(DialogResult.No);
			form.Close();
		});
	}

	[Fact]
	public void J6_ExitRemovesTheTemporaryFiles()
	{
		Ui.Run(() =>
		{
			// A unique name, taken from a fresh folder's random name. Only the bare name goes into
			// tempFiles, while the file itself lies in the startup folder, and Exit is expected to
			// delete it there.
			string temp = Path.GetFileName(Ui.NewFolder()) + ".tmp";
			File.WriteAllText(Path.Combine(Application.StartupPath, temp), "");
			Constants.tempFiles.Add(temp);
			MainForm form = Ui.NewMainForm();
			Ui.Click(form, "File", "Exit");
			Assert.False(File.Exists(Path.Combine(Application.StartupPath, temp)));
		});
	}
}
