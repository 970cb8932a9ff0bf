/*
 * Publishing and previewing as the document window does them (jobs J9 to J13, J21): a new
 * document with a section of two pages, saved in a temporary folder, is published through the
 * Publish menu or previewed through the toolbar's Preview; the movies are the SWF compiler
 * stand-in's, which carry the export XML in their Metadata tag. Completion prompts are left
 * unanswered (No), so no folder window is asked for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using QuestionWriter;
using Shared;
using Shared.Controls;
using Xunit;

public class PublishTests
{
	[Fact]
	public void J10_PublishHtmlWritesThePageAndTheMovie()
	{
		Document(d =>
		{
			Compile(() => Click(d.Form, "Publish", "PublishWeb"));
			Assert.Equal(new[] { "Export to HTML: HTML publish completed. Would you like to open the directory with the files?" }, Ui.Messages);
			string folder = d.Dir + "quiz - HtmlExport/";
			Assert.Equal(new[] { "index.html", "quiz.swf" }, Names(Directory.GetFiles(folder)));
			string page = File.ReadAllText(folder + "index.html");
			Assert.Contains("<title>New Assessment</title>", page);
			Assert.Contains("<embed src=\"quiz.swf\"", page);
			d.AssertCarries(MovieXml(folder + "quiz.swf"), d.Page1, d.Page2);
		});
	}

	[Fact]
	public void J11_PublishScormZipsTheFolder()
	{
		Document(d =>
		{
			Compile(() => Click(d.Form, "Publish", "PublishScorm"));
			Assert.Equal(new[] { "Export Completed: Export completed. Would you like to open the directory with the files?" }, Ui.Messages);
			Assert.False(Directory.Exists(d.Dir + "quiz - SCORM"));
			Dictionary<string, byte[]> zip = Entries(d.Dir + "quiz - SCORM.zip");
			Assert.Equal(new[] { "imsmanifest.xml", "index.html", "qwsco.swf" }, zip.Keys.OrderBy(k => k));
			string manifest = Encoding.UTF8.GetString(zip["imsmanifest.xml"]);
			foreach (string file in zip.Keys)
				Assert.Contains("<file href=\"" + file + "\"/>", manifest);
			new XmlDocument().LoadXml(manifest);
			string swf = d.Dir + "qwsco.swf";
			File.WriteAllBytes(swf, zip["qwsco.swf"]);
			d.AssertCarries(MovieXml(swf), d.Page1, d.Page2);
		});
	}

	[Fact]
	public void ATitleWithMarkupIsEscapedOnceInThePageAndTheManifest()
	{
		Document(d =>
		{
			((XmlNode)d.Tree.Nodes[0].Tag).SelectSingleNode("Properties/Property[@Name='AssessmentTitle']").Attributes["value"].Value = Shared.Miscellenous.HttpUtility.UrlEncode("Rivers & <Seas>");
			d.Tree.XmlDocument.Save(d.Tree.FilePath);
			Compile(() => Click(d.Form, "Publish", "PublishWeb"));
			Compile(() => Click(d.Form, "Publish", "PublishScorm"));
			string title = "<title>Rivers &amp; &lt;Seas&gt;</title>";
			Assert.Contains(title, File.ReadAllText(d.Dir + "quiz - HtmlExport/index.html"));
			Assert.Contains(title, Encoding.UTF8.GetString(Entries(d.Dir + "quiz - SCORM.zip")["imsmanifest.xml"]));
		});
	}

	[Fact]
	public void J12_PublishSumTotalZipsTheFolder()
	{
		Document(d =>
		{
			Compile(() => Click(d.Form, "Publish", "PublishSumTotal"));
			Assert.Equal(new[] { "Export Completed: Export completed. Would you like to open the directory with the files?" }, Ui.Messages);
			Assert.False(Directory.Exists(d.Dir + "quiz - SCORM With SumTotal Extensions"));
			Assert.Equal(new[] { "imsmanifest.xml", "index.html", "qwsco.swf" }, Entries(d.Dir + "quiz - SCORM With SumTotal Extensions.zip").Keys.OrderBy(k => k));
		});
	}

	[Fact]
	public void J13_PublishQuestionmarkWritesTheQmlAndTheMovie()
	{
		Document(d =>
		{
			Compile(() => Click(d.Form, "Publish", "PublishQuestionmark"));
			Assert.Equal(new[] { "Export to Questionmark Perception: Export to Questionmark Perception Finished. Would you like to open the directory with the files?" }, Ui.Messages);
			string folder = d.Dir + "quiz - QMPerceptionExport/";
			Assert.Equal(new[] { "quiz.qml", "quiz.swf" }, Names(Directory.GetFiles(folder)));
			new XmlDocument().Load(folder + "quiz.qml");
			d.AssertCarries(MovieXml(folder + "quiz.swf"), d.Page1, d.Page2);
		});
	}

	[Fact]
	public void J9_PreviewLoadsTheCompiledPageSectionAndAssessment()
	{
		Document(d =>
		{
			PagePreviewControl panel = (PagePreviewControl)d.Child.PagePreview;
			foreach (TreeNode node in new[] { d.Page1, d.Page1.Parent, d.Page1.Parent.Parent })
			{
				d.Tree.SelectedNode = node;
				string[] cached = Directory.GetFiles(Constants.cacheFolder);
				string movie = null;
				Compile(() => d.Child.btnPreview_Click(null, null), () => (movie = Directory.GetFiles(Constants.cacheFolder).Except(cached).SingleOrDefault()) != null
					&& Loaded(panel).Contains(Path.GetFileName(movie)));
				Assert.EndsWith(Path.GetFileName(movie) + ": uncompressed SWF version 6, " + new FileInfo(movie).Length + " bytes, 1 frame(s)", Loaded(panel));
				Assert.EndsWith("QW.swf", panel.ShockWavePlayer.Movie);
				// A page is previewed alone; a section or the assessment with all its pages.
				d.AssertCarries(MovieXml(movie), d.Page1, node == d.Page1 ? null : d.Page2);
				if (node == d.Page1)
					Assert.DoesNotMatch(Id(d.Page2), MovieXml(movie));
			}
			Assert.Empty(Ui.Messages);

			Click(d.Form, "View", "PreviewPanel");
			Assert.False(panel.Visible);
			Assert.Equal(DockStyle.Fill, d.Child.SimpleView.Dock);
			Click(d.Form, "View", "PreviewPanel");
			Assert.True(panel.Visible);
			Assert.Equal(DockStyle.Left, d.Child.SimpleView.Dock);
		});
	}

	[Fact]
	public void J21_CompileStatusWindowShowsTheProgressAndIsCancelled()
	{
		Document(d =>
		{
			CompilationForm window = (CompilationForm)typeof(SimpleChildForm).GetField("frmCompilationProgress", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(d.Child);
			Control details = (Control)window.CompilationDetails;
			ListBox lines = Find<ListBox>(details);
			string movie = d.Dir + "quiz - HtmlExport/quiz.swf";

			// A compile still running when Cancel is pressed stops; the window closes at once.
			Flaunt.CompileMilliseconds = 20000;
			Timer cancel = new Timer { Interval = 100 };
			cancel.Tick += delegate
			{
				if (window.Visible && lines.Items.Cast<string>().Any(l => l.StartsWith("Reading")))
				{
					cancel.Stop();
					Find<Button>(details).PerformClick();
				}
			};
			cancel.Start();
			DateTime start = DateTime.Now;
			try
			{
				Click(d.Form, "Publish", "PublishWeb");
			}
			finally
			{
				cancel.Dispose();
				Flaunt.CompileMilliseconds = 0;
			}
			Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(15));
			Assert.False(window.Visible);
			Assert.False(Constants.currentlyCompiling);
			// The stopped thread reports the abort in its boxes; what it does after them touches no
			// work folder.
			Assert.True(Ui.WaitFor(() => Ui.Messages.Count == 4));
			// Lets what the stopped compile thread left for the UI thread arrive.
			Application.DoEvents();
			Assert.All(Ui.Messages, m => Assert.Contains("Thread was being aborted", m));
			Assert.False(File.Exists(movie));

			// The next compile uses the same window: it shows the progress and closes when done.
			Ui.Messages.Clear();
			Compile(() => Click(d.Form, "Publish", "PublishWeb"));
			Assert.Single(Ui.Messages);
			Assert.False(window.Visible);
			foreach (string line in new[] { "Make Compile Dialog Visible.", "Starting Compile Thread.", "Call Compiler", "Reading ", "Wrote " })
				Assert.Contains(lines.Items.Cast<string>(), l => l.StartsWith(line));
			Assert.True(File.Exists(movie));
		});
	}

	[Fact]
	public void OpeningTheFolderStartsExplorerAndReportsThatItIsMissing()
	{
		Document(d =>
		{
			Ui.Answer(DialogResult.Yes);
			Compile(() => Click(d.Form, "Publish", "PublishWeb"));
			Assert.True(Ui.WaitFor(() => Ui.Messages.Count == 3));
			Assert.Contains("Cannot find the specified file", Ui.Messages[1]);
			Assert.StartsWith("Error: ", Ui.Messages[2]);
		});
	}

	/// <summary>
	/// A new document in a main window: the assessment holds a section with two pages, the first
	/// with a text, saved as quiz.qwf in a temporary folder that is removed afterwards.
	/// </summary>
	class Doc
	{
		public MainForm Form;
		public SimpleChildForm Child;
		public NodeTreeView Tree;
		public TreeNode Page1, Page2;
		public string Dir;

		/// <summary>
		/// The text is XML and names the wanted pages by their ids.
		/// </summary>
		public void AssertCarries(string xml, params TreeNode[] pages)
		{
			new XmlDocument().LoadXml(xml);
			foreach (TreeNode page in pages.Where(p => p != null))
				Assert.Matches(Id(page), xml);
		}
	}

	static void Document(Action<Doc> test)
	{
		Ui.Run(() =>
		{
			Ui.Messages.Clear();
			Doc d = new Doc { Form = Ui.NewMainForm(), Dir = Path.Combine(Path.GetTempPath(), "publish-" + Guid.NewGuid().ToString("N")) + "/" };
			Directory.CreateDirectory(d.Dir);
			try
			{
				ProgramSettings.lastQwsPath = Ui.Dir + "Themes/Default.qws";
				d.Form.mnuNew_Click(null, null);
				d.Child = (SimpleChildForm)d.Form.ActiveMdiChild;
				d.Tree = d.Child.SimpleView.NodeTreeView;
				d.Tree.SelectedNode = d.Tree.Nodes[0];
				d.Tree.AddNode("SectionNode", "2");
				d.Tree.AddNode("PageNode", "3");
				d.Page1 = d.Tree.SelectedNode;
				d.Tree.AddNode("TextNode", "41");
				d.Tree.SelectedNode = d.Page1.Parent;
				d.Tree.AddNode("PageNode", "3");
				d.Page2 = d.Tree.SelectedNode;
				d.Tree.FilePath = d.Dir + "quiz.qwf";
				d.Tree.XmlDocument.Save(d.Tree.FilePath);
				d.Tree.HasChanges = false;
				d.Child.DocumentSaved = true;
				test(d);
			}
			finally
			{
				d.Tree.HasChanges = false;
				d.Form.Close();
				Directory.Delete(d.Dir, true);
			}
		});
	}

	/// <summary>
	/// Starts a compile and waits for its end and its completion box, or what else is given; a
	/// compile window still open after a minute is cancelled, so that a failing test ends.
	/// </summary>
	static void Compile(Action start, Func<bool> done = null)
	{
		DateTime end = DateTime.Now.AddMinutes(1);
		Timer watchdog = new Timer { Interval = 500 };
		watchdog.Tick += delegate
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				if (form is CompilationForm && form.Visible && DateTime.Now > end)
					((CompilationForm)form).CancelCompile();
		};
		watchdog.Start();
		try
		{
			start();
			Assert.True(Ui.WaitFor(() => !Constants.currentlyCompiling && (done ?? (() => Ui.Messages.Count > 0))()));
		}
		finally
		{
			watchdog.Dispose();
		}
	}

	/// <summary>
	/// Clicks the command reached through the menus of the active document window, by their
	/// captions' keys.
	/// </summary>
	static void Click(MainForm form, params string[] keys)
	{
		Menu menu = form.Menu;
		foreach (string key in keys)
			menu = menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == Shared.Miscellenous.Messages.MenusManager.GetString(key));
		((MenuItem)menu).PerformClick();
	}

	static T Find<T>(Control control) where T : Control
	{
		foreach (Control child in control.Controls)
		{
			T found = child as T ?? Find<T>(child);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// What the Flash player stand-in says it holds at level 0.
	/// </summary>
	static string Loaded(PagePreviewControl panel)
	{
		string text = (string)typeof(AxShockwaveFlashObjects.AxShockwaveFlash).GetField("loadedText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel.ShockWavePlayer);
		return text;
	}

	/// <summary>
	/// The node's id as a whole word, as the export XML carries it in idents and labels.
	/// </summary>
	static string Id(TreeNode node)
	{
		return Regex.Escape(((XmlNode)node.Tag).Attributes["id"].Value) + @"(?![\w-])";
	}

	static string[] Names(string[] files)
	{
		return files.Select(Path.GetFileName).OrderBy(f => f).ToArray();
	}

	static Dictionary<string, byte[]> Entries(string zipFile)
	{
		Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
		using (ZipFile zip = new ZipFile(zipFile))
			foreach (ZipEntry entry in zip)
			{
				MemoryStream content = new MemoryStream();
				zip.GetInputStream(entry).CopyTo(content);
				entries[entry.Name] = content.ToArray();
			}
		return entries;
	}

	/// <summary>
	/// The text of a SWF file's Metadata tag (77), found by walking the tags after the header.
	/// </summary>
	static string MovieXml(string swf)
	{
		byte[] b = File.ReadAllBytes(swf);
		Assert.Equal("FWS", Encoding.ASCII.GetString(b, 0, 3));
		int i = 8 + (5 + 4 * (b[8] >> 3) + 7) / 8 + 4;
		while (i < b.Length)
		{
			int code = (b[i] | b[i + 1] << 8) >> 6, length = b[i] & 0x3f;
			i += 2;
			if (length == 0x3f)
			{
				length = BitConverter.ToInt32(b, i);
				i += 4;
			}
			if (code == 77)
				return Encoding.UTF8.GetString(b, i, length).TrimEnd('\0');
			i += length;
		}
		return null;
	}
}
