/*
 * Theme jobs behind the licence check: a change of theme (J16, SimpleChildForm.switchTheme) and
 * the export of a document's style (J17, the NodeShared.ExportStyle call behind
 * mnuExportAsStyle_Click), then the rules they rest on: the font pass after a change, the
 * resources a change keeps or renames, and the assessment's overrides in an export.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QuestionWriter;
using Shared;
using Shared.Controls;
using Xunit;

/// <summary>
/// Tests changing a document's theme and exporting its style, each inside Ui.Run on a fresh
/// MainForm. NewDocument opens a document from a theme path placed in the static
/// ProgramSettings.lastQwsPath, and the other tests then read the style pairs and resources back
/// from the document's XML. Theme writes copies of Default.qws with text swapped, so a test can set
/// up a clash or a missing font. SetProperty adds overrides to the assessment, which is the first
/// Node under Structure/Node/Nodes. Every test ends with Close, which answers No to any prompt a
/// child raises and then closes the main form.
/// </summary>
public class ThemeTests
{
	/// <summary>
	/// The new-document handler is called with null sender and args and takes its theme from
	/// lastQwsPath, so the path must be set before the call. The cast assumes the new active MDI
	/// child is a SimpleChildForm.
	/// </summary>
	static SimpleChildForm NewDocument(MainForm form, string theme)
	{
		ProgramSettings.lastQwsPath = theme;
		form.mnuNew_Click(null, null);
		return (SimpleChildForm)form.ActiveMdiChild;
	}

	static XmlDocument Doc(SimpleChildForm child)
	{
		return child.SimpleView.NodeTreeView.XmlDocument;
	}

	/// <summary>
	/// Reads the value attribute of the named pair in the style whose id is 'default', using the
	/// tree view's namespace manager for the xsi prefix. If the pair is absent, .Value throws, so
	/// the test fails with an exception rather than an assertion.
	/// </summary>
	static string Pair(SimpleChildForm child, string name)
	{
		return Doc(child).DocumentElement.SelectSingleNode("Style/xsi:cascadingstyles/xsi:style[@id='default']/xsi:pair[@name='" + name + "']/@value",
			child.SimpleView.NodeTreeView.StylesNamespaceManager).Value;
	}

	/// <summary>
	/// Appends a new property node to the assessment's Properties and does not look for one already
	/// there. The two AddNode-free tests use this to give the assessment a BackgroundImage or Width
	/// override.
	/// </summary>
	static void SetProperty(SimpleChildForm child, string name, string value)
	{
		XmlNode assessment = Doc(child).DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
		XmlNode property = PropertyShared.CreatePropertyNode(Doc(child), name);
		property.Attributes["value"].Value = value;
		assessment.SelectSingleNode("Properties").AppendChild(property);
	}

	static void Export(SimpleChildForm child, string file)
	{
		NodeShared.ExportStyle(child.SimpleView.NodeTreeView.XmlDocument, child.SimpleView.NodeTreeView.StylesNamespaceManager, file);
	}

	/// <summary>Default.qws with each (from, to) pair of texts replaced, written to a temp file.</summary>
	static string Theme(string name, params string[] replacements)
	{
		// Replacements are read two at a time as (from, to), and each one works on the text the
		// last one left. A plain Replace changes every occurrence, so "DejaVu Sans" to "No Such
		// Font" renames the font in every pair that uses it.
		string text = File.ReadAllText(Ui.Dir + "Themes/Default.qws");
		for (int i = 0; i < replacements.Length; i += 2)
			text = text.Replace(replacements[i], replacements[i + 1]);
		// The file name comes from the name argument, so each test writes its own file and a rerun
		// overwrites it.
		string file = Path.Combine(Path.GetTempPath(), "ThemeTests-" + name + ".qws");
		File.WriteAllText(file, text);
		return file;
	}

	/// <summary>
	/// Ui.Answer is armed before each Close so that any save prompt the child shows gets No, and
	/// nothing is written back to disk.
	/// </summary>
	static void Close(MainForm form)
	{
		foreach (Form child in form.MdiChildren)
		{
			Ui.Answer(DialogResult.No);
			child.Close();
		}
		form.Close();
	}

	[Fact]
	public void J16_ChangeThemeGivesTheDocumentTheNewStyle()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewDocument(form, Ui.Dir + "Themes/Default.qws");
			// The message count is taken here so that the last assert can show the change raised
			// no message.
			int messages = Ui.Messages.Count;
			// The flag is cleared so that the later assert shows that switchTheme itself marks the
			// document as changed.
			child.SimpleView.NodeTreeView.HasChanges = false;

			child.switchTheme(Ui.Dir + "Themes/Parchment.qws");

			// Exactly one Style element must be left, so the change replaces the old style and
			// does not add a second one.
			Assert.Equal(1, Doc(child).DocumentElement.SelectNodes("Style").Count);
			Assert.Equal("800", Pair(child, "width"));
			Assert.Equal("DejaVu Serif", Pair(child, "mattextfont"));
			// The style's own Resources and the document's Resources must both still be present
			// after the change.
			Assert.NotNull(Doc(child).DocumentElement.SelectSingleNode("Style/Resources"));
			Assert.NotNull(Doc(child).DocumentElement.SelectSingleNode("Resources"));
			Assert.True(child.SimpleView.NodeTreeView.HasChanges);
			Assert.Equal(messages, Ui.Messages.Count);
			Close(form);
		});
	}

	[Fact]
	public void J17_ExportedStyleIsATheme()
	{
		string file = Path.Combine(Path.GetTempPath(), "ThemeTests-exported.qws");
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewDocument(form, Ui.Dir + "Themes/Parchment.qws");

			// The exported file is then used as the theme for a second new document. Their Style
			// OuterXml must match character for character, which includes the order of attributes.
			Export(child, file);
			SimpleChildForm copy = NewDocument(form, file);

			Assert.NotSame(child, copy);
			Assert.Equal("800", Pair(copy, "width"));
			Assert.Equal(Doc(child).DocumentElement.SelectSingleNode("Style").OuterXml, Doc(copy).DocumentElement.SelectSingleNode("Style").OuterXml);
			Close(form);
		});
	}

	// The rules the theme jobs rest on.

	[Fact]
	public void AChangeAsksOnceForAStyleFontNotInstalledAndPutsThePickInEveryPair()
	{
		// Every "DejaVu Sans" in Default.qws becomes a family name that the font check should not
		// find installed.
		string theme = Theme("missing-font", "DejaVu Sans", "No Such Font");
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewDocument(form, Ui.Dir + "Themes/Default.qws");
			List<string> picks = new List<string>();
			// This timer runs on the UI thread. While the modal FontForm is open it keeps pumping
			// messages, so Tick still fires every 50 ms. Tick records the family the box offers
			// and closes the box with OK. The DialogResult None check keeps one box from being
			// counted twice before it has closed.
			Timer picker = new Timer { Interval = 50 };
			picker.Tick += delegate
			{
				// OpenForms is copied first because closing a form through DialogResult can change
				// the collection while it is being walked.
				foreach (Form open in new List<Form>(FormsOf(Application.OpenForms)))
					if (open is FontForm && open.Visible && open.DialogResult == DialogResult.None)
					{
						picks.Add(((FontForm)open).FontFamilyName);
						open.DialogResult = DialogResult.OK;
					}
			};
			int messages = Ui.Messages.Count;
			picker.Start();

			child.switchTheme(theme);
			picker.Stop();

			// There are seven font pairs but only one pick, so the font box is asked once. Exactly
			// one message was shown, and it names the font.
			Assert.Single(picks);
			Assert.Equal(messages + 1, Ui.Messages.Count);
			Assert.Contains("No Such Font", Ui.Messages[messages]);
			foreach (string pair in new[] { "mattextfont", "matemtextfont", "matvartextfont", "backbuttontextfont", "nextbuttontextfont", "renderfibtextfont", "durationtextfont" })
				Assert.Equal(picks[0], Pair(child, pair));
			Close(form);
		});
	}

	[Fact]
	public void AChangeKeepsTheOldStylesResourceInUseAndRenamesTheNewStylesClashingOne()
	{
		// The old theme has a bg.png resource with one value. The new theme has a bg.png with a
		// different value and points backgroundimage at it.
		string oldTheme = Theme("old-resource", "<Resources />", "<Resources><pair name=\"bg.png\" value=\"T0xE\" /></Resources>");
		string newTheme = Theme("new-resource", "<Resources />", "<Resources><pair name=\"bg.png\" value=\"TkVX\" /></Resources>",
			"\"backgroundimage\" value=\"\"", "\"backgroundimage\" value=\"bg.png\"");
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewDocument(form, oldTheme);
			// The assessment names bg.png, so the old style's resource is in use when the change
			// happens.
			SetProperty(child, "BackgroundImage", "bg.png");

			child.switchTheme(newTheme);

			XmlElement root = Doc(child).DocumentElement;
			// The old value moves to the document's Resources under its own name. The new style's
			// clashing resource becomes bg-001.png, and its backgroundimage pair follows the
			// rename.
			Assert.Equal("T0xE", root.SelectSingleNode("Resources/pair[@name='bg.png']/@value").Value);
			Assert.Equal("TkVX", root.SelectSingleNode("Style/Resources/pair[@name='bg-001.png']/@value").Value);
			Assert.Equal("bg-001.png", Pair(child, "backgroundimage"));
			Close(form);
		});
	}

	[Fact]
	public void AChangeRenamesTheOldStylesResourceInUseThatTheDocumentAlsoNames()
	{
		string oldTheme = Theme("old-named", "<Resources />", "<Resources><pair name=\"bg.png\" value=\"T0xE\" /></Resources>");
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewDocument(form, oldTheme);
			XmlElement root = Doc(child).DocumentElement;
			// The document's own Resources now also hold a bg.png, with a third value, so its name
			// clashes with the old style's resource.
			root["Resources"].InnerXml += "<pair name=\"bg.png\" value=\"T1dO\" />";
			SetProperty(child, "BackgroundImage", "bg.png");
			NodeTreeView tree = child.SimpleView.NodeTreeView;
			// The test reads the node that is selected after AddNode as the new section. It gives
			// that node a copy of the assessment's BackgroundImage property, so two properties now
			// name bg.png.
			tree.SelectedNode = tree.Nodes[0];
			tree.AddNode("SectionNode", "2");
			((XmlNode)tree.SelectedNode.Tag)["Properties"].AppendChild(root.SelectSingleNode("Structure//Property[@Name='BackgroundImage']").CloneNode(true));

			child.switchTheme(Ui.Dir + "Themes/Default.qws");

			// The document keeps its own bg.png. The old style's resource comes in as bg-001.png,
			// and both properties are repointed to it.
			Assert.Equal("T1dO", root.SelectSingleNode("Resources/pair[@name='bg.png']/@value").Value);
			Assert.Equal("T0xE", root.SelectSingleNode("Resources/pair[@name='bg-001.png']/@value").Value);
			Assert.Equal(new[] { "bg-001.png", "bg-001.png" }, root.SelectNodes("Structure//Property[@Name='BackgroundImage']/@value").Cast<XmlNode>().Select(v => v.Value));
			Close(form);
		});
	}

	[Fact]
	public void AnExportTakesTheAssessmentsOverridesAndTheResourcesTheyName()
	{
		string file = Path.Combine(Path.GetTempPath(), "ThemeTests-overrides.qws");
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewDocument(form, Ui.Dir + "Themes/Default.qws");
			// The document gets its own logo.png resource, which the BackgroundImage override
			// below refers to.
			Doc(child).DocumentElement.SelectSingleNode("Resources").AppendChild(Doc(child).ImportNode(
				new XmlDocument { InnerXml = "<pair name=\"logo.png\" value=\"TE9HTw==\" />" }.DocumentElement, true));
			SetProperty(child, "Width", "1024");
			SetProperty(child, "BackgroundImage", "logo.png");

			Export(child, file);

			XmlDocument exported = new XmlDocument();
			exported.Load(file);
			// The exported file is loaded fresh, so the xsi prefix is registered by hand. The URI
			// must be the one the theme files use.
			XmlNamespaceManager ns = new XmlNamespaceManager(exported.NameTable);
			ns.AddNamespace("xsi", "http://www.qtistyles.example/qtistyle");
			// The assessment's Width override of 1024 and its BackgroundImage override appear as
			// style pairs, and the logo resource they name is copied in beside them.
			Assert.Equal("1024", exported.SelectSingleNode("Style/xsi:cascadingstyles/xsi:style/xsi:pair[@name='width']/@value", ns).Value);
			Assert.Equal("logo.png", exported.SelectSingleNode("Style/xsi:cascadingstyles/xsi:style/xsi:pair[@name='backgroundimage']/@value", ns).Value);
			Assert.Equal("TE9HTw==", exported.SelectSingleNode("Style/Resources/pair[@name='logo.png']/@value").Value);
			// Exporting does not write the overrides into the document's own style, so its width
			// stays at 640.
			Assert.Equal("640", Pair(child, "width"));
			Close(form);
		});
	}

	/// <summary>
	/// FormCollection is not generic, so this yields each form so that a List&lt;Form&gt; can be
	/// built from it.
	/// </summary>
	static IEnumerable<Form> FormsOf(FormCollection forms)
	{
		foreach (Form form in forms)
			yield return form;
	}
}
