/*
 * What MainForm.Main does after its licence check, for the tests: the data files beside the test
 * assembly stand where the program keeps them beside its executable, ApplicationInitializer reads
 * them, the licence fields are filled as a licence would fill them, and the compiler is
 * initialised. Every form runs on one UI thread with its own message loop (Ui.Run); message
 * boxes are answered from a queue (Ui.Answer) and their texts kept (Ui.Messages), file dialogs from
 * another (Ui.AnswerFile). The settings are read from a copy, since closing a main window saves
 * them. Other modal dialogs are acted on and closed by Ui.Dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using QuestionWriter;
using Shared;

public static class Ui
{
	static Control invoker;
	static readonly Queue<DialogResult> answers = new Queue<DialogResult>();
	static readonly Queue<string> fileAnswers = new Queue<string>();
	static readonly List<KeyValuePair<Type, Action<Form>>> shown = new List<KeyValuePair<Type, Action<Form>>>();
	public static readonly List<string> Messages = new List<string>();
	public static string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

	static void Start()
	{
		ManualResetEvent ready = new ManualResetEvent(false);
		Thread thread = new Thread(() =>
		{
			invoker = new Control();
			invoker.CreateControl();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += delegate { AnswerMessageBoxes(); };
			timer.Start();
			ready.Set();
			Application.Run();
		});
		thread.SetApartmentState(ApartmentState.STA);
		thread.IsBackground = true;
		thread.Start();
		ready.WaitOne();
		Run(StartBehindTheLicenceCheck);
	}

	static readonly object gate = new object();

	static void StartBehindTheLicenceCheck()
	{
		Constants.strPath = Dir;
		Constants.strSettingsFilePath = Path.Combine(NewFolder(), Constants.strSettingsFileName);
		File.Copy(Dir + Constants.strSettingsFileName, Constants.strSettingsFilePath);
		Constants.strNodeSystemFilePath = Dir + Constants.strNodeSystemFileName;
		Constants.nodeIconPath = Dir + @"Skins\NodeIcons.resx";
		Constants.menuIconPath = Dir + @"Skins\MenuIcons.resx";
		Constants.contextNodeIconPath = Dir + @"Skins\ContextNodeIcons.resx";
		Constants.cacheFolder = Dir + @"Cache\";
		Directory.CreateDirectory(Constants.cacheFolder);
		new ApplicationInitializer(Constants.strSettingsFilePath);
		Constants.licenseOrganization = "Test Organisation";
		Constants.licenseUser = "Test User";
		Constants.licenseSerialNumber = "0000-0000";
		Constants.licenseType = "Publisher";
		Export.XanderExporter.InitializeCompiler();
		Shared.Miscellenous.Utilities.DeleteOldCacheFiles();
		Constants.loadingComplete = true;
	}

	/// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
	public static void Run(Action action)
	{
		lock (gate)
			if (invoker == null)
				Start();
		Exception error = null;
		invoker.Invoke((MethodInvoker)delegate
		{
			try { action(); }
			catch (Exception e) { error = e; }
		});
		if (error != null)
			throw new Exception(error.Message, error);
	}

	/// <summary>The next message boxes are answered with these results; unanswered ones get Cancel/No/OK.</summary>
	public static void Answer(params DialogResult[] results)
	{
		lock (answers)
			foreach (DialogResult r in results)
				answers.Enqueue(r);
	}

	/// <summary>The next file dialogs are answered with these file names; unanswered ones are cancelled.</summary>
	public static void AnswerFile(params string[] fileNames)
	{
		lock (answers)
			foreach (string f in fileNames)
				fileAnswers.Enqueue(f);
	}

	/// <summary>The next form of type T that shows is handed to the action (which should close it).</summary>
	public static void WhenShown<T>(Action<T> action) where T : Form
	{
		lock (answers)
			shown.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => action((T)f)));
	}

	/// <summary>Clicks the menu item reached through these captions (or menu resource keys) in the form's menu bar.</summary>
	public static void Click(Form form, params string[] captions)
	{
		Menu menu = form.Menu;
		MenuItem item = null;
		foreach (string caption in captions)
		{
			item = null;
			foreach (MenuItem i in menu.MenuItems)
				if (i.Text == Shared.Miscellenous.Messages.MenusManager.GetString(caption))
					item = i;
			if (item == null)
				throw new ArgumentException("No menu item " + caption);
			menu = item;
		}
		item.PerformClick();
	}

	/// <summary>A new empty folder for the files a test makes.</summary>
	public static string NewFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "qwtest-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Lets the UI thread work until the condition holds (or the time runs out).</summary>
	public static bool WaitFor(Func<bool> condition, int milliseconds = 20000)
	{
		DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
		while (!condition() && DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		return condition();
	}

	static void AnswerMessageBoxes()
	{
		foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
		{
			if (!form.Visible)
				continue;
			Action<Form> action = null;
			lock (answers)
				foreach (KeyValuePair<Type, Action<Form>> pair in shown)
					if (pair.Key.IsInstanceOfType(form))
					{
						action = pair.Value;
						shown.Remove(pair);
						break;
					}
			if (action != null)
				action(form);
			if (form.GetType().Name == "DialogForm")
				AnswerFileDialog(form);
			if (form.GetType().Name != "MessageBoxForm")
				continue;
			object text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
			Messages.Add(form.Text + ": " + text);
			DialogResult result = DialogResult.Cancel;
			lock (answers)
				if (answers.Count > 0)
					result = answers.Dequeue();
			form.DialogResult = result;
		}
	}

	static readonly Dictionary<Form, DateTime> fileDialogSeen = new Dictionary<Form, DateTime>();

	static void AnswerFileDialog(Form form)
	{
		System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		object dialog = form.GetType().GetField("owner", flags).GetValue(form);
		if (!(dialog is FileDialog))
			return;
		// Mono's file dialog fills its file view in the background first: it is answered a second
		// after it is first seen.
		if (!fileDialogSeen.ContainsKey(form))
			fileDialogSeen[form] = DateTime.Now;
		if (DateTime.Now - fileDialogSeen[form] < TimeSpan.FromSeconds(1))
			return;
		string fileName = null;
		lock (answers)
			if (fileAnswers.Count > 0)
				fileName = fileAnswers.Dequeue();
		if (fileName != null)
			((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = fileName;
		((Button)typeof(FileDialog).GetField(fileName != null ? "openSaveButton" : "cancelButton", flags).GetValue(dialog)).PerformClick();
	}

	static IEnumerable<Form> Cast(this FormCollection forms)
	{
		foreach (Form f in forms)
			yield return f;
	}

	/// <summary>Calls open, which shows a modal dialog; acts on that dialog once it is shown, closes it if the
	/// action left it open, and throws what the action threw, or when no dialog came.</summary>
	public static void Dialog(Action open, Action<Form> act)
	{
		Exception error = null;
		bool shown = false;
		List<Form> before = new List<Form>(Application.OpenForms.Cast());
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
		timer.Tick += delegate
		{
			foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
			{
				if (!form.Modal || !form.Visible || before.Contains(form) || form.GetType().Name == "MessageBoxForm")
					continue;
				timer.Stop();
				shown = true;
				try { act(form); }
				catch (Exception e) { error = e; }
				if (form.Visible && form.DialogResult == DialogResult.None)
					form.DialogResult = DialogResult.OK;
				return;
			}
		};
		timer.Start();
		try { open(); }
		finally { timer.Dispose(); }
		if (error != null)
			throw new Exception(error.Message, error);
		if (!shown)
			throw new Exception("No dialog was shown");
	}

	/// <summary>A main window as Main makes it, shown, with the given command line.</summary>
	public static MainForm NewMainForm(params string[] arguments)
	{
		MainForm form = new MainForm();
		typeof(MainForm).GetField("inputArguments", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(form, arguments);
		form.Show();
		Application.DoEvents();
		return form;
	}
}
