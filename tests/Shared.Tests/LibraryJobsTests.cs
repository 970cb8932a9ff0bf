/*
 * Shared's library calls that nothing in the program calls yet, driven as a caller would: the
 * settings file editor (J26) and the control-to-row binding (J27). User actions the forms only
 * handle privately (a double-click, leaving a field) are raised through the controls' own On...
 * methods; the modal boxes are answered from a timer.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Shared.Controls;
using Shared.DAL;
using Shared.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests Shared library types on their own, with no MainForm: XmlEditor driven through an index of
/// settings files, RichTextEditor saving and reloading, UIDisconnectedControlAutomation binding
/// three tagged controls to a two-row DataTable, and two small controls. Find searches a control
/// tree, and Raise fires a protected On… handler. Answer starts a timer that answers the next
/// message box, so it must be called before the call that opens that box, because the modal box
/// blocks the calling thread. Because Answer picks any open MessageBoxForm, the assembly attribute
/// makes the tests run one at a time.
/// </summary>
public class LibraryJobsTests
{
	/// <summary>
	/// Searches depth first and checks each control before its children, so it returns the first T
	/// in tree order. For example, with a panel that holds a TextBox, the search goes into the
	/// panel and returns that TextBox. If no T is found it returns null.
	/// </summary>
	static T Find<T>(Control parent) where T : Control
	{
		foreach (Control c in parent.Controls)
		{
			if (c is T)
				return (T) c;
			T inner = Find<T>(c);
			if (inner != null)
				return inner;
		}
		return null;
	}

	/// <summary>
	/// Looks the method up on Control rather than on c's own type, so only Control's own protected
	/// On… methods can be raised, such as OnDoubleClick and OnLeave. Invoke still dispatches
	/// virtually, so an override in the control runs. A name with no such method makes GetMethod
	/// return null, and the call then throws.
	/// </summary>
	static void Raise(Control c, string eventName)
	{
		typeof(Control).GetMethod("On" + eventName, BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(c, new object[] { EventArgs.Empty });
	}

	/// <summary>
	/// Answers the next message box with the given result once it is open.
	/// </summary>
	static void Answer(DialogResult result)
	{
		// Ticks every 100 ms on the UI thread. The open modal box keeps pumping messages, so the
		// tick can reach it. The box is found by its type name, and the timer stops on the first
		// hit, so each call answers only one box.
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
			if (box != null)
			{
				timer.Stop();
				box.DialogResult = result;
			}
		};
		timer.Start();
	}

	[Fact]
	public void J26_XmlEditor_EditsATextBoxAndADropDown_AndSavesEachFileItOpens()
	{
		// A fresh folder under the temp path keeps runs from sharing files. It is deleted at the
		// end of the test.
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(dir);
		string settings = Path.Combine(dir, "Host.xml"), other = Path.Combine(dir, "Port.xml");
		// The Host file holds a Textbox setting and a Combobox setting with items Fast and Slow,
		// where Fast is shown.
		File.WriteAllText(settings, "<Settings><Host><Type>Textbox</Type><Text>localhost</Text></Host>"
			+ "<Mode><Type>Combobox</Type><Items><Item>Fast</Item><Item>Slow</Item></Items><Text>Fast</Text></Mode></Settings>");
		File.WriteAllText(other, "<Settings><!-- web --><Port><Type>Textbox</Type><Text>80</Text></Port><!-- end --></Settings>");
		string index = Path.Combine(dir, "EditorFiles.xml");
		// The index names each file and gives its path. The list box shows these names, and open
		// finds an entry by its name.
		File.WriteAllText(index, "<EditorFiles><Host><Name>Host settings</Name><Path>" + settings + "</Path></Host>"
			+ "<Port><Name>Port settings</Name><Path>" + other + "</Path></Port></EditorFiles>");

		using (XmlEditor editor = new XmlEditor(index))
		{
			editor.Show();
			ListBox files = Find<ListBox>(editor);
			// The group box is found by its caption. Single throws unless exactly one control has
			// that caption.
			Control group = editor.Controls.Cast<Control>().Single(c => c.Text == "Editor");
			Action<string> open = name =>
			{
				files.SelectedIndex = files.Items.IndexOf(name);
				Raise(files, "DoubleClick");
			};
			Action save = () => group.Controls.OfType<Button>().Single(b => b.Text == "Save Changes").PerformClick();

			// Saving before any file is open writes nothing.
			save();
			open("Host settings");
			TextBox host = Find<TextBox>(group);
			Assert.Equal("localhost", host.Text);
			host.Text = "";
			// Index 1 is Slow, which the check after the editor closes reads back from the Mode
			// setting.
			Find<ComboBox>(group).SelectedIndex = 1;
			save();

			// A second file, with comments among its settings, replaces the first one's boxes.
			open("Port settings");
			// Single shows that the Host boxes were removed when the Port file was opened.
			TextBox port = group.Controls.OfType<TextBox>().Single();
			Assert.Equal("80", port.Text);
			port.Text = "8080";
			save();

			// The emptied setting opens again as an empty box.
			open("Host settings");
			Assert.Equal("", group.Controls.OfType<TextBox>().Single().Text);
		}

		// The files are read after the editor has been disposed, so each save must already be on
		// disk.
		XmlDocument saved = new XmlDocument();
		saved.Load(settings);
		Assert.Equal("", saved.SelectSingleNode("Settings/Host/Text").InnerText);
		Assert.Equal("Slow", saved.SelectSingleNode("Settings/Mode/Text").InnerText);
		saved.Load(other);
		Assert.Equal("8080", saved.SelectSingleNode("Settings/Port/Text").InnerText);
		Directory.Delete(dir, true);
	}

	[Fact]
	public void RichTextEditor_ToolbarFollowsTheSelection_AndTheSavedValueKeepsTheFormatting()
	{
		using (Form form = new Form())
		{
			RichTextEditor editor = new RichTextEditor(), reloaded = new RichTextEditor();
			form.Controls.AddRange(new Control[] { editor, reloaded });
			form.Show();
			RichTextBox text = Find<RichTextBox>(editor);
			ToolBar bar = Find<ToolBar>(editor);
			// In "one\ntwo", offsets 0 to 2 are "one", 3 is the line break, and 4 to 6 are "two".
			// So Select(4,3) centers the second line, Select(0,3) makes the first line bold at
			// size 20, and Select(5,0) puts the caret inside the centered line.
			text.Text = "one\ntwo";
			text.Select(4, 3);
			text.SelectionAlignment = HorizontalAlignment.Center;
			text.Select(0, 3);
			text.SelectionFont = new Font(text.Font.FontFamily, 20, FontStyle.Bold);
			text.Select(5, 0);
			Assert.True(bar.Buttons[5].Pushed);
			Assert.False(bar.Buttons[4].Pushed);

			// A size that is no number above zero changes nothing.
			ComboBox size = (ComboBox)typeof(RichTextEditor).GetField("cboSize", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
			size.Text = "big";
			size.Text = "0";

			// The saved value of the first editor is loaded into the second one. Select(1,1) picks
			// the "n" of "one", which must still be bold at size 20.
			reloaded.PopulateControl(editor.GetValueToSave());
			RichTextBox copy = Find<RichTextBox>(reloaded);
			Assert.StartsWith("one\ntwo", copy.Text);
			copy.Select(1, 1);
			Assert.True(copy.SelectionFont.Bold);
			Assert.Equal(20, copy.SelectionFont.Size);
		}
	}

	/// <summary>
	/// A People table with Name, City, and Active columns, where Active is a bool that defaults to
	/// false, holding the rows Ann and Bob. The table is placed in a DataSet because the binding
	/// takes a DataSet and a table name, and each control's Tag names its column.
	/// </summary>
	class Record
	{
		public DataTable table = new DataTable("People");
		public Form form = new Form();
		public TextBox name = new TextBox();
		public TextBox city = new TextBox();
		public CheckBox active = new CheckBox();

		public Record()
		{
			table.Columns.Add("Name");
			table.Columns.Add("City");
			table.Columns.Add("Active", typeof(bool)).DefaultValue = false;
			table.Rows.Add("Ann", "Oslo", true);
			table.Rows.Add("Bob", "Rome", false);
			new DataSet().Tables.Add(table);
			name.Tag = "Name";
			city.Tag = "City";
			active.Tag = "Active";
			form.Controls.AddRange(new Control[] { name, city, active });
		}

		public UIDisconnectedControlAutomation Bind(ManipulationType manType)
		{
			return new UIDisconnectedControlAutomation(form, table.DataSet, "People", new Control[] { name },
				new Control[] { city }, name, manType, null, true, true, true, false, false);
		}
	}

	[Fact]
	public void J27_Binding_NavigatesEditsCasesInsertsAndDeletes()
	{
		Record r = new Record();
		UIDisconnectedControlAutomation edit = r.Bind(ManipulationType.Edit);

		// MoveLast shows Bob. MovePrevious then shows Ann's row, with Oslo as the city and Active
		// checked.
		edit.Move(MoveType.MoveLast);
		Assert.Equal("Bob", r.name.Text);
		edit.Move(MoveType.MovePrevious);
		Assert.Equal("Oslo", r.city.Text);
		Assert.True(r.active.Checked);

		// Raising Leave on the city box makes the binding title-case the text and write it back to
		// row 0.
		r.city.Text = "new york";
		Raise(r.city, "Leave");
		Assert.Equal("New York", r.city.Text);
		Assert.Equal("New York", r.table.Rows[0]["City"]);
		// The checkbox reaches the row without a Leave event.
		r.active.Checked = false;
		Assert.False((bool) r.table.Rows[0]["Active"]);

		Answer(DialogResult.Yes);
		edit.Delete();
		// The rows were never accepted, so a delete removes Ann's Added row entirely and only Bob
		// is left.
		Assert.Equal("Bob", r.table.Rows.Cast<DataRow>().Single()["Name"]);
	}

	[Fact]
	public void J27_AddModeNavigationWritesNothing_AndAnEmptyTableMovesNowhere()
	{
		Record r = new Record();
		UIDisconnectedControlAutomation add = r.Bind(ManipulationType.Add);
		// In Add mode, typing into the bound box does not change the row that is shown.
		add.Move(MoveType.MoveFirst);
		r.name.Text = "Cy";
		Assert.Equal("Ann", r.table.Rows[0]["Name"]);

		// Moving on an emptied table must not throw. The test has no asserts after this point.
		r.table.Rows.Clear();
		add.Move(MoveType.MoveNext);
		add.Move(MoveType.MoveLast);
	}

	[Fact]
	public void J27_DeleteMarksALoadedRecordDeleted()
	{
		Record r = new Record();
		// AcceptChanges makes the rows Unchanged, so the delete marks Ann's row Deleted and leaves
		// it in Rows.
		r.table.AcceptChanges();
		UIDisconnectedControlAutomation edit = r.Bind(ManipulationType.Edit);
		edit.Move(MoveType.MoveFirst);
		Answer(DialogResult.Yes);
		edit.Delete();
		Assert.Equal(DataRowState.Deleted, r.table.Rows[0].RowState);
		Assert.Single(r.table.GetChanges(DataRowState.Deleted).Rows);
		// A second delete removes nothing, and the count stays at 2, with the Deleted row still
		// counted.
		r.name.Text = "Di";
		Answer(DialogResult.Yes);
		edit.Delete();
		Assert.Equal(2, r.table.Rows.Count);
	}

	[Fact]
	public void J27_InsertInEditModeKeepsTheShownValues_AndADeleteRightAfterItDeletesNothing()
	{
		Record r = new Record();
		UIDisconnectedControlAutomation edit = r.Bind(ManipulationType.Edit);
		edit.Move(MoveType.MoveFirst);
		// In Edit mode, InsertRow appends a third row with the values shown for Ann.
		edit.InsertRow();
		Assert.Equal(new object[] { "Ann", "Oslo", true }, r.table.Rows[2].ItemArray);
		Answer(DialogResult.Yes);
		// Deleting straight after the insert leaves all three rows.
		edit.Delete();
		Assert.Equal(3, r.table.Rows.Count);
	}

	[Fact]
	public void J27_Insert_IsRefusedWithARequiredMark_UntilTheRequiredFieldIsFilled()
	{
		Record r = new Record();
		UIDisconnectedControlAutomation add = r.Bind(ManipulationType.Add);
		// errorProvider is private, so it is read by reflection to check the required mark on the
		// name box.
		ErrorProvider marks = (ErrorProvider) typeof(UIDisconnectedControlAutomation)
			.GetField("errorProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(add);

		r.city.Text = "Paris";
		// The refused insert shows a message box, which gets OK. The row count stays at 2, and the
		// name box gets a mark.
		Answer(DialogResult.OK);
		add.InsertRow();
		Assert.Equal(2, r.table.Rows.Count);
		Assert.NotEqual("", marks.GetError(r.name));

		r.name.Text = "Cy";
		r.active.Checked = true;
		// Once the name is filled, the insert adds the shown values, clears the mark, and resets
		// the controls. The name box becomes empty and the checkbox goes back to unchecked.
		add.InsertRow();
		Assert.Equal(3, r.table.Rows.Count);
		Assert.Equal(new object[] { "Cy", "Paris", true }, r.table.Rows[2].ItemArray);
		Assert.Equal("", marks.GetError(r.name));
		Assert.Equal("", r.name.Text);
		Assert.False(r.active.Checked);
	}

	// Library controls that the program's node system does not place.

	[Fact]
	public void LettersTextBox_RaisesInvalidUserEntryOnlyForASwallowedKey()
	{
		LettersTextBox box = new LettersTextBox();
		int raised = 0;
		box.InvalidUserEntry += delegate { raised++; };
		// OnKeyPress is protected, so it is invoked by reflection for 'a' and then '1'. Exactly
		// one of the two keys raises the event.
		foreach (char c in "a1")
			typeof(LettersTextBox).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(box, new object[] { new KeyPressEventArgs(c) });
		Assert.Equal(1, raised);
	}

	[Fact]
	public void AdLabel_KeepsItsCaptionForANullStoredValue()
	{
		AdLabel label = new AdLabel();
		label.Text = "Caption";
		// A DBNull stored value leaves the caption that was set before it unchanged.
		label.PopulateControl(DBNull.Value);
		Assert.Equal("Caption", label.Text);
	}
}
