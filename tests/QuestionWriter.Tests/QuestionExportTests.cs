/*
 * Questions in exports: a document made in the program with one question of each type, its answers
 * stored by the editors the node system names for them, exported by QtiBuilder as Exporting and the
 * movie's compile call it. Then the rules that decide a question's score, read from the response
 * conditions its page carries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Export;
using QuestionWriter;
using Shared;
using Shared.Controls;
using Shared.DAL;
using Xunit;

public class QuestionExportTests
{
	// Type, NID, question text, answers property, the answers as entered in its editor, points,
	// the answer texts shown ('|' between them).
	static readonly string[][] Questions = {
		new[] { "QEMultipleChoiceQuestion", "45", "Which city is the capital of France?", "MCAnswers", "True;True;Paris;Right, Paris.;False;Lyon;Lyon is in the south.", "2", "Paris|Lyon|Right, Paris.|Lyon is in the south." },
		new[] { "QEMultipleResponseQuestion", "46", "Which numbers are prime?", "MRAnswers", "false;True;Two;;True;Three;;False;Four;", "3", "Two|Three|Four" },
		new[] { "QEFIBQuestion", "42", "The chemical symbol of gold is", "FIBAnswers", "Au;AU", "1", "Au|AU" },
		new[] { "QESequencingQuestion", "44", "Order the planets from the sun.", "SequenceAnswers", "Mercury;Venus;Earth", "2", "Mercury|Venus|Earth" },
		new[] { "QEMatchingQuestion", "43", "Match each country with its capital.", "MatchingAnswers", "Spain;Madrid;Italy;Rome", "2", "Spain|Madrid|Italy|Rome" },
		new[] { "QETrueFalseQuestion", "47", "Water boils at 100 degrees at sea level.", "TFAnswers", "false;True;True;;False;False;", "1", "True|False" },
		new[] { "QEPartialCreditQuestion", "48", "Which of these are mammals?", "PartialCreditAnswers", "false;True;Whale;;True;Bat;;False;Shark;", "4", "Whale|Bat|Shark" },
		new[] { "QEEssayQuestion", "49", "Describe the water cycle.", "EssayModelAnswer", "Water evaporates, condenses and falls as rain.", "5", "Water evaporates, condenses and falls as rain." },
	};

	/// <summary>Author text as a page shows it: not taken as HTML, its spaces are kept as markup.</summary>
	static string Shown(string text)
	{
		// Every space becomes the literal text "&nbsp;", so "Right, Paris." is looked for as
		// "Right,&nbsp;Paris." in the export's InnerText.
		return text.Replace(" ", "&nbsp;");
	}

	/// <summary>
	/// Filled once by Exported for all four build types and shared by every test in the class.
	/// </summary>
	static readonly Dictionary<BuildType, XmlDocument> exports = new Dictionary<BuildType, XmlDocument>();
	/// <summary>
	/// Maps a question type to its page ident, "&lt;question text&gt; #&lt;node id&gt;". Page and
	/// the "FB: " feedback lookup both rely on this form.
	/// </summary>
	static readonly Dictionary<string, string> pageIdents = new Dictionary<string, string>();
	static readonly string folder = Path.Combine(Path.GetTempPath(), "QuestionExportTests");

	/// <summary>The answers as the property's editor saves them.</summary>
	static string Saved(string propertyName, string entered)
	{
		// Finds the control type that the node system assigns to the property and creates that
		// editor class from the Shared assembly by name. The editor is filled with the text as
		// entered, and the property receives whatever GetValueToSave returns, so the test stores
		// what the real editor would.
		DataRow row = DataAccess.dsNodeSystem.Properties.Select("PropertyName = '" + propertyName + "'")[0];
		string className = DataAccess.dsNodeSystem.ControlTypes.Select("ControlTypeID = " + row["ControlTypeID"])[0]["ControlTypeName"].ToString();
		IPropertyChild editor = (IPropertyChild)Activator.CreateInstance(Type.GetType("Shared.Controls." + className + ", Shared"));
		editor.PopulateControl(entered);
		string saved = editor.GetValueToSave();
		((Control)editor).Dispose();
		return saved;
	}

	static void SetProperty(XmlNode node, string name, string value)
	{
		XmlNode property = node.SelectSingleNode("Properties/Property[@Name='" + name + "']");
		if (property == null)
			property = node.SelectSingleNode("Properties").AppendChild(PropertyShared.CreatePropertyNode(node.OwnerDocument, name));
		property.Attributes["value"].Value = value;
	}

	/// <summary>The quiz, made once in the program and exported with each template set.</summary>
	static XmlDocument Exported(BuildType buildType)
	{
		// The first caller builds the quiz and all four exports under the lock; later callers only
		// read the cache.
		lock (exports)
			if (exports.Count == 0)
				Ui.Run(() =>
				{
					MainForm form = Ui.NewMainForm();
					ProgramSettings.lastQwsPath = Ui.Dir + "Themes/Default.qws";
					form.mnuNew_Click(null, null);
					SimpleChildForm child = (SimpleChildForm)form.ActiveMdiChild;
					NodeTreeView tree = child.SimpleView.NodeTreeView;
					tree.SelectedNode = tree.Nodes[0];
					tree.AddNode("SectionNode", "2");
					TreeNode section = tree.SelectedNode;
					foreach (string[] q in Questions)
					{
						// The section is reselected before each AddNode so that all eight
						// questions end up as its direct children.
						tree.SelectedNode = section;
						tree.AddNode(q[0], q[1]);
						XmlNode question = (XmlNode)tree.SelectedNode.Tag;
						SetProperty(question, "QuestionText", Saved("QuestionText", q[2]));
						SetProperty(question, q[3], Saved(q[3], q[4]));
						SetProperty(question, "MaxPoints", q[5]);
						pageIdents[q[0]] = q[2] + " #" + question.Attributes["id"].Value;
					}
					// Building must not raise any message box; the count is checked again after
					// the four builds.
					int messages = Ui.Messages.Count;
					foreach (BuildType type in new[] { BuildType.QtiExport, BuildType.XanderExport, BuildType.Qti2Export, BuildType.QMLExport })
					{
						string file = Path.Combine(folder, type.ToString(), "document.xml");
						Directory.CreateDirectory(Path.GetDirectoryName(file));
						// Each build type writes its own document.xml in a folder named after the
						// type, which is then loaded into the cache.
						new QtiBuilder(tree.XmlDocument, tree.StylesNamespaceManager, file, type, null).Build(type);
						XmlDocument doc = new XmlDocument();
						doc.Load(file);
						exports[type] = doc;
					}
					Assert.Equal(messages, Ui.Messages.Count);
					// Any question box raised while the unsaved window closes is answered No.
					Ui.Answer(DialogResult.No);
					child.Close();
					form.Close();
				});
		return exports[buildType];
	}

	static XmlNode Page(BuildType buildType, string type)
	{
		return Exported(buildType).SelectSingleNode("//item[@ident='" + pageIdents[type] + "']");
	}

	[Fact]
	public void EachQuestionTypeExportsItsTextAnswersAndPoints()
	{
		foreach (BuildType buildType in new[] { BuildType.QtiExport, BuildType.XanderExport })
		{
			List<string> totals = new List<string>();
			// The calculation page sets TOTALPOSSIBLESCORE once per question, in document order,
			// so the totals must read 2,3,1,2,2,1,4,5.
			foreach (XmlNode points in Exported(buildType).SelectNodes("//item[@ident='CalculationPage']/resprocessing/respcondition/setvar[@varname='TOTALPOSSIBLESCORE']"))
				totals.Add(points.InnerText);
			Assert.Equal(Array.ConvertAll(Questions, q => q[5]), totals.ToArray());

			foreach (string[] q in Questions)
			{
				XmlNode page = Page(buildType, q[0]);
				XmlNode feedback = Exported(buildType).SelectSingleNode("//item[@ident='FB: " + pageIdents[q[0]] + "']");
				Assert.Contains(Shown(q[2]), page.InnerText);
				foreach (string answer in q[6].Split('|'))
					Assert.Contains(Shown(answer), page.InnerText + feedback.InnerText);
				// The essay question is the only one not required to have a condition that sets
				// SCORE to its points.
				if (q[0] != "QEEssayQuestion")
					Assert.NotNull(page.SelectSingleNode("resprocessing/respcondition/setvar[@varname='SCORE' and @action='Set' and .='" + q[5] + "']"));
			}
		}
		// The Xander export also writes a styles file under styles/QuizOverriden.
		Assert.True(File.Exists(Path.Combine(folder, BuildType.XanderExport.ToString(), "styles", "QuizOverriden", "styles.xml")));
		// For QTI 2 and QML, only the question texts are checked.
		foreach (BuildType buildType in new[] { BuildType.Qti2Export, BuildType.QMLExport })
			foreach (string[] q in Questions)
				Assert.Contains(Shown(q[2]), Exported(buildType).InnerText);
	}

	// The rules that decide a score: the response given ('|' between its parts) and the score it earns.
	[Theory]
	[InlineData("QEMultipleChoiceQuestion", "A1", 2)]
	[InlineData("QEMultipleChoiceQuestion", "A2", 0)]
	[InlineData("QETrueFalseQuestion", "A1", 1)]
	[InlineData("QETrueFalseQuestion", "A2", 0)]
	[InlineData("QEMultipleResponseQuestion", "A1|A2", 3)]
	[InlineData("QEMultipleResponseQuestion", "A1", 0)]
	[InlineData("QEMultipleResponseQuestion", "A1|A2|A3", 0)]
	[InlineData("QEFIBQuestion", "Au", 1)]
	[InlineData("QEFIBQuestion", "AU", 1)]
	[InlineData("QEFIBQuestion", "Ag", 0)]
	[InlineData("QESequencingQuestion", "A1|A2|A3", 2)]
	[InlineData("QESequencingQuestion", "A2|A1|A3", 0)]
	[InlineData("QEMatchingQuestion", "L1 R1|L2 R2", 2)]
	[InlineData("QEMatchingQuestion", "L1 R2|L2 R1", 0)]
	[InlineData("QEPartialCreditQuestion", "A1|A2", 4)]
	[InlineData("QEPartialCreditQuestion", "A2", 2)]
	[InlineData("QEPartialCreditQuestion", "A1|A3", 0)]
	[InlineData("QEPartialCreditQuestion", "A3", 0)]
	[InlineData("QEEssayQuestion", "Rain falls.", 0)]
	public void AResponseScoresByItsQuestionsRules(string type, string response, double score)
	{
		// The same response must earn the same score from the QTI page and from the Xander page.
		foreach (BuildType buildType in new[] { BuildType.QtiExport, BuildType.XanderExport })
			Assert.Equal(score, Score(Page(buildType, type), response.Split('|')));
	}

	/// <summary>The page's SCORE after its response conditions run on the response.</summary>
	static double Score(XmlNode page, string[] response)
	{
		// The score starts at 0, and each response condition is tried in document order. For a
		// condition that holds, each SCORE setvar is applied: Set replaces the score, Add adds to
		// it, and any other action subtracts. For example, a score of 2 followed by Add 1 gives 3.
		double score = 0;
		foreach (XmlNode condition in page.SelectNodes("resprocessing/respcondition"))
		{
			if (!Holds(condition.SelectSingleNode("conditionvar"), response, score))
				continue;
			foreach (XmlNode set in condition.SelectNodes("setvar[@varname='SCORE']"))
			{
				double value = double.Parse(set.InnerText);
				string action = set.Attributes["action"].Value;
				score = action == "Set" ? value : action == "Add" ? score + value : score - value;
			}
			// Only a condition that held can stop the run; every respcondition must carry a
			// continue attribute.
			if (condition.Attributes["continue"].Value == "No")
				break;
		}
		return score;
	}

	static bool Holds(XmlNode test, string[] response, double score)
	{
		// Every child must hold, so an empty condition holds. "and" recurses, and "not" negates
		// its children taken together. "varlt" compares the score reached so far. A part without
		// an index holds if its text is any element of the response; with an index, the element at
		// that 1-based position must equal its text, so index 2 with text A1 holds for A2|A1|A3
		// and fails when the response is shorter.
		foreach (XmlNode part in test.ChildNodes)
		{
			XmlAttribute index = part.Attributes["index"];
			bool holds =
				part.Name == "and" ? Holds(part, response, score) :
				part.Name == "not" ? !Holds(part, response, score) :
				part.Name == "varlt" ? score < double.Parse(part.InnerText) :
				index == null ? Array.IndexOf(response, part.InnerText) >= 0 :
				int.Parse(index.Value) <= response.Length && response[int.Parse(index.Value) - 1] == part.InnerText;
			if (!holds)
				return false;
		}
		return true;
	}
}
