/*
 * Shows the two Shared library controls as a caller uses them, run from this folder: the settings
 * editor on the index file EditorFiles.xml beside it, then a form whose text boxes and check box
 * are bound to a table's rows through UIDisconnectedControlAutomation.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Shared;
using Shared.DAL;
using Shared.Miscellenous;
using Shared.Xml;

class Program
{
	[STAThread]
	static void Main()
	{
		// The binding's boxes read the library's messages.
		Messages.InitializeMessages(Constants.messageResourceFileName, Constants.expResourceFileName, Constants.menusResourceName);

		// Double-click a file in the list, edit its settings, then Save Changes.
		new XmlEditor("EditorFiles.xml").ShowDialog();

		DataTable people = new DataTable("People");
		people.Columns.Add("Name");
		people.Columns.Add("City");
		// ClearFields sets a check box to its column's default.
		people.Columns.Add("Active", typeof(bool)).DefaultValue = false;
		people.Rows.Add("Ann", "Oslo", true);
		people.Rows.Add("Bob", "Rome", false);
		people.Rows.Add("Cy", "Paris", true);
		new DataSet().Tables.Add(people);

		Form form = new Form { Text = "People", ClientSize = new Size(320, 130) };
		// Each bound control's Tag names its column.
		TextBox name = new TextBox { Tag = "Name", Location = new Point(10, 10), Width = 140 };
		TextBox city = new TextBox { Tag = "City", Location = new Point(160, 10), Width = 140 };
		CheckBox active = new CheckBox { Tag = "Active", Text = "Active", Location = new Point(10, 40) };
		form.Controls.AddRange(new Control[] { name, city, active });

		// Name is required (marked when an insert leaves it empty) and City is proper-cased when left.
		UIDisconnectedControlAutomation binding = new UIDisconnectedControlAutomation(form, people.DataSet, "People",
			new Control[] { name }, new Control[] { city }, name, ManipulationType.Edit, null, true, true, true, false, false);
		binding.Move(MoveType.MoveFirst);

		string[] captions = { "Previous", "Next", "New", "Insert", "Delete" };
		Action[] actions =
		{
			delegate { binding.ManipulationType = ManipulationType.Edit; binding.Move(MoveType.MovePrevious); },
			delegate { binding.ManipulationType = ManipulationType.Edit; binding.Move(MoveType.MoveNext); },
			delegate { binding.ManipulationType = ManipulationType.Add; binding.ClearFields(); },
			delegate { binding.InsertRow(); },
			delegate
			{
				binding.Delete();
				if (people.Rows.Count > 0)
					binding.Move(MoveType.MoveFirst);
			},
		};
		for (int i = 0; i < captions.Length; i++)
		{
			Action action = actions[i];
			Button button = new Button { Text = captions[i], Location = new Point(10 + 60 * i, 90), Width = 58 };
			button.Click += delegate { action(); };
			form.Controls.Add(button);
		}
		Application.Run(form);
	}
}
