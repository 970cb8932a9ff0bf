/*
 * Runs the application's multi-document main window. Main checks for a running instance, validates
 * the licence, shows an optional splash screen and starts the form with the command-line
 * arguments. While no document is active, the form shows its own menu and toolbar; it swaps in
 * each active child's pair as children are activated. New documents are built from a style file
 * and opened documents from a document file, and both become SimpleChildForm children that cascade
 * when more than one is open. Opened files feed a recent-file list that is rebuilt into the File
 * menu after every change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.Magic.Menus;
using System.Diagnostics;
using System.Resources;
using System.IO;
using System.Xml;
using Shared.Controls;
using Shared;
using Shared.Miscellenous;
using Xheo.Licensing;
using Microsoft.Win32;
using Shared.BaseForms;

namespace QuestionWriter
{
	public class MainForm : BaseForm
    {
        /// <summary>
        /// Appended to resource keys and button text, so with the value Assessment the menus look
        /// up NewAssessment and OpenAssessment, and the toolbar shows New Assessment.
        /// </summary>
        public static string typeOfDocument = "Assessment";
        /// <summary>
        /// Applied to the open dialog in the constructor, replacing the filter set during component
        /// setup.
        /// </summary>
        public static string FileFilter = "Question Writer Files (*.qwf) | *.qwf";
        /// <summary>
        /// Compared with the lowercased extension of a command-line file to decide whether that
        /// file is opened as an existing document.
        /// </summary>
        public static string fileExtension = ".qwf";
        /// <summary>
        /// Passed to the browser process started by the online help command.
        /// </summary>
        public static string HelpPage = @"http://help.example/manual/ ";

        private System.ComponentModel.IContainer components;

        private AdMainMenu adMainMenu1;
        private System.Windows.Forms.MenuItem mnuFile;
        private System.Windows.Forms.MenuItem mnuNew;
        private System.Windows.Forms.MenuItem mnuOpen;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem mnuExit;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.OpenFileDialog qwsOpenFileDialog1;
        private CurrentDocuments currentDocuments1;
        private AdToolBar adToolBar1;
        private Label lblHelp;
        private System.Windows.Forms.OpenFileDialog qwfOpenFileDialog1;
        /// <summary>
        /// The form's own menu, shown while no child document is active.
        /// </summary>
        public Crownwood.Magic.Menus.MenuControl menuControl;
        /// <summary>
        /// The menu currently in the form's controls; OnMdiChildActivate compares against it so the
        /// same menu is not removed and re-added.
        /// </summary>
        public Crownwood.Magic.Menus.MenuControl currentMenuControl;
        private MenuCommand mnuRecentFileSep;
        /// <summary>
        /// Kept as a field so files named on the command line can be opened with it as the sender.
        /// </summary>
        private MenuCommand cmdOpen;
        /// <summary>
        /// The File menu whose recent-file entries are cleared and rebuilt by AddRecentList.
        /// </summary>
        private MenuCommand cmdFile;
        /// <summary>
        /// Set by Main before the form runs; doStartupActions reads it on load and assumes it is
        /// not null.
        /// </summary>
        private string[] inputArguments;
        private ToolBar toolBar1;
        private ToolBar currentToolBar;
        private ImageList imageList1;
        private ToolBarButton toolBarButton1;
        private ToolBarButton toolBarButton2;
        private string externalFileName;

        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.adMainMenu1 = new Shared.Controls.AdMainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuNew = new System.Windows.Forms.MenuItem();
			this.mnuOpen = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.qwfOpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.qwsOpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.currentDocuments1 = new Shared.Controls.CurrentDocuments();
			this.adToolBar1 = new Shared.Controls.AdToolBar();
			this.lblHelp = new System.Windows.Forms.Label();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.SuspendLayout();
			// 
			// adMainMenu1
			// 
			this.adMainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuFile});
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuNew,
																					this.mnuOpen,
																					this.menuItem13,
																					this.menuItem1,
																					this.mnuExit});
			this.mnuFile.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
			this.mnuFile.Text = "&File";
			// 
			// mnuNew
			// 
			this.mnuNew.Index = 0;
			this.mnuNew.MergeOrder = 1;
			this.mnuNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.mnuNew.Text = "&New...";
			this.mnuNew.Click += new System.EventHandler(this.mnuNew_Click);
			// 
			// mnuOpen
			// 
			this.mnuOpen.Index = 1;
			this.mnuOpen.MergeOrder = 2;
			this.mnuOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.mnuOpen.Text = "&Open...";
			this.mnuOpen.Click += new System.EventHandler(this.mnuOpen_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 2;
			this.menuItem13.MergeOrder = 12;
			this.menuItem13.Text = "-";
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			this.menuItem1.MergeOrder = 13;
			this.menuItem1.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 4;
			this.mnuExit.MergeOrder = 14;
			this.mnuExit.Text = "E&xit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// qwfOpenFileDialog1
			// 
			this.qwfOpenFileDialog1.Filter = @"Question Writer Files (*.qwz) | *.qwz";
			// 
			// qwsOpenFileDialog1
			// 
			this.qwsOpenFileDialog1.Filter = "Question Writer Styles (*.qws) | *.qws";
			this.qwsOpenFileDialog1.Title = "Choose a style";
			// 
			// currentDocuments1
			// 
			this.currentDocuments1.Dock = System.Windows.Forms.DockStyle.Right;
			this.currentDocuments1.Location = new System.Drawing.Point(458, 0);
			this.currentDocuments1.Name = "currentDocuments1";
			this.currentDocuments1.Size = new System.Drawing.Size(150, 353);
			this.currentDocuments1.TabIndex = 1;
			this.currentDocuments1.Visible = false;
			// 
			// adToolBar1
			// 
			this.adToolBar1.Divider = false;
			this.adToolBar1.Dock = System.Windows.Forms.DockStyle.Left;
			this.adToolBar1.DropDownArrows = true;
			this.adToolBar1.Location = new System.Drawing.Point(0, 0);
			this.adToolBar1.Name = "adToolBar1";
			this.adToolBar1.ShowToolTips = true;
			this.adToolBar1.Size = new System.Drawing.Size(39, 353);
			this.adToolBar1.TabIndex = 5;
			this.adToolBar1.Visible = false;
			// 
			// lblHelp
			// 
			this.lblHelp.BackColor = System.Drawing.Color.White;
			this.lblHelp.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblHelp.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblHelp.Location = new System.Drawing.Point(39, 249);
			this.lblHelp.Name = "lblHelp";
			this.lblHelp.Size = new System.Drawing.Size(419, 104);
			this.lblHelp.TabIndex = 7;
			this.lblHelp.Text = "Online Help (Dynamic Help)";
			this.lblHelp.Visible = false;
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.toolBarButton1,
																						this.toolBarButton2});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(39, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(419, 54);
			this.toolBar1.TabIndex = 9;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(28, 28);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Text = "New " + typeOfDocument;
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Text = "Open " + typeOfDocument;
			this.toolBarButton1.ImageIndex = 0;
			this.toolBarButton2.ImageIndex = 1;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(608, 353);
			this.Controls.Add(this.lblHelp);
			this.Controls.Add(this.adToolBar1);
			this.Controls.Add(this.currentDocuments1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.IsMdiContainer = true;
			this.Name = "MainForm";
			this.Text = "Question Writer";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new CancelEventHandler(this.MainForm_Closing);
			this.ResumeLayout(false);

		}


		#region Menu Stuff
		/// <summary>
		/// Builds the File and Help menus for the form and fills in the recent-file entries last,
		/// once cmdFile and mnuRecentFileSep exist.
		/// </summary>
		private void InitializeMenu()
		{
			menuControl = new Crownwood.Magic.Menus.MenuControl();
			menuControl.MdiContainer = this;
			menuControl.Dock = DockStyle.Top;
			menuControl.BringToFront();
			this.Refresh();
			cmdFile   = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("File"), Constants.menuIconsList, -1);
			MenuCommand cmdHelp = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Help"));

			MenuCommand cmdAbout = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("About"));
			cmdAbout.Click += new EventHandler(this.cmdAbout_Click);
			MenuCommand cmdManual = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("OnlineHelp"));
			cmdManual.Click += new EventHandler(this.cmdManual_Click);
			cmdManual.Shortcut = Shortcut.F1;

			cmdHelp.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[]{cmdAbout, cmdManual});
			
			menuControl.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] {cmdFile, cmdHelp});

			MenuCommand cmdNew	    = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("New" + typeOfDocument));
			cmdOpen					= new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Open" + typeOfDocument));
			MenuCommand cmdExit		= new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Exit"));
			
			cmdNew.ImageList = Constants.menuIconsList;
			// The cast assumes the icon table holds an int under each key; a missing key yields
			// null and the unboxing throws.
			cmdNew.ImageIndex = (int)Constants.htMenuIcons["New"];
			cmdNew.Shortcut = Shortcut.CtrlN;
			cmdNew.Click += new EventHandler(this.mnuNew_Click);
			cmdOpen.ImageList = Constants.menuIconsList;
			cmdOpen.ImageIndex = (int)Constants.htMenuIcons["Open"];
			cmdOpen.Shortcut = Shortcut.CtrlO;
			cmdOpen.Click += new EventHandler(this.mnuOpen_Click);
			cmdExit.ImageList = Constants.menuIconsList;
			cmdExit.ImageIndex = (int)Constants.htMenuIcons["Exit"];
			cmdExit.Shortcut = Shortcut.CtrlQ;
			cmdExit.Click += new EventHandler(this.mnuExit_Click);
			
			mnuRecentFileSep = new MenuCommand("-");

			// Positions 0 to 4 are New, Open, a separator, the recent-file separator and Exit;
			// recent entries are inserted at index 3, so they sit between the two separators and
			// push mnuRecentFileSep down above Exit.
			cmdFile.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] 
											{cmdNew, cmdOpen, new MenuCommand("-"), mnuRecentFileSep, cmdExit});
			// Also hides the second separator when there are no recent files.
			AddRecentList();
		}
		#endregion

		[STAThread]
		static void Main(string[] arguments) 
		{
			// Returns without showing anything when another instance is already running.
			if (SingleInstanceHandler.IsInstanceAlreadyRunning(typeof(MainForm)))
				return;
            
            ApplicationInitializer appInit = null;
            try
            {
                appInit = new ApplicationInitializer(Constants.strSettingsFilePath);
                Application.EnableVisualStyles();
                Application.DoEvents();
                // Creating either component validates the licence; any failure ends the program
                // quietly before a window appears, and the finally block still finalizes the
                // initializer.
                try
                {
                    QuestionWriterLicense license = new QuestionWriterLicense();
                    MyLicensedComponent licensedComponent = new MyLicensedComponent();
                }
                catch { return; }
                Export.XanderExporter.InitializeCompiler();
                if (Constants.showSplash) 
                {
                    SplashScreen splash = new SplashScreen();
                    // ShowDialog blocks, so startup continues only after the splash screen closes.
                    splash.ShowDialog();
                    splash.Refresh();
                }
                Utilities.DeleteOldCacheFiles();
                Constants.loadingComplete = true;
                MainForm newMainForm = new MainForm();
                // Assigned before Run so that OnLoad can act on the arguments.
                newMainForm.inputArguments = arguments;
                Application.Run(newMainForm);
            }
            catch (Exception e)
            {
                // Once messages are set up, the shared error handler is used and told to exit the
                // program; before that, only a plain message box is possible.
                if (Shared.Miscellenous.Messages.IsInitialized)
                {
                    Shared.Miscellenous.Messages.exitOnException = true;
                    Shared.Miscellenous.Messages.ThrowGeneralError(e);
                }
                else
                {
                    MessageBox.Show(e.Message, "Unhandled Exception");
                }
            }
            finally
            {
                // Runs on every exit path, including the early return after a failed licence
                // check.
                if (appInit != null)
                    appInit.Finalize();
            }
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // With no child open at load, the form's own toolbar and menu are added and recorded
            // as current, so later activations can swap them out.
            if (this.ActiveMdiChild == null)
            {
                this.Controls.Add(this.toolBar1);
                this.Controls.Add(menuControl);
                this.currentMenuControl = this.menuControl;
                this.currentToolBar = this.toolBar1;
            }
            // Runs after the controls are in place, so documents opened here become MDI children
            // of a loaded form.
            doStartupActions();
        }

        bool showDialogs = true;
        public MainForm()
        {
            InitializeComponent();
            this.qwfOpenFileDialog1.Filter = FileFilter;
            this.toolBar1.ButtonClick += new ToolBarButtonClickEventHandler(toolBar1_ButtonClick);
            this.InitializeMenu();
            Text = Constants.productName;
            // Mono raises no MdiChildActivate when a child closes; the child leaving the MDI
            // client stands in for it.
            foreach (Control control in Controls)
                if (control is MdiClient)
                    control.ControlRemoved += delegate { OnMdiChildActivate(EventArgs.Empty); };
        }

        void doStartupActions()
        {
            // The first argument opens a document or style file directly. On academic sites, a
            // second argument starts a scripted publish: the first argument is a -scorm or -html
            // switch, the second is the file and an optional third is a theme. For example, -scorm
            // quiz.qwf mytheme opens quiz.qwf, applies mytheme, publishes to SCORM and exits.
            if (inputArguments.Length >= 1)
            {
                if (File.Exists(inputArguments[0]))
                {
                    loadExternalFileMethod(inputArguments[0]);
                }
            }
            if (Utilities.IsAcademicSite())
            {
                if (inputArguments.Length >= 2)
                {
                    if (File.Exists(inputArguments[1]))
                    {
                        try
                        {
                            // Cleared before loading, so suppressDialog reports true for the whole
                            // scripted run; it is never set back because the program exits
                            // afterwards.
                            showDialogs = false;
                            loadExternalFileMethod(inputArguments[1]);
                            // Relies on the load above having made the new document the active
                            // child; if nothing opened, document is null and the resulting failure is
                            // caught below.
                            SimpleChildForm document = (SimpleChildForm)this.ActiveMdiChild;
                            if (inputArguments.Length >= 3 && File.Exists(inputArguments[2]))
                            {
                                document.switchTheme(inputArguments[2]);
                            }
                            if (inputArguments[0].ToLower().Equals("-scorm"))
                            {
                                document.mnuPublishScorm_Click(null, null);
                            }
                            else if (inputArguments[0].ToLower().Equals("-html"))
                            {
                                document.mnuPublishHtml_Click(null, null);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Exit runs whether or not publishing succeeded, so a scripted run
                            // never leaves the window open. It is posted, because under Mono a
                            // maximized window closed during its load fails to show.
                            BeginInvoke(new EventHandler(mnuExit_Click), new object[] { null, EventArgs.Empty });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only during a command-line publish.
        /// </summary>
        public bool suppressDialog()
        {
            return !showDialogs;
        }
        /// <summary>
        /// Chooses by extension, ignoring case: the document extension opens the file, .qws starts
        /// a new document from that style, and any other extension is ignored.
        /// </summary>
        void loadExternalFileMethod(string filename)
        {
            string extension = Path.GetExtension(filename);
            if (extension.ToLower() ==  fileExtension)
            {
                this.OpenFilePreprocessing(cmdOpen, filename);
                return;
            }
            else if (extension.ToLower() == ".qws")
            {
                NewFilePreprocessing(filename);
                return;
            }
        }

        protected override void OnMdiChildActivate(EventArgs e)
        {
            base.OnMdiChildActivate(e);
            this.SuspendLayout();
            // Keeps exactly one menu and toolbar in the form: a SimpleChildForm's own pair
            // replaces the current pair, and any other active child, or none, restores the form's
            // own pair.
            if (this.ActiveMdiChild is SimpleChildForm)
            {
                SimpleChildForm form = (SimpleChildForm)this.ActiveMdiChild;
                if (form.menuControl == this.currentMenuControl)
                {
                    this.ResumeLayout();
                    return;
                }
                this.Controls.Remove(this.currentToolBar);
                this.Controls.Remove(this.currentMenuControl);
                this.Controls.Add(form.toolBar1);
                this.Controls.Add(form.menuControl);
                this.currentMenuControl = form.menuControl;
                this.currentToolBar = form.toolBar1;
            }
            else
            {               
                this.Controls.Remove(this.currentToolBar);
                this.Controls.Remove(this.currentMenuControl);
                this.Controls.Add(this.toolBar1);
                this.Controls.Add(this.menuControl);
                this.currentMenuControl = this.menuControl;
                this.currentToolBar = this.toolBar1;
            }
            this.ResumeLayout();
            // Focus goes to the newly installed controls and ends on the toolbar.
            this.currentMenuControl.Focus();
            this.currentToolBar.Focus();
        }

        /// <summary>
        /// Requires an active SimpleChildForm; with no active child the call fails.
        /// </summary>
        public void Preview()
        {
            SimpleChildForm form = (SimpleChildForm)this.ActiveMdiChild;
            form.btnPreview_Click(null, null);
        }

		#region Recent Files
		void RemoveFileFromRecentFileList(string fileName)
		{
			// The menu is rebuilt even when the name was absent, so the visible list always
			// matches the stored list.
			if (ProgramSettings.recentFiles.Contains(fileName))
				ProgramSettings.recentFiles.Remove(fileName);
			AddRecentList();
		}
		void AddFileToRecentList(string fileName)
		{
			// Removing first keeps each name only once and moves a reopened file to the top.
			RemoveFileFromRecentFileList(fileName);
			ProgramSettings.recentFiles.Insert(0, fileName);
			AddRecentList();
		}

		/// <summary>
		/// Inserts up to RecentFileCount entries from the stored list into parent, starting at idx,
		/// skips null or empty entries and returns how many it added. Each entry's Tag holds the
		/// full path; ClearRecentList uses it to find the entry, and RecentFile_Click uses it as
		/// the file to open.
		/// </summary>
		public int AddRecentList(MenuCommand parent, int idx)
		{
			ArrayList list = new ArrayList();
			MenuCommand mnu;
            // int.Parse throws if this setting is empty or not a number.
            int count = int.Parse(ProgramSettings.settingsDocument.DocumentElement.SelectSingleNode("RecentFileCount").InnerText);
			for (int i = 0; i < count && i < ProgramSettings.recentFiles.Count; i++)
			{
				if (ProgramSettings.recentFiles[i] != null && ProgramSettings.recentFiles[i].ToString().Length > 0)
				{
					mnu			= new MenuCommand();
                    string fullPath = ProgramSettings.recentFiles[i].ToString();
                    // Numbers start at 1 and carry an ampersand so the digit works as the access
                    // key; they follow the stored index, so a skipped empty entry leaves a gap.
                    string sequenceNumber = String.Format("&{0} ",i + 1);
                    // Paths over 50 characters keep only the text up to the first backslash plus
                    // the file name, so C:\Work\Courses\Term\Week\Assessments\final-quiz.qwf (52
                    // characters) shows as &1 C:\...\final-quiz.qwf.
                    if (fullPath.Length > 50)
                    {
                        mnu.Text = sequenceNumber + fullPath.Substring(0, fullPath.IndexOf(@"\") + 1) + @"...\" + Path.GetFileName(fullPath);
                    }
                    else
                    {
                        mnu.Text = sequenceNumber + fullPath;
                    }
                    mnu.Tag		= ProgramSettings.recentFiles[i].ToString();
					mnu.Click	+= new EventHandler(this.RecentFile_Click);
					list.Add(mnu);
				}
			}
			MenuCommand[] menus = (MenuCommand[])list.ToArray(typeof(MenuCommand));

			foreach (MenuCommand menu in menus)
				parent.MenuCommands.Insert(idx++, menu);

			return menus.Length;
		}

		public void AddRecentList()
		{
			ClearRecentList(cmdFile);
			// The second separator is shown only when at least one entry was inserted at index 3.
			mnuRecentFileSep.Visible = AddRecentList(cmdFile, 3) > 0;
		}

		public void ClearRecentList(MenuCommand parent)
		{
			// Removes every command with a Tag, and only recent-file entries get one here. After a
			// removal, idx steps back because the next command slides into the same slot, while i
			// still counts each original command once.
			int count   = parent.MenuCommands.Count;
			MenuCommand mnu;
			int i		= 0;
			int idx		= 0;

			while (i < count)
			{
				mnu		= parent.MenuCommands[idx];
				if (mnu.Tag != null)
				{
					parent.MenuCommands.Remove(mnu);
					idx--;
				}
				i++;
				idx++;
			}
		}
		#endregion

		#region MenuFile
        private void NewFilePreprocessing(string qwsFileName)
        {
            // Remembered first, so the next New command reuses this style without asking.
            ProgramSettings.lastQwsPath = qwsFileName;

            this.SuspendLayout();
            SimpleChildForm newDocument = new SimpleChildForm();

            // New windows copy the state of the first existing child, or open maximized when there
            // is none.
            FormWindowState windowState = MdiChildren.Length > 0 ? MdiChildren[0].WindowState : FormWindowState.Maximized;
            newDocument.WindowState = windowState;
            newDocument.SimpleView.NodeTreeView.Initialize(null, newDocument.PagePreview);

            NodeShared.SetStyle(newDocument.SimpleView.NodeTreeView, qwsFileName, newDocument.SimpleView.NodeTreeView.StylesNamespaceManager);
            NodeShared.SetUniqueID(newDocument.SimpleView.NodeTreeView.XmlDocument);
            // Marked unsaved because the document exists only in memory.
            newDocument.DocumentSaved = false;

            // Menus are built before the child is attached and shown, so they exist when showing
            // it triggers OnMdiChildActivate.
            newDocument.InitializeMenus(this);
            newDocument.MdiParent = this;
            newDocument.Text = Messages.MessageManager.GetString("Untitled" + typeOfDocument);
            newDocument.Show();

            if (this.MdiChildren.Length > 1)
                this.LayoutMdi(MdiLayout.Cascade);
            this.ResumeLayout();
        }

        private void OpenFilePreprocessing(object sender, string fileName)
        {
            // The file is recorded as recent and as the next Open dialog's start path before
            // opening; if it is missing, OpenFile takes it back out of the list.
            this.AddFileToRecentList(fileName);
            ProgramSettings.lastQwfLoadPath = fileName;

            this.OpenFile(fileName);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        void OpenFile(string fileName)
        {
            try
            {
                // A missing file is dropped from the recent list and reported, and no window is
                // created.
                if (!File.Exists(fileName))
                {
                    RemoveFileFromRecentFileList(fileName);
                    MessageBox.Show(Messages.MessageManager.GetString("FileNotFound"), Messages.MessageManager.GetString("FileNotFoundTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // A file already open in a window is focused instead of loaded again; paths are
                // compared as exact strings.
                foreach (Form form in this.MdiChildren)
                {
                    if (form is SimpleChildForm && (((SimpleChildForm)form).SimpleView.NodeTreeView.FilePath == fileName))
                    {
                        form.Focus(); return;
                    }
                }
                this.SuspendLayout();
                this.Cursor = Cursors.WaitCursor;
                SimpleChildForm newDocument = new SimpleChildForm();
                FormWindowState windowState = MdiChildren.Length > 0 ? MdiChildren[0].WindowState : FormWindowState.Maximized;
                newDocument.WindowState = windowState;
                newDocument.SimpleView.NodeTreeView.Initialize(fileName, newDocument.PagePreview);

                FileStructureUpdater fileUpdater = new FileStructureUpdater(newDocument.SimpleView.NodeTreeView, StructureUpdateType.UpdateAll);
                // When the file's structure needs updating, StructureUpdater.Update decides, with
                // this form as owner, whether to continue; false disposes the new document before
                // it is shown and stops.
                if (fileUpdater.RequiresUpdate())
                {
                    StructureUpdater updater = new StructureUpdater(fileUpdater);
                    bool shouldContinue = updater.Update(this);
                    if (!shouldContinue)
                    {
                        newDocument.Dispose();
                        return;
                    }
                }
                // The XSL path update runs for every opened file; if it fails, the document is
                // disposed and nothing opens.
                if (!fileUpdater.UpdateFileStructure(StructureUpdateType.UpdateXslPaths))
                {
                    newDocument.Dispose();
                    return;
                }
                newDocument.InitializeMenus(this);                                
                // Marked saved because the content matches the file on disk.
                newDocument.DocumentSaved = true;
                newDocument.MdiParent = this;
                // The title is the text after the last backslash, for example final-quiz.qwf for
                // C:\Work\final-quiz.qwf.
                newDocument.Text = fileName.Substring(fileName.LastIndexOf(@"\") + 1);
                newDocument.Show();
                if (this.MdiChildren.Length > 1)
                    this.LayoutMdi(MdiLayout.Cascade);
                newDocument.BringToFront();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
                this.ResumeLayout();
            }
        }
		
		public void RecentFile_Click(object sender, EventArgs e)
		{
			string fileName = ((MenuCommand)sender).Tag.ToString();
			// Only an existing file moves to the top; a missing one is left for OpenFile to remove
			// and report.
			if (File.Exists(fileName))
			{
				AddFileToRecentList(fileName);
			}
			this.OpenFile(fileName);
		}
		
        public void mnuOpen_Click(object sender, EventArgs e) 
		{
			try
			{
                // Starts the dialog at the last opened document path.
                qwfOpenFileDialog1.FileName = ProgramSettings.lastQwfLoadPath;
                DialogResult result = qwfOpenFileDialog1.ShowDialog();

				if(result == DialogResult.OK)
				{
					this.OpenFilePreprocessing(sender, qwfOpenFileDialog1.FileName);
				}
			}
			catch (Exception ex)
			{
				Messages.ThrowGeneralError(ex);
			}
		}

        public void mnuNew_Click(object sender, EventArgs e) 
	    {
			try
			{
                // Once a style has been chosen, later New commands reuse it silently; the style
                // dialog appears only when the remembered path no longer exists.
                if (File.Exists(ProgramSettings.lastQwsPath))
                {
                    NewFilePreprocessing(ProgramSettings.lastQwsPath);
                }
                else
                {
                    qwsOpenFileDialog1.FileName = ProgramSettings.lastQwsPath;
                    DialogResult result = qwsOpenFileDialog1.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        this.NewFilePreprocessing(qwsOpenFileDialog1.FileName);
                    }
                }
			}
			catch (Exception ex)
			{
				Messages.ThrowGeneralError(ex);
			}
		}

        public void mnuExit_Click(object sender, EventArgs e) 
        {
                // Closing the main window ends the program; Mono's Application.Exit holds its form
                // list while MainForm_Closing waits for finalizers, and a closed form's finalizer
                // waits for that list.
                Close();
        }

        public void cmdAbout_Click(object sender, EventArgs e) 
        {
            About about = new About();
            about.ShowDialog();
        }

        public void cmdManual_Click(object sender, EventArgs e) 
        {
            try
            {
                Process.Start("iexplore.exe", HelpPage);
            }
            catch(Exception ex)
            {
                Messages.ThrowGeneralError(ex);
            }
        }
        
        protected void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Button positions follow the order they were added: 0 is New and 1 is Open, and any
            // other index does nothing.
            switch (toolBar1.Buttons.IndexOf(e.Button))
            {
                case 0:
                    this.mnuNew_Click(sender, e);
                    break;
                case 1:
                    this.mnuOpen_Click(sender, e);
                    break;
            }
        }

        private void MainForm_Closing(object sender, CancelEventArgs e)
		{
			// Errors are reported but the close goes ahead, since e.Cancel is never set.
			try
			{
				ProgramSettings.SaveSettings();
				Utilities.DeleteTempFiles();		
			}
			catch(Exception ex)
			{
				Messages.ThrowGeneralError(ex);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
				components.Dispose();
			
			base.Dispose( disposing );

		}

        public override String ToString()
        {
            this.Preview();
            return base.ToString();
        }
		#endregion
	}
}
