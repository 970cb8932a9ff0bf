/*
 * Builds a small quiz in a new document window and checks three of its exports: QTI through
 * Exporting.ExportToQti, QTI 2 through the document window's menu command, and Questionmark QML
 * through Exporting.PublishToQMPerception. NewQuiz creates the document and uses Set to write
 * properties into the XML that each tree node carries in its Tag. Each test then loads the written
 * document.xml or quiz.qml and finds the page by the three titles it set (assessment Rivers,
 * section Water, page Flowing). Each test closes its window through Close.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Crownwood.Magic.Menus;
using Export;
using QuestionWriter;
using Shared;
using Shared.Controls;
using Xunit;

public class QtiTests
{
	/// <summary>
	/// The image resource's bytes, written as delta.png beside the document; each test compares the
	/// copy in its export folder with them byte for byte.
	/// </summary>
	static readonly byte[] image = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

	/// <summary>
	/// A new document, saved as quiz.qwf in the folder: a section holding a page with a text and
	/// an image resource, and a question.
	/// </summary>
	static SimpleChildForm NewQuiz(MainForm form, string folder)
	{
		Shared.ProgramSettings.lastQwsPath = Ui.Dir + "Themes/Default.qws";
		form.mnuNew_Click(null, null);
		SimpleChildForm child = (SimpleChildForm)form.ActiveMdiChild;
		NodeTreeView tree = child.SimpleView.NodeTreeView;
		Directory.CreateDirectory(Ui.Dir + folder);
		// The document file itself is not written here. FilePath only decides where the export
		// folders go, which the tests read as "<folder>/quiz - QTIExport/" and the like.
		tree.FilePath = Ui.Dir + folder + "/quiz.qwf";
		child.DocumentSaved = true;

		// These titles are the attribute values that the tests' XPath queries select the exported
		// assessment, section and page by.
		Set(tree.Nodes[0], "AssessmentTitle", "Rivers");
		tree.SelectedNode = tree.Nodes[0];
		tree.AddNode("SectionNode", "2");
		TreeNode section = tree.SelectedNode;
		Set(section, "SectionTitle", "Water");
		tree.AddNode("PageNode", "3");
		TreeNode page = tree.SelectedNode;
		Set(page, "PageTitle", "Flowing");
		tree.AddNode("TextNode", "41");
		// The tests expect only the part before ";True" in the exported text, with the ampersand
		// read back unchanged as InnerText.
		Set(tree.SelectedNode, "Text", "Rivers meet the sea & the tide;True");
		tree.SelectedNode = page;
		tree.AddNode("ImageNode", "14");
		File.WriteAllBytes(Ui.Dir + folder + "/delta.png", image);
		// The resource is made from the written file's path and appended to the document's
		// Resources element; the image node's ImageFile names it by file name alone.
		XmlNode resource = NodeShared.CreateNewResourceNode(tree.XmlDocument, Ui.Dir + folder + @"\delta.png");
		tree.XmlDocument.DocumentElement.SelectSingleNode("Resources").AppendChild(resource);
		Set(tree.SelectedNode, "ImageFile", "delta.png");
		// The exports are expected to turn this into width 30 and height 20 on the image element.
		Set(tree.SelectedNode, "MediaSize", "False;True;1.5;30;20;1;1");
		Set(tree.SelectedNode, "ImageLabel", "Delta");
		// Reselecting the section before AddNode puts the question beside the page rather than
		// inside it.
		tree.SelectedNode = section;
		tree.AddNode("QEMultipleChoiceQuestion", "45");
		return child;
	}

	/// <summary>
	/// Finds the property by its Name under the node's Properties element and creates it with
	/// PropertyShared.CreatePropertyNode when it is absent. The value attribute is then overwritten
	/// in both cases.
	/// </summary>
	static void Set(TreeNode treeNode, string name, string value)
	{
		XmlNode node = (XmlNode)treeNode.Tag;
		XmlNode property = node.SelectSingleNode("Properties/Property[@Name='" + name + "']");
		if (property == null)
			property = node.SelectSingleNode("Properties").AppendChild(PropertyShared.CreatePropertyNode(node.OwnerDocument, name));
		property.Attributes["value"].Value = value;
	}

	static void Close(MainForm form, SimpleChildForm child)
	{
		// The document is never saved in these tests, so its change flag is cleared before the
		// main window closes.
		child.SimpleView.NodeTreeView.HasChanges = false;
		form.Close();
	}

	static XmlDocument Load(string path)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(path);
		return doc;
	}

	[Fact]
	public void J14_ExportQti()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewQuiz(form, "Qti");
			NodeTreeView tree = child.SimpleView.NodeTreeView;
			// Captured so that the export can be shown to leave the tree's XML exactly as it was.
			string before = tree.XmlDocument.OuterXml;
			Exporting.ExportToQti(tree.FilePath, tree.XmlDocument, tree.StylesNamespaceManager);

			string folder = Ui.Dir + "Qti/quiz - QTIExport/";
			XmlNode item = Load(folder + "document.xml").SelectSingleNode("assessment[@title='Rivers']/section/section[@title='Water']/item[@title='Flowing']/presentation/flow");
			Assert.Equal("Rivers meet the sea & the tide", item.SelectSingleNode("material/mattext").InnerText);
			Assert.NotNull(item.SelectSingleNode("material/matimage[@uri='delta.png' and @width='30' and @height='20' and @label='Delta']"));
			Assert.Equal(image, File.ReadAllBytes(folder + "delta.png"));
			Assert.Equal(before, tree.XmlDocument.OuterXml);
			Close(form, child);
		});
	}

	[Fact]
	public void J15_ExportQti2FromThePublishMenu()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewQuiz(form, "Qti2");
			// The command is looked up by its localized caption, searching every submenu depth
			// first. Its OnClick is non-public, so it is invoked by reflection.
			MenuCommand command = Find(child.menuControl.MenuCommands, Shared.Miscellenous.Messages.MenusManager.GetString("ExportQti2"));
			Assert.NotNull(command);
			typeof(MenuCommand).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, null);

			// Message boxes are recorded as "title: text".
			Assert.Contains(Shared.Miscellenous.Messages.MessageManager.GetString("ExportQti2Title") + ": " + Shared.Miscellenous.Messages.MessageManager.GetString("ExportQti2"), Ui.Messages);
			string folder = Ui.Dir + "Qti2/quiz - QTI2Export/";
			XmlNode item = Load(folder + "document.xml").SelectSingleNode("assessment/assessmentTest[@title='Rivers']/testPart/assessmentSection/assessmentSection[@title='Water']/assessmentItem[@title='Flowing']/itemBody");
			Assert.Equal("Rivers meet the sea & the tide", item.SelectSingleNode("div[1]").InnerText);
			Assert.NotNull(item.SelectSingleNode("div/img[@src='delta.png' and @width='30' and @height='20' and @label='Delta']"));
			Assert.Equal(image, File.ReadAllBytes(folder + "delta.png"));
			Close(form, child);
		});
	}

	static MenuCommand Find(MenuCommandCollection commands, string text)
	{
		foreach (MenuCommand command in commands)
		{
			// A command whose caption matches is returned before its own submenu is searched.
			MenuCommand found = command.Text == text ? command : Find(command.MenuCommands, text);
			if (found != null)
				return found;
		}
		return null;
	}

	[Fact]
	public void J13_QuestionmarkDocument()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			SimpleChildForm child = NewQuiz(form, "Qml");
			NodeTreeView tree = child.SimpleView.NodeTreeView;
			bool done = false;
			// The export finishes on another thread; the callback sets done, and the wait also
			// needs currentlyCompiling to be cleared.
			Exporting.PublishToQMPerception(tree.FilePath, tree.XmlDocument, tree.StylesNamespaceManager, tree.CompilationStatusHandler, delegate { done = true; });
			Assert.True(Ui.WaitFor(() => done && !Constants.currentlyCompiling));

			XmlNode question = Load(Ui.Dir + "Qml/quiz - QMPerceptionExport/quiz.qml").SelectSingleNode("assessment[@title='Rivers']/QML/TOPIC[@NAME='Water']/QUESTION[@DESCRIPTION='Flowing']");
			Assert.Equal("Rivers meet the sea & the tide", question.SelectSingleNode("CONTENT[@TYPE='text/html']").InnerText);
			// The image content's text is the file name, with the size and label as attributes.
			Assert.NotNull(question.SelectSingleNode("CONTENT[@TYPE='image' and @width='30' and @height='20' and @label='Delta' and .='delta.png']"));
			Close(form, child);
		});
	}
}
