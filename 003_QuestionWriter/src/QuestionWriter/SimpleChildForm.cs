/*
 * Hosts one quiz document in an MDI child window, with the tree editor (SimpleView) docked left, a
 * splitter, and a Shockwave Flash page preview filling the rest. After construction, the parent
 * form calls InitializeMenus to build the menu bar on itself. OnActivated then refreshes the
 * shared recent-file list and loads the preview movie. Save, publish and theme actions all read
 * and write the tree view's XmlDocument and FilePath, and every publish first forces a save
 * through CheckSave. The asynchronous exports report back through parameterless callbacks that
 * offer to open the output folder, and closing prompts for unsaved changes before OnClosed removes
 * the menu and toolbar from the parent.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;
using System.Xml;
using System.Threading;
using Shared;
using Shared.BaseForms;
using Shared.Controls;
using Shared.Miscellenous;
using Shared.Globalization;
using Export;

namespace QuestionWriter
{
	/// <summary>
	/// MDI child editor for one document. Besides its controls, it tracks whether the document has
	/// a path (docSaved), the preview split ratio, and the suffix shared between a SCORM publish
	/// and its callback. Its Crownwood menu control lives on the MDI parent: InitializeMenus adds
	/// it and OnClosed removes it.
	/// </summary>
	public class SimpleChildForm : BaseForm
	{
		/// <summary>
		/// Becomes true only when a save dialog is confirmed in InitialSave or Save As; while
		/// false, every save or publish asks for a path first.
		/// </summary>
		private bool docSaved = false;
		/// <summary>
		/// Guards OnActivated so the tooltip setup runs once per form rather than on every
		/// activation.
		/// </summary>
		private bool initializedToolTip = false;

		private Shared.Controls.SimpleView simpleView1;
		private Shared.Controls.AdMainMenu adMainMenu1;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuSave;
		private System.Windows.Forms.MenuItem mnuSaveAs;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem mnuPublishSettings;
		private System.Windows.Forms.MenuItem btnPublish;
		private System.Windows.Forms.MenuItem mnuUseAlternateStyle;
		private System.Windows.Forms.MenuItem mnuClose;
		private System.Windows.Forms.OpenFileDialog qwsOpenFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MenuItem mnuExportAsStyle;
		private System.Windows.Forms.SaveFileDialog qwsSaveFileDialog1;
		private System.Windows.Forms.MenuItem mnuEdit;
		private System.Windows.Forms.MenuItem btnCut;
		private System.Windows.Forms.MenuItem btnCopy;
		private System.Windows.Forms.MenuItem btnPaste;
		private System.Windows.Forms.MenuItem menuItem8;
		/// <summary>
		/// Created with the form and hidden in the constructor; the tree view reports compile
		/// status to it and every asynchronous publish receives it, so one instance serves all
		/// exports of this document.
		/// </summary>
		private CompilationForm frmCompilationProgress = new CompilationForm();
		private System.Windows.Forms.SaveFileDialog swfSaveDialog;
		private System.Windows.Forms.Splitter splitter;
		private Shared.Controls.PagePreviewControl pnlPreview;
		public Crownwood.Magic.Menus.MenuControl menuControl;
		/// <summary>
		/// Share of the form width given to the preview panel; starts at two thirds and is
		/// recomputed whenever the splitter moves.
		/// </summary>
		private float previewRatio;
		/// <summary>
		/// Kept as a field because OnSizeChanged reads its Checked state; it stays null until
		/// InitializeMenus runs.
		/// </summary>
		private Crownwood.Magic.Menus.MenuCommand mnuViewCompileStatus;
		/// <summary>
		/// Marks where recent-file entries go in the File menu; it is shown only when AddRecentList
		/// reports at least one entry added.
		/// </summary>
		private Crownwood.Magic.Menus.MenuCommand mnuRecentFileSep;
		/// <summary>
		/// Position of mnuRecentFileSep within cmdFile, set in InitializeMenus and passed to
		/// AddRecentList as the insertion point.
		/// </summary>
		private int recentFileSepIndex = 0;
		private Crownwood.Magic.Menus.MenuCommand cmdFile;
		private MainForm mainForm;
		public System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.ToolBarButton toolBarButton6;
		private System.Windows.Forms.ToolBarButton toolBarButton7;
		private System.Windows.Forms.ToolBarButton toolBarButton8;
		private System.Windows.Forms.ToolBarButton toolBarButton9;
		private System.Windows.Forms.ToolBarButton toolBarButton10;
		private System.Windows.Forms.ToolBarButton toolBarButton11;
		private System.Windows.Forms.ToolBarButton toolBarButton12;
		private System.Windows.Forms.ToolBarButton toolBarButton13;
		private System.Windows.Forms.ToolBarButton toolBarButton14;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Suffix for the SCORM output folder and zip name, set by the publish handler before
		/// starting and read later by ScormPublishComplete, which takes no parameters of its own.
		/// </summary>
		private string fileNameAddendum = "";

		/// <summary>
		/// Parallel arrays: one index picks a node type name, its menu caption and the ID passed to
		/// AddNode, so all three must stay aligned and of equal length (eight each).
		/// </summary>
		private string[] questionNames = {"QEMultipleChoiceQuestion","QEMultipleResponseQuestion","QEFIBQuestion","QESequencingQuestion","QEMatchingQuestion","QETrueFalseQuestion","QEPartialCreditQuestion", "QEEssayQuestion"};
		private string[] questionDescriptions = {"Multiple Choice","Multiple Response","Fill In The Blank","Sequencing","Matching", "True / False", "Partial Credit", "Essay"};
		private string[] questionNumbers = {"45","46","42","44","43","47","48","49"};
		/// <summary>
		/// Runs designer setup, then wires the toolbar click handler, which InitializeComponent
		/// does not. The compile progress form starts hidden and is registered as the tree view's
		/// status handler. The preview width is seeded from the ratio, so a form 688 pixels wide
		/// gets (int)(688 * 2/3) = 458.
		/// </summary>
		public SimpleChildForm()
		{
			InitializeComponent();

			// Replaces the designer's filter with the program-wide one from MainForm.
			this.saveFileDialog1.Filter = MainForm.FileFilter;
			this.toolBar1.ButtonClick+=new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);

			frmCompilationProgress.Visible = false;
			this.simpleView1.NodeTreeView.CompilationStatusHandler = frmCompilationProgress;

			previewRatio = 2f/3f;
			this.pnlPreview.Width = (int) (this.Width * this.previewRatio);
		}

		/// <summary>
		/// Builds this child's menu bar on the MDI parent. It must run after construction and
		/// before the form is activated, because OnActivated and the save paths use mainForm,
		/// cmdFile and mnuRecentFileSep, which are set here. Commands are created first, then given
		/// text, icons, shortcuts and handlers, and finally grouped into File, Edit, View, Publish,
		/// Theme and Help.
		/// </summary>
		public void InitializeMenus(MainForm mainForm)
		{
			this.mainForm = mainForm;
			menuControl = new Crownwood.Magic.Menus.MenuControl();
			menuControl.MdiContainer = mainForm;
			menuControl.Dock = DockStyle.Top;
			menuControl.BringToFront();
			mainForm.Controls.Add(menuControl);

			#region Menu Item Variable Initialization
			#region File Menu
			cmdFile = new Crownwood.Magic.Menus.MenuCommand(); // File
			Crownwood.Magic.Menus.MenuCommand cmdSave = new Crownwood.Magic.Menus.MenuCommand(); // File|Save
			Crownwood.Magic.Menus.MenuCommand cmdSaveAs = new Crownwood.Magic.Menus.MenuCommand(); // File|Save As
			Crownwood.Magic.Menus.MenuCommand cmdBar4 = new Crownwood.Magic.Menus.MenuCommand(); // File|Bar4
			Crownwood.Magic.Menus.MenuCommand cmdPublish = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Publish")); // File|Publish
			cmdPublish.Shortcut = Shortcut.F5;
			Crownwood.Magic.Menus.MenuCommand cmdPublishSettings = new Crownwood.Magic.Menus.MenuCommand(); // File|Publish Settings
			Crownwood.Magic.Menus.MenuCommand cmdBar1 = new Crownwood.Magic.Menus.MenuCommand(); // File|Bar1
			Crownwood.Magic.Menus.MenuCommand cmdUseAlternateStyle = new Crownwood.Magic.Menus.MenuCommand(); // File|Use Alternate Style
			Crownwood.Magic.Menus.MenuCommand cmdBar3 = new Crownwood.Magic.Menus.MenuCommand(); // File|Bar3
			Crownwood.Magic.Menus.MenuCommand cmdClose = new Crownwood.Magic.Menus.MenuCommand(); // File|Close
			Crownwood.Magic.Menus.MenuCommand cmdBar5 = new Crownwood.Magic.Menus.MenuCommand();
			#endregion

			#region Edit Menu
			Crownwood.Magic.Menus.MenuCommand cmdEdit = new Crownwood.Magic.Menus.MenuCommand();
			Crownwood.Magic.Menus.MenuCommand cmdCut = new Crownwood.Magic.Menus.MenuCommand();
			Crownwood.Magic.Menus.MenuCommand cmdCopy = new Crownwood.Magic.Menus.MenuCommand();
			Crownwood.Magic.Menus.MenuCommand cmdPaste = new Crownwood.Magic.Menus.MenuCommand();
			#endregion

			#region View Menu
			Crownwood.Magic.Menus.MenuCommand cmdView = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("View")); // View
			Crownwood.Magic.Menus.MenuCommand cmdViewPreviewPanel = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("PreviewPanel"));
			// The preview panel is visible at start, so its toggle begins checked;
			// mnuViewPreviewPanel_Click flips this state together with the panel and splitter.
			cmdViewPreviewPanel.Checked = true;
			cmdViewPreviewPanel.Click += new System.EventHandler(this.mnuViewPreviewPanel_Click);
			cmdViewPreviewPanel.Shortcut = Shortcut.F6;
			mnuViewCompileStatus = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("PreviewCompliePanel"));
			mnuViewCompileStatus.Checked = false;
			mnuViewCompileStatus.Click += new System.EventHandler(this.mnuViewCompileStatus_Click);
			// Hidden and unchecked by default, so the compile status window stays closed unless
			// this command is made visible and toggled.
			mnuViewCompileStatus.Visible = false;

			// note that separators are done differently here
			cmdView.MenuCommands.AddRange( new Crownwood.Magic.Menus.MenuCommand[] { cmdViewPreviewPanel, mnuViewCompileStatus } );
			#endregion

			#region Utility Menu
			Crownwood.Magic.Menus.MenuCommand cmdPublishHTML = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Publish")); // Publish
			Crownwood.Magic.Menus.MenuCommand cmdTheme = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Theme")); // Theme
			Crownwood.Magic.Menus.MenuCommand cmdDelete = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Delete"));
			cmdDelete.ImageList = Constants.menuIconsList;
			// Icon indexes are looked up by key in Constants.htMenuIcons; a key absent from the
			// table makes the int conversion throw, so each key used here must exist there.
			cmdDelete.ImageIndex = (int) Constants.htMenuIcons["Delete"];
			cmdDelete.Click+=new EventHandler(mnuDelete_Click);
			#endregion

			Crownwood.Magic.Menus.MenuCommand cmdNew = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("New" + MainForm.typeOfDocument)); // File|New
			Crownwood.Magic.Menus.MenuCommand cmdOpen = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Open" + MainForm.typeOfDocument)); // File|Open
			cmdNew.ImageList = Constants.menuIconsList;
			cmdNew.ImageIndex = (int) Constants.htMenuIcons["New"];
			cmdNew.Shortcut = Shortcut.CtrlN;
			// New and Exit go straight to the parent form's handlers, while Open goes through
			// cmdOpen_Click, which forwards to the parent as well.
			cmdNew.Click += new EventHandler(mainForm.mnuNew_Click);
			cmdOpen.ImageList = Constants.menuIconsList;
			cmdOpen.ImageIndex = (int) Constants.htMenuIcons["Open"];
			cmdOpen.Shortcut = Shortcut.CtrlO;
			cmdOpen.Click += new EventHandler(this.cmdOpen_Click);

			Crownwood.Magic.Menus.MenuCommand cmdExit = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Exit")); // File|Exit
			cmdExit.ImageList = Constants.menuIconsList;
			cmdExit.ImageIndex = (int) Constants.htMenuIcons["Exit"];
			cmdExit.Shortcut = Shortcut.CtrlQ;
			cmdExit.Click += new EventHandler(mainForm.mnuExit_Click);

			mnuRecentFileSep = new Crownwood.Magic.Menus.MenuCommand("-");

			// Help Menu
			Crownwood.Magic.Menus.MenuCommand cmdHelp = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("Help")); // Help

			Crownwood.Magic.Menus.MenuCommand cmdHelpAbout = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("About")); // Help|About
			cmdHelpAbout.Click += new EventHandler(mainForm.cmdAbout_Click);
			Crownwood.Magic.Menus.MenuCommand cmdHelpHelpSystem = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("OnlineHelp")); // Help|Help System
			cmdHelpHelpSystem.Click += new EventHandler(mainForm.cmdManual_Click);
			cmdHelpHelpSystem.Shortcut = Shortcut.F1;

			#endregion

			#region Menu Control Menu Item Assignment
			// Sub Commands
			cmdHelp.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] { cmdHelpAbout, cmdHelpHelpSystem } );


			// cmdFile Commands
			cmdFile.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] { 
																					   cmdNew, 
																					   cmdOpen,
																					   cmdClose,
																					   new Crownwood.Magic.Menus.MenuCommand("-"),
																					   cmdSave,
																					   cmdSaveAs,
																					   cmdBar4,
																					   cmdPublish,
					                                                                   mnuRecentFileSep,
																					   cmdExit } );
			cmdFile.Text = Messages.MenusManager.GetString("File");

			// Read after the File items are added: New, Open, Close, a separator, Save, Save As,
			// cmdBar4 and Publish come before it, so the index is 8 and recent files are inserted
			// from there.
			recentFileSepIndex = cmdFile.MenuCommands.IndexOf(mnuRecentFileSep);

			// cmdSave Commands
			cmdSave.Text = Messages.MenusManager.GetString("Save");
			cmdSave.ImageList = Constants.menuIconsList;
			cmdSave.ImageIndex = (int) Constants.htMenuIcons["Save"];
			cmdSaveAs.Text = Messages.MenusManager.GetString("SaveAs");
			cmdSaveAs.ImageList = Constants.menuIconsList;
			cmdSaveAs.ImageIndex = (int) Constants.htMenuIcons["SaveAs"];

			cmdSave.Click += new System.EventHandler(this.mnuSave_Click);
			cmdSave.Shortcut = Shortcut.CtrlS;
			cmdSaveAs.Click += new EventHandler(this.mnuSaveAs_Click);
			cmdSaveAs.Shortcut = Shortcut.CtrlShiftS;

			// cmdBar4 Commands
			cmdBar4.Text = "-";

			// cmdPublishSettings Commands
			cmdPublishSettings.Text = Messages.MenusManager.GetString("PublishSettings");
			cmdPublish.Shortcut = Shortcut.F5;

			cmdPublish.Text = Messages.MenusManager.GetString("Publish");
			cmdPublish.Click += new EventHandler(this.btnPublish_Click);
			// Hidden from the File menu; when triggered, it runs btnPublish_Click, which previews
			// rather than exports.
			cmdPublish.Visible = false;

			// cmdBar1 Commands
			cmdBar1.Text = "-";

			// mnuUseAlternateStyle menu item
			cmdUseAlternateStyle.Text = Messages.MenusManager.GetString("ChangeTheme");
			cmdUseAlternateStyle.Click += new System.EventHandler(this.mnuUseAlternateStyle_Click);

			cmdBar3.Text = "-";
			
			cmdClose.Text = Messages.MenusManager.GetString("Close");
			cmdClose.Click += new EventHandler(this.mnuClose_Click);
			cmdClose.ImageList = Constants.menuIconsList;
			cmdClose.ImageIndex = (int) Constants.htMenuIcons["Close"];
			cmdClose.Shortcut = Shortcut.CtrlW;

			cmdBar5.Text = "-";

			// cmdPublish Commands
			Crownwood.Magic.Menus.MenuCommand cmdPublishWeb = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("PublishWeb")); // Publish|HTML
			Crownwood.Magic.Menus.MenuCommand cmdPublishScorm = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("PublishScorm")); // Publish|SCORM
			Crownwood.Magic.Menus.MenuCommand cmdPublishSumTotal = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("PublishSumTotal")); // Publish|SumTotal SCORM
			Crownwood.Magic.Menus.MenuCommand cmdPublishQMPerception = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("PublishQuestionmark")); // Publish|Questionmark
			Crownwood.Magic.Menus.MenuCommand cmdExportQTI = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("ExportQti")); // Publish|QTI
			Crownwood.Magic.Menus.MenuCommand cmdExportQTI2 = new Crownwood.Magic.Menus.MenuCommand(Messages.MenusManager.GetString("ExportQti2")); // Publish|QTI 2

			cmdPublishWeb.Click += new EventHandler(this.mnuPublishHtml_Click);
			cmdPublishWeb.Shortcut = Shortcut.ShiftF12;
			cmdPublishScorm.Click += new EventHandler(this.mnuPublishScorm_Click);
			cmdPublishScorm.Shortcut = Shortcut.ShiftF11;
			cmdPublishSumTotal.Click += new EventHandler(this.mnuPublishSumTotal_Click);
			cmdPublishSumTotal.Shortcut = Shortcut.ShiftF10;
			cmdPublishQMPerception.Click += new EventHandler(this.mnuPublishQMPerception_Click);
			cmdPublishQMPerception.Shortcut = Shortcut.ShiftF9;
			cmdExportQTI.Click += new EventHandler(this.mnuExportQTI_Click);
			cmdExportQTI.Shortcut = Shortcut.ShiftF8;
			cmdExportQTI2.Click += new EventHandler(this.mnuExportQTI2_Click);

			// Add the top level menus to the base menu control.
			menuControl.MenuCommands.AddRange( new Crownwood.Magic.Menus.MenuCommand[] {cmdFile,  
																							cmdEdit,
																							cmdView, 
																							cmdPublishHTML,
																							cmdTheme, 
					                                                                        cmdHelp} );

			// mnuExportAsStyle menu item
			Crownwood.Magic.Menus.MenuCommand cmdExportAsStyle = new Crownwood.Magic.Menus.MenuCommand();
			cmdExportAsStyle.Text = Messages.MenusManager.GetString("ExportAsStyle");
			cmdExportAsStyle.Click += new System.EventHandler(this.mnuExportAsStyle_Click);
			cmdExportAsStyle.ImageList = Constants.menuIconsList; 
			cmdExportAsStyle.ImageIndex = (int) Constants.htMenuIcons["Export"]; 
	
			// Add commands to cmdPublishHTML
			cmdPublishHTML.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] {cmdPublishWeb, cmdPublishScorm, cmdPublishSumTotal, cmdPublishQMPerception,
																							  cmdExportQTI, cmdExportQTI2}); 
			
			// Add commands to cmdEdit 
			cmdEdit.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] {cmdCut, cmdCopy, cmdPaste, cmdDelete});

			cmdEdit.Text = Messages.MenusManager.GetString("Edit");
			
			cmdCut.Shortcut = Shortcut.CtrlX;
			cmdCut.Text = Messages.MenusManager.GetString("Cut");
			cmdCut.Click += new System.EventHandler(this.btnCut_Click);
			cmdCut.ImageList = Constants.menuIconsList; 
			cmdCut.ImageIndex = (int) Constants.htMenuIcons["Cut"]; 

			cmdCopy.Shortcut = Shortcut.CtrlC;
			cmdCopy.Text = Messages.MenusManager.GetString("Copy");
			cmdCopy.Click += new System.EventHandler(this.btnCopy_Click);
			cmdCopy.ImageList = Constants.menuIconsList; 
			cmdCopy.ImageIndex = (int) Constants.htMenuIcons["Copy"]; 

			cmdPaste.Shortcut = Shortcut.CtrlV;
			cmdPaste.Text = Messages.MenusManager.GetString("Paste");
			cmdPaste.Click += new EventHandler(this.btnPaste_Click);
			cmdPaste.ImageList = Constants.menuIconsList; 
			cmdPaste.ImageIndex = (int) Constants.htMenuIcons["Paste"]; 

			
			// Add commands to cmdTheme
			cmdTheme.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] {cmdUseAlternateStyle, cmdExportAsStyle});
			#endregion	

			#region Toolbar Initialization
			toolBar1.Dock = DockStyle.Top;
			toolBar1.BringToFront();
			toolBar1.Top = 30;
			#endregion
		}

		#region Event Handlers
		/// <summary>
		/// Stores the preview's new share of the width; with the designer sizes, a 376-pixel
		/// preview in a 688-pixel form gives about 0.55.
		/// </summary>
		private void splitter_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			previewRatio = (float) this.pnlPreview.Width / this.Width;
		}

		#region Generic Properties
		public SimpleView SimpleView 
		{
			get 
			{
				return this.simpleView1;
			}
		}

		/// <summary>
		/// Mirrors docSaved. Setting it true makes InitialSave skip the path prompt, so it should
		/// only be true once the tree view's FilePath points to a real file.
		/// </summary>
		public bool DocumentSaved
		{
			get
			{
				return docSaved;
			}
			set
			{
				docSaved = value;
			}
		}
		#endregion

		/// <summary>
		/// Blocks the calling thread, waking every 100 ms, until pnlPreview exists; once
		/// InitializeComponent has run, it returns at once.
		/// </summary>
		public IPagePreview PagePreview
		{
			get
			{
				while (this.pnlPreview == null) 
				{
					System.Threading.Thread.CurrentThread.Join(100);
				}
				return pnlPreview;
			}
		}
		#endregion

		#region Windows Form Designer generated code
		
		/// <summary>
		/// Disposes designer components such as imageList1 and the compile status form only on an
		/// explicit dispose, then defers to the base form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
					components.Dispose();
				frmCompilationProgress.Dispose();
			}
			base.Dispose( disposing );
		}

		#region InitializeComponent
		/// <summary>
		/// Designer layout: the tree editor docked left, an 8-pixel splitter and the preview
		/// filling the rest, plus MenuItem-based menus, the file dialogs, and a six-button toolbar
		/// whose images come from the form's resources. Controls are added in reverse docking order
		/// so the Fill panel takes whatever space the left-docked tree and splitter leave.
		/// </summary>
		private void InitializeComponent()
		{
			this.simpleView1 = new Shared.Controls.SimpleView();
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SimpleChildForm));
			this.adMainMenu1 = new Shared.Controls.AdMainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuSave = new System.Windows.Forms.MenuItem();
			this.mnuSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuPublishSettings = new System.Windows.Forms.MenuItem();
			this.btnPublish = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnuUseAlternateStyle = new System.Windows.Forms.MenuItem();
			this.mnuExportAsStyle = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mnuClose = new System.Windows.Forms.MenuItem();
			this.mnuEdit = new System.Windows.Forms.MenuItem();
			this.btnCut = new System.Windows.Forms.MenuItem();
			this.btnCopy = new System.Windows.Forms.MenuItem();
			this.btnPaste = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.qwsOpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.qwsSaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.swfSaveDialog = new System.Windows.Forms.SaveFileDialog();
			this.splitter = new System.Windows.Forms.Splitter();
			this.pnlPreview = new Shared.Controls.PagePreviewControl();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton7 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton8 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton9 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton10 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton11 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton12 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton13 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton14 = new System.Windows.Forms.ToolBarButton();
			this.pnlPreview.SuspendLayout();
			this.SuspendLayout();
			// 
			// simpleView1
			// 
			this.simpleView1.Dock = System.Windows.Forms.DockStyle.Left;
			this.simpleView1.Location = new System.Drawing.Point(0, 0);
			this.simpleView1.Name = "simpleView1";
			this.simpleView1.Size = new System.Drawing.Size(304, 422);
			this.simpleView1.TabIndex = 0;
			// 
			// MainMenu
			// 
			this.adMainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuFile,
				this.mnuEdit});
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuSave,
				this.mnuSaveAs,
				this.menuItem1,
				this.mnuPublishSettings,
				this.btnPublish,
				this.menuItem4,
				this.mnuUseAlternateStyle,
				this.mnuExportAsStyle,
				this.menuItem6,
				this.mnuClose});
			this.mnuFile.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
			this.mnuFile.Text = "&File";
			// 
			// mnuSave
			// 
			this.mnuSave.Index = 0;
			this.mnuSave.MergeOrder = 3;
			this.mnuSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.mnuSave.Text = "&Save";
			// 
			// mnuSaveAs
			// 
			this.mnuSaveAs.Index = 1;
			this.mnuSaveAs.MergeOrder = 4;
			this.mnuSaveAs.Text = "Save &As...";
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.MergeOrder = 5;
			this.menuItem1.Text = "-";
			// 
			// mnuPublishSettings
			// 
			this.mnuPublishSettings.Index = 3;
			this.mnuPublishSettings.MergeOrder = 6;
			this.mnuPublishSettings.Text = "Publish Settings";
			// 
			// btnPublish
			// 
			this.btnPublish.Index = 4;
			this.btnPublish.MergeOrder = 7;
			this.btnPublish.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.btnPublish.Text = "Publish";
			this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 5;
			this.menuItem4.MergeOrder = 8;
			this.menuItem4.Text = "-";
			// 
			// mnuUseAlternateStyle
			// 
			this.mnuUseAlternateStyle.Index = 6;
			this.mnuUseAlternateStyle.MergeOrder = 9;
			this.mnuUseAlternateStyle.Text = "Use Alternate Style...";
			this.mnuUseAlternateStyle.Click += new System.EventHandler(this.mnuUseAlternateStyle_Click);
			// 
			// mnuExportAsStyle
			// 
			this.mnuExportAsStyle.Index = 7;
			this.mnuExportAsStyle.MergeOrder = 10;
			this.mnuExportAsStyle.Text = "Export as Style...";
			this.mnuExportAsStyle.Click += new System.EventHandler(this.mnuExportAsStyle_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 8;
			this.menuItem6.MergeOrder = 10;
			this.menuItem6.Text = "-";
			// 
			// mnuClose
			// 
			this.mnuClose.Index = 9;
			this.mnuClose.MergeOrder = 11;
			this.mnuClose.Text = "&Close";
			this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
			// 
			// mnuEdit
			// 
			this.mnuEdit.Index = 1;
			this.mnuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.btnCut,
				this.btnCopy,
				this.btnPaste,
				this.menuItem8});
			this.mnuEdit.Text = "&Edit";
			// 
			// btnCut
			// 
			this.btnCut.Index = 0;
			this.btnCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.btnCut.Text = "Cut";
			this.btnCut.Click += new System.EventHandler(this.btnCut_Click);
			// 
			// btnCopy
			// 
			this.btnCopy.Index = 1;
			this.btnCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.btnCopy.Text = "Copy";
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// btnPaste
			// 
			this.btnPaste.Index = 2;
			this.btnPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.btnPaste.Text = "Paste";
			this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 3;
			this.menuItem8.Text = "-";
			// 
			// qwsOpenFileDialog1
			// 
			this.qwsOpenFileDialog1.Filter = "Question Writer Themes (*.qws) | *.qws";
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.Filter = "Question Writer Files (*.qwf) | *.qwf";
			// 
			// qwsSaveFileDialog1
			// 
			this.qwsSaveFileDialog1.Filter = "Question Writer Styles (*.qws) | *.qws";
			// 
			// swfSaveDialog
			// 
			this.swfSaveDialog.Filter = "Flash files (*.swf) | *.swf";
			this.swfSaveDialog.Title = "Choose destination SWF file";
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(304, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(8, 422);
			this.splitter.TabIndex = 1;
			this.splitter.TabStop = false;
			this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
			// 
			// pnlPreview
			// 
			this.pnlPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPreview.Location = new System.Drawing.Point(312, 0);
			this.pnlPreview.Name = "pnlPreview";
			this.pnlPreview.Size = new System.Drawing.Size(376, 422);
			this.pnlPreview.TabIndex = 2;
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
				this.toolBarButton1,
				this.toolBarButton2,
				this.toolBarButton3,
				this.toolBarButton4,
				this.toolBarButton5,
				this.toolBarButton6});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(678, 102);
			this.toolBar1.TabIndex = 1;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(28, 28);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.ImageIndex = 0;
			this.toolBarButton2.ImageIndex = 1;
			this.toolBarButton3.ImageIndex = 10;
			this.toolBarButton1.Text = "New " + MainForm.typeOfDocument;
			this.toolBarButton2.Text = "Open " + MainForm.typeOfDocument;
			this.toolBarButton3.Text = "Save " + MainForm.typeOfDocument;
			this.toolBarButton4.ImageIndex = 8;
			this.toolBarButton4.Text = "Properties";
			this.toolBarButton5.ImageIndex = 9;
			this.toolBarButton5.Text = "Preview";
			this.toolBarButton6.ImageIndex = 11;
			this.toolBarButton6.Text = "Switch Theme";
			// 
			// SimpleChildForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(688, 422);
			this.Controls.Add(this.pnlPreview);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.simpleView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.MinimizeBox = true;
			this.Name = "SimpleChildForm";
			this.Text = "SimpleChildForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SimpleChildForm_Closing);
			this.Load += new System.EventHandler(this.SimpleChildForm_Load);
			this.pnlPreview.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		/// <summary>
		/// Fills the tree from the document already loaded into the tree view, seeds default
		/// properties on the first question-level node, then expands and selects the root so the
		/// editor opens on it.
		/// </summary>
		private void SimpleChildForm_Load(object sender, System.EventArgs e)
		{
			// Send original node tree view load the nodes do load	
			NodeShared.LoadNodesFromXmlDocument(simpleView1.NodeTreeView, simpleView1.NodeTreeView.XmlDocument);

			// In case of a brand new document must add initial values to the node. This is also done in node.upgradeFromPreviousVersion but will not exectut on a new document
			string XPath = "Structure/Node/Nodes/Node";
			// SelectSingleNode returns only the first match under the document element, so only
			// that node gets seeded here.
			XmlNode firstNode = simpleView1.NodeTreeView.XmlDocument.DocumentElement.SelectSingleNode(XPath);
			NodeShared.AddIndividualPropertiesInitialValues(firstNode);
			
			// Assumes the load produced at least one node; an empty tree makes Nodes[0] throw.
			simpleView1.NodeTreeView.Nodes[0].Expand();
			simpleView1.NodeTreeView.SelectedNode = simpleView1.NodeTreeView.Nodes[0];		
		}

		private void mnuClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Asks only when the tree reports changes, and never in a scripted run, which leaves the file
		/// as it was. Yes saves, prompting for a path if the document never had one, and keeps the form
		/// open when that save is cancelled or fails; No closes without saving; Cancel keeps the form
		/// open.
		/// </summary>
		private void SimpleChildForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (simpleView1.NodeTreeView.HasChanges && !mainForm.suppressDialog())
			{
				DialogResult result = MessageBox.Show(String.Format(Messages.MessageManager.GetString("ConfirmSave"), this.Text), Messages.MessageManager.GetString("ConfirmSaveTitle"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (result == DialogResult.Yes)
				{
					mnuSave_Click(null, null);
					e.Cancel = simpleView1.NodeTreeView.HasChanges;
				}
				else if (result == DialogResult.Cancel)
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Runs once the close is final and takes the menu control added by InitializeMenus, and
		/// the toolbar, out of the MDI parent's Controls so they do not remain after this window is
		/// gone.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);

			MainForm mainForm = (MainForm)this.MdiParent;
			mainForm.Controls.Remove(menuControl);
			mainForm.Controls.Remove(toolBar1);
			
		}

		#region Publish, Preview & Theme
		/// <summary>
		/// Starts an HTML publish that finishes asynchronously in HtmlPublishComplete. It does
		/// nothing when Utilities.CanCompile returns true or when the user declines to save; any
		/// exception goes to the shared general-error dialog.
		/// </summary>
		public void mnuPublishHtml_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (Shared.Miscellenous.Utilities.CanCompile()) return;
				if (!CheckSave()) return;

				Exporting.PublishToHTML(SimpleView.NodeTreeView.FilePath, simpleView1.NodeTreeView.XmlDocument, SimpleView.NodeTreeView.StylesNamespaceManager, this.frmCompilationProgress, new CompilationCompleteCallback(this.HtmlPublishComplete));
			}
			catch (Exception ex) 
			{
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}

		/// <summary>
		/// Called when the HTML publish finishes. It skips the prompt when the parent asks for
		/// dialogs to be suppressed; otherwise it offers to open the folder that
		/// Exporting.Initialize derives from the document path plus " - HtmlExport".
		/// </summary>
		private void HtmlPublishComplete()
		{
			if (this.mainForm.suppressDialog()) 
				return;

			DialogResult result = MessageBox.Show("HTML publish completed. Would you like to open the directory with the files?", "Export to HTML", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (result == DialogResult.Yes) 
			{
				System.Diagnostics.Process.Start("explorer.exe", Exporting.Initialize(SimpleView.NodeTreeView.FilePath, " - HtmlExport"));
			}
		}

		/// <summary>
		/// Same guard sequence as the HTML publish, targeting the assessment-platform export, with
		/// QMPerceptionPublishComplete as the callback.
		/// </summary>
		private void mnuPublishQMPerception_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (Shared.Miscellenous.Utilities.CanCompile()) return;
				if (!CheckSave()) return;

				Exporting.PublishToQMPerception(SimpleView.NodeTreeView.FilePath, simpleView1.NodeTreeView.XmlDocument, SimpleView.NodeTreeView.StylesNamespaceManager, this.frmCompilationProgress, new CompilationCompleteCallback(this.QMPerceptionPublishComplete));
			}
			catch(Exception ex)
			{
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}

		/// <summary>
		/// Unlike the HTML and SCORM callbacks, this one does not consult suppressDialog, so it
		/// always asks.
		/// </summary>
		private void QMPerceptionPublishComplete()
		{
			DialogResult result = MessageBox.Show("Export to Questionmark Perception Finished. Would you like to open the directory with the files?", "Export to Questionmark Perception", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (result == DialogResult.Yes) 
			{
				System.Diagnostics.Process.Start("explorer.exe", Exporting.Initialize(SimpleView.NodeTreeView.FilePath, " - QMPerceptionExport"));
			}
		}

		/// <summary>
		/// Records the " - SCORM" suffix before starting so ScormPublishComplete can locate and
		/// name the output, then passes that same suffix and the Publishing\SCORM\ folder to
		/// PublishToSCORM.
		/// </summary>
		public void mnuPublishScorm_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (Shared.Miscellenous.Utilities.CanCompile()) return;
				if (!CheckSave()) return;
				
				this.fileNameAddendum = " - SCORM";

				Exporting.PublishToSCORM(SimpleView.NodeTreeView.FilePath, simpleView1.NodeTreeView.XmlDocument, SimpleView.NodeTreeView.StylesNamespaceManager, this.frmCompilationProgress, " - SCORM", "Publishing\\SCORM\\", new CompilationCompleteCallback(this.ScormPublishComplete));
			}
			catch (Exception ex) 
			{
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}

		/// <summary>
		/// Shares PublishToSCORM and ScormPublishComplete with the plain SCORM handler, differing
		/// only in the suffix and the publishing folder passed.
		/// </summary>
		private void mnuPublishSumTotal_Click(object sender, System.EventArgs e)
		{
			
			try
			{
				if (Shared.Miscellenous.Utilities.CanCompile()) return;
				if (!CheckSave()) return;
				
				this.fileNameAddendum = " - SCORM With SumTotal Extensions";

				Exporting.PublishToSCORM(SimpleView.NodeTreeView.FilePath, simpleView1.NodeTreeView.XmlDocument, SimpleView.NodeTreeView.StylesNamespaceManager, this.frmCompilationProgress, this.fileNameAddendum, "Publishing\\SUMTOTAL\\", new CompilationCompleteCallback(this.ScormPublishComplete));
			}
			catch (Exception ex) 
			{
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}
			
		/// <summary>
		/// Zips the published folder beside the document and then removes the unzipped folder. For
		/// C:\Docs\quiz.qwf, index is 7, fileDirectory is C:\Docs and the length 16 - 7 - 5 = 4
		/// picks out quiz, so the zip becomes C:\Docs\quiz - SCORM.zip.
		/// </summary>
		private void ScormPublishComplete()
		{
			string qwfPath = SimpleView.NodeTreeView.FilePath; // qwf path is current path
			string scormPubPath = Exporting.Initialize(qwfPath, this.fileNameAddendum); // scorm pub path calculated
			
			int index = qwfPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
			string fileDirectory = qwfPath.Substring(0, index);
			// Drops the last four characters of the name, which assumes an extension of a dot plus
			// three letters.
			string fileName = qwfPath.Substring(index + 1, qwfPath.Length - index - 5);
			Exporting.Compress(scormPubPath, fileDirectory + "\\" + fileName + this.fileNameAddendum + ".zip");

			// The unzipped folder is kept only when the document is named debug.qwf or debug.qwz,
			// leaving the raw output in place to inspect.
			if (System.IO.Path.GetFileName(qwfPath) != "debug.qwf" && 
				System.IO.Path.GetFileName(qwfPath) != "debug.qwz")
			{
				System.IO.Directory.Delete(scormPubPath, true);
			}

			// The zip and folder removal above run even when the dialog is suppressed.
			if (this.mainForm.suppressDialog()) 
				return;

			DialogResult result = MessageBox.Show("Export completed. Would you like to open the directory with the files?", "Export Completed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (result == DialogResult.Yes) 
			{
				// Opens the document's folder, where the zip was written, since the publish folder
				// itself is gone.
				System.Diagnostics.Process.Start("explorer.exe", fileDirectory);
			}
		}

		/// <summary>
		/// Runs synchronously, unlike the other publishes, so the wait cursor covers the whole
		/// export and the folder prompt follows directly; there is no CanCompile check on this
		/// path.
		/// </summary>
		private void mnuExportQTI_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!CheckSave()) return;

				this.Cursor = Cursors.WaitCursor;
				Exporting.ExportToQti(SimpleView.NodeTreeView.FilePath, SimpleView.NodeTreeView.XmlDocument, SimpleView.NodeTreeView.StylesNamespaceManager);				
				this.Cursor = Cursors.Arrow;

				DialogResult result = MessageBox.Show("Export to QTI finished. Would you like to open the directory with the files?", "Export to QTI", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

				if (result == DialogResult.Yes) 
				{
					System.Diagnostics.Process.Start("explorer.exe", Exporting.Initialize(SimpleView.NodeTreeView.FilePath, " - QTIExport"));
				}
			}
			catch (Exception ex) 
			{
				this.Cursor = Cursors.Arrow;
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}

		/// <summary>
		/// Same flow as mnuExportQTI_Click, calling ExportToQti2 and offering the " - QTI2Export"
		/// folder with localized prompt text.
		/// </summary>
		private void mnuExportQTI2_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!CheckSave()) return;

				this.Cursor = Cursors.WaitCursor;
				Exporting.ExportToQti2(SimpleView.NodeTreeView.FilePath, SimpleView.NodeTreeView.XmlDocument, SimpleView.NodeTreeView.StylesNamespaceManager);				
				this.Cursor = Cursors.Arrow;

				DialogResult result = MessageBox.Show(Messages.MessageManager.GetString("ExportQti2"), Messages.MessageManager.GetString("ExportQti2Title"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);

				if (result == DialogResult.Yes) 
				{
					System.Diagnostics.Process.Start("explorer.exe", Exporting.Initialize(SimpleView.NodeTreeView.FilePath, " - QTI2Export"));
				}
			}
			catch (Exception ex) 
			{
				this.Cursor = Cursors.Arrow;
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}

		/// <summary>
		/// Writes only when InitialSave yields a path, and HasChanges is cleared once the write succeeds.
		/// The parent's recent-list refresh sits after the try block, so it runs even when the user
		/// cancels the dialog or the save fails.
		/// </summary>
		private void mnuSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (InitialSave())
				{
					SimpleView.NodeTreeView.XmlDocument.Save(simpleView1.NodeTreeView.FilePath);
					simpleView1.NodeTreeView.HasChanges = false;
				}
			}
			catch (Exception ex) 
			{
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}

			this.mainForm.AddRecentList();
		}

		/// <summary>
		/// Returns whether the document now has a path to save to. When one exists, it returns true
		/// with no dialog. Otherwise it asks, starting in the folder of the last save: a
		/// lastQwfSavePath of C:\Docs\a.qwf gives C:\Docs\* plus the extension, and a path without
		/// a backslash gives just * plus the extension. Cancel returns false with docSaved
		/// unchanged.
		/// </summary>
		private bool InitialSave()
		{
			if (!this.docSaved)
			{
				saveFileDialog1.FileName = ProgramSettings.lastQwfSavePath.Substring(0, ProgramSettings.lastQwfSavePath.LastIndexOf("\\") + 1) + "*" + MainForm.fileExtension;
				DialogResult result = saveFileDialog1.ShowDialog();

				if (result == DialogResult.OK) 
				{
					// Set currently saved document
					ProgramSettings.lastQwfSavePath = saveFileDialog1.FileName;
					simpleView1.NodeTreeView.FilePath = saveFileDialog1.FileName; // Set file path for export
					docSaved = true;
					this.Text = saveFileDialog1.FileName.Substring(saveFileDialog1.FileName.LastIndexOf("\\") + 1);

					// RECENT LISTING.

					// add to the top of the list
					if (ProgramSettings.recentFiles.Contains(saveFileDialog1.FileName)) 
					{
						// Removing first keeps each path in the list once, so saving a recent file
						// moves it to the top instead of duplicating it.
						ProgramSettings.recentFiles.Remove(saveFileDialog1.FileName);
					}
					ProgramSettings.recentFiles.Insert(0, saveFileDialog1.FileName);

					// This form's recent entries are rebuilt from the updated list, and the
					// separator shows only if any were added.
					mainForm.ClearRecentList(this.cmdFile);
					this.mnuRecentFileSep.Visible = mainForm.AddRecentList(this.cmdFile, recentFileSepIndex) > 0;


					return true;
				}						
			}
			return docSaved;
		}

		/// <summary>
		/// For a never-saved document it falls back to Save, which asks for a path. Otherwise it
		/// copies the current file on disk to the chosen path, switches FilePath and the title to
		/// it, updates the recent list, then saves the in-memory document over the copy. Choosing
		/// the same path amounts to a plain save.
		/// </summary>
		private void mnuSaveAs_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!docSaved)
				{
					this.mnuSave_Click(null, null);
					return;
				}

				saveFileDialog1.FileName = SimpleView.NodeTreeView.FilePath;
				DialogResult result = saveFileDialog1.ShowDialog();

				if (result == DialogResult.OK) 
				{
					// Set currently saved document
					ProgramSettings.lastQwfSavePath = saveFileDialog1.FileName;
					docSaved = true;

					//If the file path has not changed then simple do a normal save
					if(SimpleView.NodeTreeView.FilePath == saveFileDialog1.FileName)
					{
						mnuSave_Click(null, null);
						return;
					}
					// Overwrites an existing target; the copy holds the last saved state until the
					// Save call below writes the current edits over it.
					File.Copy(SimpleView.NodeTreeView.FilePath, saveFileDialog1.FileName, true);
					SimpleView.NodeTreeView.FilePath = saveFileDialog1.FileName; // Set file path for export
					this.Text = saveFileDialog1.FileName.Substring(saveFileDialog1.FileName.LastIndexOf("\\") + 1);

					// RECENT LISTING.
					// add to the top of the list
					if (ProgramSettings.recentFiles.Contains(saveFileDialog1.FileName)) 
					{
						ProgramSettings.recentFiles.Remove(saveFileDialog1.FileName);
					}
					ProgramSettings.recentFiles.Insert(0, saveFileDialog1.FileName);

					mainForm.ClearRecentList(this.cmdFile);
					this.mnuRecentFileSep.Visible = mainForm.AddRecentList(this.cmdFile, recentFileSepIndex) > 0;

					mnuSave_Click(null, null);
				}
			}
			catch (Exception ex) 
			{
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}


		/// <summary>
		/// Gate for the publish and export paths: forces a first save, and when the user declines,
		/// it shows a stop message and returns false so the caller abandons the export.
		/// </summary>
		private bool CheckSave()
		{
			if (!this.InitialSave())  // Prompt user to save if this is a new ptc
			{
				MessageBox.Show(Messages.MessageManager.GetString("MustSaveAssessment"), Messages.MessageManager.GetString("PublishError"), MessageBoxButtons.OK, MessageBoxIcon.Stop);  // inform user that ptc must be saved
				return false; // if the ptc did not save then exit publish
			}
			return true;
		}

		// Establish tooltip for menu items (can't be done automatically
		// because the menu fails to fire appropriate events)
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated (e);


			// The recent list lives in shared program settings and may have changed while another
			// child was active, so this form's File menu is rebuilt on each activation.
			mainForm.ClearRecentList(this.cmdFile);
			this.mnuRecentFileSep.Visible = mainForm.AddRecentList(this.cmdFile, recentFileSepIndex) > 0;

			if (!this.initializedToolTip) 
			{
				// Establish Events for displaying help.
				// Must do it here because children would not show the tooltip dialogs
				simpleView1.NodeTreeView.ToolTip.SetToolTip(this, Messages.MessageManager.GetString("ChildForm"));

				Shared.Globalization.Utilities.InitializeToolTip(simpleView1.NodeTreeView.ToolTip, 400);

				this.initializedToolTip = true;
			}
			// Loads the default preview movie from the Skins folder under Constants.strPath
			// whenever the player has no movie set.
			if (((AxShockwaveFlashObjects.AxShockwaveFlash)this.pnlPreview.ShockWavePlayer).Movie == "")
				((AxShockwaveFlashObjects.AxShockwaveFlash)this.pnlPreview.ShockWavePlayer).Movie = Constants.strPath + "\\Skins\\QW.swf";
		}

		/// <summary>
		/// Toggles the menu check, preview panel and splitter together. With the preview hidden,
		/// the tree is docked Fill so it takes the whole window; it goes back to Left when the
		/// preview returns.
		/// </summary>
		private void mnuViewPreviewPanel_Click(object sender, System.EventArgs e)
		{
			bool newValue = !((Crownwood.Magic.Menus.MenuCommand)sender).Checked;
			((Crownwood.Magic.Menus.MenuCommand)sender).Checked = this.pnlPreview.Visible = this.splitter.Visible = newValue;
			
			if (newValue) this.simpleView1.Dock = DockStyle.Left;
			else this.simpleView1.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Shows or hides the shared compile progress form to match the new check state.
		/// </summary>
		private void mnuViewCompileStatus_Click(object sender, System.EventArgs e)
		{
			bool newValue = !((Crownwood.Magic.Menus.MenuCommand)sender).Checked;
			((Crownwood.Magic.Menus.MenuCommand)sender).Checked = newValue;

			if (newValue) this.frmCompilationProgress.Show();
			else this.frmCompilationProgress.Hide();
		}

		/// <summary>
		/// Size changes can arrive during InitializeComponent, before InitializeMenus creates
		/// mnuViewCompileStatus, hence the null check. While the status view is on, the progress
		/// form is hidden whenever the client area is 0 by 0, such as when minimized, or the form
		/// itself is not visible.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			if (this.mnuViewCompileStatus != null)
			{
				if (this.mnuViewCompileStatus.Checked)
					this.frmCompilationProgress.Visible = (this.ClientSize.Width != 0 || this.ClientSize.Height != 0) && this.Visible;

			}
		}

		#region Create Question menu
		/// <summary>
		/// Builds an Add Question submenu from the parallel arrays, skipping index 3, so seven
		/// entries appear and that slot in questionCommands stays null. Each entry's icon is looked up by
		/// its type name, and all entries share menuAddQuestion_Click, which maps the caption back
		/// to the type.
		/// </summary>
		private Crownwood.Magic.Menus.MenuCommand initializeAddQuestionMenu()
		{
			Crownwood.Magic.Menus.MenuCommand cmdAdd = new Crownwood.Magic.Menus.MenuCommand();
			cmdAdd.Text = Messages.MenusManager.GetString("AddQuestion");

			Crownwood.Magic.Menus.MenuCommand[] questionCommands = new Crownwood.Magic.Menus.MenuCommand[questionNames.Length];
			for (int i=0; i < questionNames.Length; i++) 
			{
				// 3 is an unneeded node in the list - as defined by questionNames array above
				if(i != 3)
				{
					questionCommands[i] = new Crownwood.Magic.Menus.MenuCommand();
					questionCommands[i].Text = questionDescriptions[i];
					questionCommands[i].Click += new System.EventHandler(this.menuAddQuestion_Click);
					questionCommands[i].ImageList = Constants.menuIconsList; 
					questionCommands[i].ImageIndex = (int) Constants.htMenuIcons[questionNames[i]]; 

					cmdAdd.MenuCommands.Add(questionCommands[i]);
				}
			}
			return cmdAdd;		
		}
		#endregion

		/// <summary>
		/// Remembers the chosen theme path for next time, applies it through switchTheme and
		/// confirms; cancelling the dialog changes nothing.
		/// </summary>
		private void mnuUseAlternateStyle_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.qwsOpenFileDialog1.FileName = ProgramSettings.lastQwsPath;
				DialogResult result = this.qwsOpenFileDialog1.ShowDialog();
				if (result == DialogResult.OK) 
				{
					ProgramSettings.lastQwsPath = qwsOpenFileDialog1.FileName;
					this.switchTheme(this.qwsOpenFileDialog1.FileName);
					MessageBox.Show(Messages.MessageManager.GetString("StyleChanged"), Messages.MessageManager.GetString("StyleChangedTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception ex) 
			{
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}

		/// <summary>
		/// Applies the theme file to the tree's document, then runs a FileStructureUpdater so the
		/// document structure is brought in line with the newly set theme.
		/// </summary>
		public void switchTheme(string fileName)
		{
			NodeShared.SetStyle(simpleView1.NodeTreeView, fileName, this.simpleView1.NodeTreeView.StylesNamespaceManager);

			FileStructureUpdater updater = new FileStructureUpdater(this.simpleView1.NodeTreeView, StructureUpdateType.ConfiguredTheme);
			updater.UpdateFileStructure(StructureUpdateType.FileChange);
		}

		/// <summary>
		/// Writes the current document's style to the chosen file. It shares lastQwsPath with the
		/// theme switch dialog, so both start from the last theme used.
		/// </summary>
		private void mnuExportAsStyle_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.qwsSaveFileDialog1.FileName = ProgramSettings.lastQwsPath;
				DialogResult result = this.qwsSaveFileDialog1.ShowDialog();
				if (result == DialogResult.OK) 
				{
					ProgramSettings.lastQwsPath = qwsSaveFileDialog1.FileName;
					NodeShared.ExportStyle(SimpleView.NodeTreeView.XmlDocument, this.simpleView1.NodeTreeView.StylesNamespaceManager, this.qwsSaveFileDialog1.FileName);
					MessageBox.Show(Messages.MessageManager.GetString("StyleExported"), Messages.MessageManager.GetString("StyleExportedTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception ex) 
			{
				Shared.Miscellenous.Messages.ThrowGeneralError(ex);
			}
		}	
		#endregion
		#region Toolbar Button Handlers
		/// <summary>
		/// This handler runs the node context menu's preview; both the hidden Publish command and
		/// the designer Publish item lead here.
		/// </summary>
		private void btnPublish_Click(object sender, System.EventArgs e)
		{
			SimpleView.NodeTreeView.NodeContextMenu.Preview();
		}

		/// <summary>
		/// The edit handlers only forward to the tree view, which decides what each action applies
		/// to.
		/// </summary>
		private void btnCut_Click(object sender, System.EventArgs e)
		{
			SimpleView.NodeTreeView.DoCutAction();
		}

		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			SimpleView.NodeTreeView.DoCopyAction();
		}

		private void btnPaste_Click(object sender, System.EventArgs e)
		{
			SimpleView.NodeTreeView.DoPasteAction();
		}
		private void mnuDelete_Click(object sender, EventArgs e)
		{
			SimpleView.NodeTreeView.DeleteSelectedNode();
		}

		/// <summary>
		/// Forwards to the parent's open handler, so opening behaves the same from this window's
		/// menu and toolbar.
		/// </summary>
		private void cmdOpen_Click(object sender, System.EventArgs e)
		{
			this.mainForm.mnuOpen_Click(null, null);
		}

		private void btnProperties_Click(object sender, System.EventArgs e)
		{
			this.simpleView1.NodeTreeView.SelectMainNode(); // Bring user back to main to get access to all properties 
			
			this.simpleView1.NodeTreeView.ShowPropertiesWindow(true);  // And pop the window
		}
		public void btnPreview_Click(object sender, System.EventArgs e)
		{
			this.simpleView1.NodeTreeView.Preview();
		}

		/// <summary>
		/// Adds a node of the given type and ID with the main node selected, expands the tree
		/// view's selection and opens the properties window so the new question can be filled in at
		/// once.
		/// </summary>
		private void btnQuestion_Click( String nodeName, String nodeID)
		{
			simpleView1.NodeTreeView.SelectMainNode(); // Need to get to main otherwise we are putting it on top of the current selection (if they are on top)
			simpleView1.NodeTreeView.AddNode(nodeName, nodeID);
			simpleView1.NodeTreeView.SelectedNode.Expand();
			
			//Pop the wizard
			this.simpleView1.NodeTreeView.ShowPropertiesWindow(true);
		}
		#endregion
		#region Menu Item Handlers
		/// <summary>
		/// Buttons 0 to 5 are fixed commands. Any later button maps into the question arrays with
		/// an offset of six, so the button at index 7 adds questionNames[1] with ID
		/// questionNumbers[1]; an index beyond 13 would run past the arrays and throw.
		/// </summary>
		protected void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			int btnIndex = this.toolBar1.Buttons.IndexOf(e.Button);

			// Question buttons follow the six fixed buttons
			if (btnIndex > 5)
			{	
				this.btnQuestion_Click(questionNames[btnIndex-6], questionNumbers[btnIndex - 6]);
				return;
			}
			switch( btnIndex )
			{
				case 0:
					this.mainForm.mnuNew_Click(sender,e);
					return;
				case 1:
					this.cmdOpen_Click(sender,e);
					return;
				case 2:
					this.mnuSave_Click(null, null);
					return;
				case 3:
					this.btnProperties_Click(null,null);
					return;
				case 4:
					this.btnPreview_Click(null,null);
					return;
				case 5:
					this.mnuUseAlternateStyle_Click(null,null);
					return;
				// Also reached when IndexOf returns -1 for a button not in the collection.
				default:
					return;
			}
		}

		/// <summary>
		/// Finds the type by matching the clicked caption against questionDescriptions, so menu
		/// captions must stay identical to those strings. The loop does not stop at a match, which
		/// is harmless only while the descriptions stay distinct.
		/// </summary>
		public void menuAddQuestion_Click(object sender, System.EventArgs e)
		{
			string menuName = ((Crownwood.Magic.Menus.MenuCommand)sender).Text;

			for(int i=0; i < questionNames.Length; i++)
			{
				if (menuName.Equals(questionDescriptions[i] ))
				{
					this.btnQuestion_Click( questionNames[i],questionNumbers[i] );
				}
			}
		}
		#endregion

	}
}
