/*
 * Tests of the properties dialog, driven through the Ui helpers. Each test opens a fresh copy of
 * the sample document in a main window on the UI thread and selects a node in its tree. It then
 * opens the properties dialog modally through Ui.Dialog, works its editors, and checks the node's
 * XML properties, its resources or the saved file. Small helpers find an editor by property name,
 * read a property's value from a node's XML, and search the tree by each node's Type attribute.
 * Private members, such as grid fields, key handlers and the save handler, are reached by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using QuestionWriter;
using Shared;
using Shared.Controls;
using Shared.Dynamics;
using Shared.Miscellenous;
using Xunit;

public class PropertiesTests
{
	/// <summary>
	/// Used for reflection into non-public instance fields and methods of the editors and forms.
	/// </summary>
	const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

	/// <summary>
	/// Depth-first: yields each child and then all of that child's descendants before the next
	/// sibling; the control itself is not included.
	/// </summary>
	static IEnumerable<Control> All(Control c)
	{
		foreach (Control k in c.Controls)
		{
			yield return k;
			foreach (Control g in All(k))
				yield return g;
		}
	}

	static PanelPropertiesWindow Window(Form dialog)
	{
		// Single throws unless the dialog holds exactly one properties window among its direct
		// children.
		return dialog.Controls.OfType<PanelPropertiesWindow>().Single();
	}

	static T Editor<T>(Form dialog, string propertyName) where T : Control
	{
		// Only direct children of the body panel are searched; a matching control that is not an
		// IPropertyChild throws on the cast, and Single throws unless exactly one editor has the
		// name.
		return Window(dialog).BodyPanel.Controls.OfType<T>().Single(c => ((IPropertyChild)c).PropertyName == propertyName);
	}

	static string Value(XmlNode node, string propertyName)
	{
		// Returns null when the node has no such property; the tests use that null to check that a
		// value was removed.
		XmlNode property = node.SelectSingleNode("Properties/Property[@Name='" + propertyName + "']");
		return property == null ? null : property.Attributes["value"].Value;
	}

	/// <summary>
	/// Returns the first match in tree order, or null; every node's Tag must be an XmlNode with a
	/// Type attribute.
	/// </summary>
	static TreeNode Find(TreeNodeCollection nodes, string type)
	{
		foreach (TreeNode n in nodes)
		{
			if (((XmlNode)n.Tag).Attributes["Type"].Value == type)
				return n;
			TreeNode found = Find(n.Nodes, type);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>Runs the test on the sample document, opened as the first command-line argument from a copy.</summary>
	static void WithSample(Action<SimpleChildForm, NodeTreeView, string> test)
	{
		// The sample is copied to a unique temporary name, so saving never changes it and tests
		// never share a file.
		string file = Path.Combine(Path.GetTempPath(), "properties-" + Guid.NewGuid().ToString("N") + ".qwf");
		File.Copy(Ui.Dir + "Samples/Sample.qwf", file);
		Ui.Run(() =>
		{
			// The path goes in as the command line, so the main window opens it as its active
			// child window.
			MainForm form = Ui.NewMainForm(file);
			SimpleChildForm child = (SimpleChildForm)form.ActiveMdiChild;
			try { test(child, child.SimpleView.NodeTreeView, file); }
			finally
			{
				child.SimpleView.NodeTreeView.HasChanges = false;
				form.Close();
				File.Delete(file);
			}
		});
	}

	[Fact]
	public void J8_PropertiesOfTheAssessmentAndOfAQuestion_EditTheDocumentAndTheSavedFile()
	{
		WithSample((child, tv, file) =>
		{
			tv.SelectMainNode();
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				AdTextBox title = Editor<AdTextBox>(dialog, "AssessmentTitle");
				Assert.Equal("Sample Quiz", title.Text);
				title.Text = "World Quiz";
				// A loaded value that ticks the box saves with its own font.
				FontControlCB font = Editor<FontControlCB>(dialog, "OverrideTextFont");
				font.PopulateControl("True;DejaVu Serif");
				// The node already holds the editor's value while the dialog is still open, so
				// edits are written through at once.
				Assert.Equal(font.GetValueToSave(), Value((XmlNode)tv.SelectedNode.Tag, "OverrideTextFont"));
			});
			// The title is stored URL-encoded, and the tree caption is rebuilt from it as
			// "Assessment - " plus the title.
			Assert.Equal("World Quiz", HttpUtility.UrlDecode(Value((XmlNode)tv.SelectedNode.Tag, "AssessmentTitle")));
			Assert.Equal("Assessment - World Quiz", tv.SelectedNode.Text);

			tv.SelectedNode = Find(tv.Nodes, "QEMultipleChoiceQuestion");
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				// The question text editor is composite; its one inner TextBox holds the text.
				TextBox text = All(Editor<MultiLineTextBox>(dialog, "QuestionText")).OfType<TextBox>().Single();
				Assert.Equal("Which city is the capital of France?", text.Text);
				text.Text = "Which city is the capital of Italy?";
			});
			Assert.True(tv.HasChanges);

			// The save handler is called with a null sender and writes to the file the document
			// was opened from.
			typeof(SimpleChildForm).GetMethod("mnuSave_Click", Private).Invoke(child, new object[] { null, EventArgs.Empty });
			XmlDocument saved = new XmlDocument();
			saved.Load(file);
			Assert.Equal("World Quiz", HttpUtility.UrlDecode(Value(saved.SelectSingleNode("//Node[@NID='1']"), "AssessmentTitle")));
			// QuestionText is saved as several parts separated by semicolons, and part 0 is the
			// text.
			Assert.Equal("Which city is the capital of Italy?", HttpUtility.ExtractUrlEncodedValue(Value(saved.SelectSingleNode("//Node[@NID='45']"), "QuestionText"), ";", 0));
		});
	}

	// The rules the properties window rests on.

	[Fact]
	public void ThemeOverride_TickedTheNodeKeepsItsOwnValue_UntickedItFollowsTheTheme()
	{
		WithSample((child, tv, file) =>
		{
			tv.SelectMainNode();
			XmlNode assessment = (XmlNode)tv.SelectedNode.Tag;
			Func<Form, NumericTextBox> width = dialog =>
			{
				// Selects the Layout page before looking up the Width editor, on every call.
				Window(dialog).HeaderTreeView.SelectedNode = Window(dialog).HeaderTreeView.Nodes.Cast<TreeNode>().Single(n => n.Text == "Layout");
				return Editor<NumericTextBox>(dialog, "Width");
			};
			// The override box is the checkbox whose Tag, an array of controls, contains the Width
			// editor.
			Func<Form, CheckBox> own = dialog => Window(dialog).BodyPanel.Controls.OfType<CheckBox>().Single(c => ((Control[])c.Tag).Contains(width(dialog)));

			Ui.Dialog(() => tv.ShowPropertiesWindow(false), dialog =>
			{
				// Unticked, the editor shows the theme's 640 and is disabled.
				Assert.Equal("640", width(dialog).Text);
				Assert.False(width(dialog).Enabled);
				own(dialog).Checked = true;
				// Ticking copies the shown value onto the node at once, before any typing.
				Assert.Equal("640", Value(assessment, "Width"));
				width(dialog).Text = "800";
			});
			Assert.Equal("800", Value(assessment, "Width"));

			// The flag is reset so that the later assertion proves unticking alone marks a change.
			tv.HasChanges = false;
			Ui.Dialog(() => tv.ShowPropertiesWindow(false), dialog =>
			{
				Assert.True(own(dialog).Checked);
				Assert.Equal("800", width(dialog).Text);
				own(dialog).Checked = false;
				Assert.Equal("640", width(dialog).Text);
				Assert.False(width(dialog).Enabled);
			});
			// Unticking removes the property, so the node follows the theme again.
			Assert.Null(Value(assessment, "Width"));
			Assert.True(tv.HasChanges);
		});
	}

	[Fact]
	public void GridEditor_ShowsTheStoredListAndSavesItsRowsBack()
	{
		WithSample((child, tv, file) =>
		{
			tv.SelectedNode = Find(tv.Nodes, "QEMultipleChoiceQuestion");
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				MultipleChoice answers = Editor<MultipleChoice>(dialog, "MCAnswers");
				MyGrid grid = (MyGrid)typeof(MultipleChoice).GetField("grid", Private).GetValue(answers);
				// Cells 1 and 2 of each row hold the tick and the text; the fourth row is empty.
				Assert.Equal(new[] { "True|Paris", "False|Lyon", "False|Marseille", "False|" },
					Enumerable.Range(0, grid.Table.Rows.Count).Select(i => grid.Table.Rows[i].Cells[1].Value + "|" + grid.Table.Rows[i].Cells[2].Value));

				// Enter on a tick cell ticks that row and, one tick only, clears the others.
				grid.SelectionIndex = new Point(1, 1);
				grid.ShowCellEditor();
				typeof(MyGrid).GetMethod("txtText_KeyUp", Private).Invoke(grid, new object[] { null, new KeyEventArgs(Keys.Enter) });
			});
			// After the leading field, each row saves as tick;text;empty field. Paris is now False
			// and Lyon True, and the empty row is not written.
			Assert.Equal("False;False;Paris;;True;Lyon;;False;Marseille;", Value((XmlNode)tv.SelectedNode.Tag, "MCAnswers"));
		});
	}

	[Fact]
	public void GridEditor_ShiftDeleteOnTheSecondOfTwoRowsLeavesTheOneRowSelected()
	{
		WithSample((child, tv, file) =>
		{
			tv.SelectedNode = Find(tv.Nodes, "QEMultipleChoiceQuestion");
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				MyGrid grid = (MyGrid)typeof(MultipleChoice).GetField("grid", Private).GetValue(Editor<MultipleChoice>(dialog, "MCAnswers"));
				// Shift is held as Mono's X11 keyboard state, which Control.ModifierKeys reads.
				Type x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
				// Reaches Mono's X11 keyboard state, which Control.ModifierKeys reads.
				object keyboard = x11.GetField("Keyboard", Private | BindingFlags.Static).GetValue(x11.GetField("Instance", Private | BindingFlags.Static).GetValue(null));
				byte[] keys = (byte[])keyboard.GetType().GetField("key_state_table", Private).GetValue(keyboard);
				// The high bit marks the key as held down; the finally block releases it so that
				// later key handling does not see Shift.
				keys[(int)Keys.ShiftKey] = 0x80;
				try
				{
					// Trace: four rows, two deletions at row 0 leave two, then deleting row 1
					// leaves one, and the selection must move back to row 0.
					foreach (int row in new[] { 0, 0, 1 })
					{
						grid.SelectionIndex = new Point(2, row);
						grid.ShowCellEditor();
						typeof(MyGrid).GetMethod("txtText_KeyUp", Private).Invoke(grid, new object[] { null, new KeyEventArgs(Keys.Delete) });
					}
				}
				finally { keys[(int)Keys.ShiftKey] = 0; }
				Assert.Equal(1, grid.Table.Rows.Count);
				Assert.Equal(new Point(2, 0), grid.SelectionIndex);
			});
		});
	}

	[Fact]
	public void CheckAnswer_ReloadsAFixedAnswerThatHoldsASemicolon()
	{
		WithSample((child, tv, file) =>
		{
			tv.SelectedNode = Find(tv.Nodes, "QEMultipleChoiceQuestion");
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				// A new control is added to the body panel so that it sits inside the dialog when
				// it is populated.
				CheckAnswerControl check = new CheckAnswerControl();
				Window(dialog).BodyPanel.Controls.Add(check);
				// The value has four semicolon fields, and the fixed answer "a;b" spans the last
				// two of them.
				check.PopulateControl("Value-;Answer contains;a;b");
				Assert.Equal("a;b", ((TextBox)typeof(CheckAnswerControl).GetField("txtFixedAnswer", Private).GetValue(check)).Text);
			});
		});
	}

	[Fact]
	public void KeywordsGrid_LoadsAgainAndSavesItsRows()
	{
		WithSample((child, tv, file) =>
		{
			tv.SelectMainNode();
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				AdDataGrid keywords = Editor<AdDataGrid>(dialog, "Keywords");
				// The value goes in and comes out unchanged.
				keywords.PopulateControl("capitals&cities");
				Assert.Equal("capitals&cities", keywords.GetValueToSave());
			});
		});
	}

	[Fact]
	public void FileEditor_AddsTheChosenFileAsAResourceNamedByTheFileNameAndUsesIt()
	{
		// The sound file, and the picture at 534, are given later to PopulateControl by bare file
		// name and are placed in the startup folder.
		string picture = Path.Combine(Path.GetTempPath(), "properties-picture.jpg"), sound = Path.Combine(Application.StartupPath, "properties-sound.mp3");
		using (Bitmap b = new Bitmap(40, 30))
			b.Save(picture, System.Drawing.Imaging.ImageFormat.Jpeg);
		File.WriteAllBytes(sound, new byte[1]);
		WithSample((child, tv, file) =>
		{
			tv.SelectedNode = Find(tv.Nodes, "QEMultipleChoiceQuestion");
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				SimpleFileControlCB image = Editor<SimpleFileControlCB>(dialog, "QuestionImage");
				CheckBox show = All(image).OfType<CheckBox>().Single();
				// The show checkbox must not overlap the browse button.
				Assert.False(show.Bounds.IntersectsWith(image.TakeDefaultAction.Bounds));
				show.Checked = true;
				Ui.Dialog(() => image.TakeDefaultAction.PerformClick(), picker =>
				{
					ComplexFileControl files = picker.Controls.OfType<ComplexFileControl>().Single();
					// The file dialog opened by the next click is answered with this path once it
					// has been shown for a second.
					Ui.AnswerFile(picture);
					files.ChangeImageButton.PerformClick();
					// The resource is named by the file name alone, without its folder.
					Assert.Equal("properties-picture.jpg", files.LstImages.SelectedItem);
					files.btnApply.PerformClick();
				});
			});
			Assert.Equal("properties-picture.jpg", Value((XmlNode)tv.SelectedNode.Tag, "QuestionImage"));
			Assert.NotNull(tv.XmlDocument.SelectSingleNode("/Document/Resources/pair[@name='properties-picture.jpg']"));

			// Unticking drops the picture and an mp3 has no preview; the Flash player stays through both.
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				SimpleFileControlCB image = Editor<SimpleFileControlCB>(dialog, "QuestionImage");
				All(image).OfType<CheckBox>().Single().Checked = false;
				All(image).OfType<CheckBox>().Single().Checked = true;
				// Switching between picture, sound and picture again must keep the "shock" control
				// each time.
				image.PopulateControl("properties-picture.jpg");
				image.PopulateControl("properties-sound.mp3");
				image.PopulateControl("properties-picture.jpg");
				Assert.True(image.Controls.ContainsKey("shock"));
			});
		});
		File.Delete(picture);
		File.Delete(sound);
	}

	[Fact]
	public void ImageSize_TheDefaultSizeIsThePicturesAndNoPictureKeepsTheRatio()
	{
		string picture = Path.Combine(Application.StartupPath, "properties-size.png");
		using (Bitmap b = new Bitmap(40, 30))
			b.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
		WithSample((child, tv, file) =>
		{
			tv.SelectedNode = Find(tv.Nodes, "PageNode");
			tv.AddNode("ImageNode", "14");
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				SizeControl size = Editor<SizeControl>(dialog, "MediaSize");
				size.chkUseDefaultDimensions.Checked = false;
				size.chkUseDefaultDimensions.Checked = true;
				// With no picture, the default aspect ratio is 1.
				Assert.Equal("1", size.txtAspectRatio.Text);
				size.chkUseDefaultDimensions.Checked = false;
				Editor<SimpleFileControl>(dialog, "ImageFile").PopulateControl("properties-size.png");
				size.chkUseDefaultDimensions.Checked = true;
				// 40 by 30 pixels gives the ratio 40 / 30 = 1.3333, shown to four places.
				Assert.Equal(new[] { "40", "30", "1.3333" }, new[] { size.txtWidth.Text, size.txtHeight.Text, size.txtAspectRatio.Text });
			});
		});
		File.Delete(picture);
	}

	[Fact]
	public void FileEditor_DeletesAnUnusedResourceWhoseNameHoldsAnApostrophe()
	{
		WithSample((child, tv, file) =>
		{
			XmlElement pair = tv.XmlDocument.CreateElement("pair");
			pair.SetAttribute("name", "it's.png");
			using (Bitmap b = new Bitmap(4, 4))
			using (MemoryStream png = new MemoryStream())
			{
				b.Save(png, System.Drawing.Imaging.ImageFormat.Png);
				pair.SetAttribute("value", Convert.ToBase64String(png.ToArray()));
			}
			tv.XmlDocument.SelectSingleNode("/Document/Resources").AppendChild(pair);
			tv.SelectedNode = Find(tv.Nodes, "QEMultipleChoiceQuestion");
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				SimpleFileControlCB image = Editor<SimpleFileControlCB>(dialog, "QuestionImage");
				All(image).OfType<CheckBox>().Single().Checked = true;
				Ui.Dialog(() => image.TakeDefaultAction.PerformClick(), picker =>
				{
					ComplexFileControl files = picker.Controls.OfType<ComplexFileControl>().Single();
					// Yes answers the confirmation box that the delete button raises.
					files.LstImages.SelectedItem = "it's.png";
					Ui.Answer(DialogResult.Yes);
					All(files).OfType<Button>().Single(b => b.Name == "btnDelete").PerformClick();
					Assert.DoesNotContain("it's.png", files.LstImages.Items.Cast<string>());
				});
			});
			// The query quotes with double quotes because the name holds an apostrophe.
			Assert.Empty(tv.XmlDocument.SelectNodes("/Document/Resources/pair[@name=\"it's.png\"]"));
		});
	}

	[Fact]
	public void FileEditor_SizesAMovieWhoseNameHasMoreThanOneDot()
	{
		// The name holds more than one dot.
		string movie = "properties.movie-" + Guid.NewGuid().ToString("N") + ".swf";
		File.Copy(Ui.Dir + "Skins/QW.swf", Path.Combine(Application.StartupPath, movie));
		// Run on the UI thread; the size comes from the copied movie.
		try { Ui.Run(() => Assert.Equal(new Size(550, 400), Utilities.GetDefaultDimensions(movie))); }
		finally { File.Delete(Path.Combine(Application.StartupPath, movie)); }
	}

	[Fact]
	public void BranchTargets_AreThePagesAfterTheCurrentNode()
	{
		WithSample((child, tv, file) =>
		{
			XmlNode page = tv.XmlDocument.SelectSingleNode("//Node[@NID='3']");
			// The clone keeps NID 3 but gets a new id and is appended after the question's page.
			page.ParentNode.AppendChild(page.CloneNode(true)).Attributes["id"].Value = "70001-9";
			tv.SelectedNode = Find(tv.Nodes, "QEMultipleChoiceQuestion");
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
			{
				AdTreeCombo targets = new AdTreeCombo();
				new DynamicContent().GenerateDynamicContent(Window(dialog), targets, DynamicContentType.ForwardPages);
				// Each target's Tag is id;NID, and only the appended clone comes after the
				// question.
				Assert.Equal(new[] { "70001-9;3" }, targets.TreeDropDown.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Tag.ToString()));
			});
		});
	}

	[Fact]
	public void Dialog_OpensAtTheSizeKeptInTheSettingsAndKeepsTheNewOne()
	{
		WithSample((child, tv, file) =>
		{
			// These settings come from the copy made at start-up.
			ProgramSettings.propertyWindowWidth = 700;
			ProgramSettings.propertyWindowHeight = 520;
			tv.SelectMainNode();
			Ui.Dialog(() => tv.ShowPropertiesWindow(false), dialog =>
			{
				Assert.Equal(new Size(700, 520), dialog.Size);
				// The size set here is stored in the settings when the dialog closes.
				dialog.Size = new Size(760, 540);
			});
			Assert.Equal(760, ProgramSettings.propertyWindowWidth);
			Assert.Equal(540, ProgramSettings.propertyWindowHeight);

			// Without the header tree the dialog is narrower by the tree and its spacer.
			Ui.Dialog(() => tv.ShowPropertiesWindow(true), dialog =>
				Assert.Equal(760 - Constants.tabmenuWidth - Constants.horizontalSpacer, dialog.Width));
			// The narrower dialog does not overwrite the stored width.
			Assert.Equal(760, ProgramSettings.propertyWindowWidth);
		});
	}
}
