/*
 * Lets an author turn a file property on with a checkbox, pick the file in a modal dialog and see
 * a preview. The Tag DataRow drives it: Arguments gives the captions, AlternateArguments the view
 * type and RelatedProperty a size property. Choosing a file calls PopulateControl, which shows the
 * file as a Flash movie, an image or just its name. SetSize then copies the file's default
 * dimensions into the window's SizeControl. The saved value is the file name, or null when the box
 * is cleared.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing; 
using System.Xml;
using System.IO;
using System.Data;
using System.Resources;
using Shared;
using Shared.DAL;
using Shared.BaseForms;
using Shared.Miscellenous;

namespace Shared.Controls
{
	/// <summary>
	/// Summary description for SimpleFileControlCB.
	/// </summary>
	public class SimpleFileControlCB : System.Windows.Forms.UserControl, IPropertyChild
	{

		/// <summary>
		/// Bounds shared by the Flash control and the PictureBox preview.
		/// </summary>
		protected Size previewSize;
		protected Point previewLocation;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		protected string fileName = null;
		/// <summary>
		/// The PictureBox shown as preview, or null when there is none or the preview is a Flash
		/// movie; Preview removes the last child control whenever this is not null.
		/// </summary>
		protected object objPreview = null;
		private string lastFile = null;
		private System.Windows.Forms.Button btnDefaultAction;
		protected AxShockwaveFlashObjects.AxShockwaveFlash shock;
		protected System.Windows.Forms.Label lblTitle;
		protected ViewType viewType;
		protected System.Drawing.Bitmap image;
		
		// Data related variables
		protected string propertyName = null;
		/// <summary>
		/// True when the last Preview had to write the file out from the embedded resources.
		/// </summary>
		bool createdByMe = false, lastCreatedByMe = false;
		private System.Windows.Forms.CheckBox checkBox;
		private System.Windows.Forms.PictureBox pbPreview;


		public SimpleFileControlCB()
		{
			InitializeComponent();
		}

		/* IPropertyChild methods */
		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}

		/* Control Specific Methods */
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public object PreviewControl
		{
			get { return objPreview; }
		}

		public Button TakeDefaultAction
		{
			get { return btnDefaultAction; }
		}		

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(shock != null) shock.Dispose();
			if(image != null) image.Dispose();
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SimpleFileControl));
			this.btnDefaultAction = new System.Windows.Forms.Button();
			this.shock = new AxShockwaveFlashObjects.AxShockwaveFlash();
			this.lblTitle = new System.Windows.Forms.Label();
			this.checkBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.shock)).BeginInit();
			this.SuspendLayout();
			// 
			// btnDefaultAction
			// 
			this.btnDefaultAction.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDefaultAction.Font = Constants.fntLbl;
			this.btnDefaultAction.Location = new System.Drawing.Point(0, 32);
			this.btnDefaultAction.Name = "btnDefaultAction";
			this.btnDefaultAction.Size = new System.Drawing.Size(Constants.buttonWidth, Constants.buttonHeight);
			this.btnDefaultAction.TabIndex = 1;
			this.btnDefaultAction.Text = "Select File...";
			// 
			// shock
			// 
			this.shock.Enabled = true;
			this.shock.Location = new System.Drawing.Point(100, 0);
			this.shock.Name = "shock";
			this.shock.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("shock.OcxState")));
			this.shock.Size = new System.Drawing.Size(62, 62);
			this.shock.TabIndex = 3;
			this.shock.Visible = false;
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(0, 32);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(120, 23);
			this.lblTitle.TabIndex = 4;
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblTitle.Visible = false;
			// 
			// checkBox
			// 
			this.checkBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox.Font = Constants.fntLbl;
			this.checkBox.Location = new System.Drawing.Point(0, 0);
			this.checkBox.Name = "checkBox";
			this.checkBox.Size = new System.Drawing.Size(Constants.buttonWidth, 24);
			this.checkBox.TabIndex = 1;
			this.checkBox.Text = "Treat as HTML";
			// 
			// SimpleFileControlCB
			// 
			this.Controls.Add(this.checkBox);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.btnDefaultAction);
			this.Controls.Add(this.shock);
			this.Name = "SimpleFileControlCB";
			this.Size = new System.Drawing.Size(224, 62);
			((System.ComponentModel.ISupportInitialize)(this.shock)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public virtual void Initialize()
		{
			// Captions come from the third and fourth ";"-separated fields of Arguments.
			checkBox.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow) Tag)["Arguments"].ToString(), ";", 2);
			btnDefaultAction.Text = HttpUtility.ExtractUrlEncodedValue(((DataRow) Tag)["Arguments"].ToString(), ";", 3);
			checkBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			btnDefaultAction.Click += new System.EventHandler(this.btnDefaultAction_Click);
			shock.Location = previewLocation;
			shock.Size = previewSize;

			// Preview keeps the designer layout; FileName shrinks the control to one label row
			// with label and button at the top; None leaves only the button at the origin.
			if(viewType == ViewType.Preview) return;
			else if(viewType == ViewType.FileName)
			{
				Height = lblTitle.Height;
				lblTitle.Top = btnDefaultAction.Top = 0;
				lblTitle.Visible = true;
			}
			else if(viewType == ViewType.None)
			{
				Width = btnDefaultAction.Width;
				Height = btnDefaultAction.Height;
				btnDefaultAction.Top = 0;
				btnDefaultAction.Left = 0;
			}
		}

		private void checkBox_CheckedChanged(object sender, System.EventArgs e)
		{
			enableDisable();
			PropertyShared.SaveValue(this);
		}
		private void enableDisable()
		{
			if(checkBox.Checked)
				btnDefaultAction.Enabled = true;
			else
			{
				btnDefaultAction.Enabled = false;
				// Clearing the box drops the file, so GetValueToSave returns null until a file is
				// chosen again.
				fileName = "";
				if(pbPreview != null) pbPreview.Dispose();
				objPreview = null;
			}
		}

		public virtual string GetValueToSave()
		{
			// Every save of a non-empty name also resets the size property to the file's default
			// dimensions.
			if(fileName != null && fileName != "")
			{
				SetSize();
				return fileName;
			}
			return null;
		}
		
		/// <summary>
		/// Determines size of the item and sets inside the properties for the file control.
		/// Sets the aspect ratio too.
		/// </summary>
		protected void SetSize()
		{
			if(((DataRow) Tag)["RelatedProperty"] == DBNull.Value) return;
			DataRow drProp = DataAccess.dsNodeSystem.Properties.Rows.Find(((DataRow) Tag)["RelatedProperty"]);
			// Walks up until an IPropertiesWindow is found, then takes its first Panel and the
			// first SizeControl in it; with no SizeControl nothing changes.
			Control ctrl = Parent;
			while(!(ctrl is IPropertiesWindow)) ctrl = ctrl.Parent;
			Panel pnl = null;
			foreach(Control c in ctrl.Controls)
				if(c is Panel)
				{
					pnl = (Panel) c;
					break;
				}

			SizeControl sc = null;
			foreach(Control c in pnl.Controls)
				if(c is SizeControl)
				{
					sc = (SizeControl) c;
					break;
				}

			if(sc != null)
			{
				// Prevent aspect ratio from changing inadvertingly
				sc.chkMaintainAspectRatio.Checked = false;

				sc.chkUseDefaultDimensions.Checked = true;
				Size size = Utilities.GetDefaultDimensions(fileName);
				sc.txtWidth.Text = sc.lblDefaultWidth.Text = size.Width.ToString();
				sc.txtHeight.Text = sc.lblDefaultHeight.Text = size.Height.ToString();
				// The ratio is kept to four places, e.g. 640 by 480 gives 1.3333; a zero height
				// leaves it as it was.
				if(size.Height != 0)
					sc.txtAspectRatio.Text = Math.Round((float) size.Width / (float) size.Height, 4).ToString();

				// Reenable it after initializing it
				sc.chkMaintainAspectRatio.Checked = true;
				// Aspect ratio is switched back on only after width, height and ratio agree, and
				// then the size control saves its own value.
				PropertyShared.SaveValue(sc);
			}
		}

		protected virtual void btnDefaultAction_Click(object sender, System.EventArgs e)
		{
			// The dialog hosts a ComplexFileControl that shares this control's Tag and property
			// name and is loaded from the window's current XML node, so it opens on the stored
			// value.
			IPropertiesWindow ipw = (IPropertiesWindow) Parent.Parent;

			// Create ImageForm
			ChildPropertyBaseForm dialog = new ChildPropertyBaseForm();
			dialog.OwnerPropertiesWindow = ipw;

			ComplexFileControl fileControl = new ComplexFileControl();
			fileControl.Tag = Tag;
			fileControl.PropertyName = propertyName;
			dialog.Controls.Add(fileControl);
			
			// Populate current values
			PropertyShared.LoadValue(ipw.CurXmlNode, fileControl, (DataRow) fileControl.Tag, (bool) ipw.CurDataRow["Inheritable"]);
			fileControl.Initialize();

			dialog.ClientSize = fileControl.Size;
			fileControl.Dock = DockStyle.Fill;
			fileControl.OldValue = fileName;
			dialog.StartPosition = FormStartPosition.CenterScreen;
			dialog.ControlBox = false;
			dialog.Text = "File Resources";
			dialog.AcceptButton = fileControl.btnApply;
			dialog.CancelButton = fileControl.btnCancel;

			// wait for user to finish
			DialogResult ret = dialog.ShowDialog();
			// Only OK applies the chosen file and its size; the owner is redrawn either way.
			if(ret == DialogResult.OK)
			{
				PopulateControl(fileControl.FileName);
				SetSize();
			}

			Parent.Parent.Refresh();
		}

		public virtual void PopulateControl(object val)
		{
			try
			{
				SetViewType();
				if(val == null || val == DBNull.Value || val.ToString().Length < 1)
				{
					// A null, DBNull or empty value clears the box and with it the file. Errors
					// raised in this method appear in a message box and are not thrown.
					checkBox.Checked = false;
					enableDisable();
					return;
				}

				checkBox.Checked = true;
				enableDisable();
				fileName = val.ToString();
				Preview(fileName);
			}
			catch(Exception ie)
			{
				MessageBox.Show(ie.Message);
			}
		}

		private void SetViewType()
		{
			// An empty field leaves viewType as it was; an unknown name throws from Enum.Parse.
			string value = ((DataRow) Tag)["AlternateArguments"].ToString();
			if(value != null && value.Length > 0)
				viewType = (ViewType) Enum.Parse(typeof(ViewType), value, true);
		}

		protected void Preview(string val)
		{
			if(viewType == ViewType.Preview) SetViewType();
			byte[] buffer = null;

			if(viewType == ViewType.Preview)
			{				
				lastCreatedByMe = createdByMe;
				lastFile = val;

				// The separator is appended so the prefix test needs a whole folder name, e.g.
				// with startup folder C:\App the path C:\AppData\x.png does not pass.
				string baseDir = Path.GetFullPath(Application.StartupPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string fileName = Path.GetFullPath(Application.StartupPath + "\\" + val);
				if (!fileName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
					throw new UnauthorizedAccessException("The file '" + val + "' lies outside the application folder.");
				// A missing file is rebuilt from the base64 value of the matching resource pair,
				// found in the properties window at one of three parent depths, and its name is
				// recorded once in Constants.tempFiles.
				if (!File.Exists(fileName))
				{
					// Get node's parent id
					IPropertiesWindow ipw = null;
					if(Parent is IPropertyForm) ipw = ((IPropertyForm) Parent).OwnerPropertiesWindow;
					else if(Parent.Parent is IPropertiesWindow) ipw = (IPropertiesWindow) Parent.Parent;
					else if(Parent.Parent.Parent is IPropertiesWindow) ipw = (IPropertiesWindow) Parent.Parent.Parent;
				
					XmlNode pairNode = ipw.ResourcesNode.SelectSingleNode( string.Format("//pair[@name={0}]", NodeShared.XPathLiteral(val)) );
					string base64Value = pairNode.Attributes["value"].Value;
					buffer = Convert.FromBase64String(base64Value);
							if (!Constants.tempFiles.Contains(val)) Constants.tempFiles.Add(val);
					Stream s = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write);
					BinaryWriter bw = new BinaryWriter(s);
					bw.Write(buffer);
					s.Close();
					bw.Close();

					createdByMe = true;
				}
				else
					createdByMe = false;

				// The previous picture and its bitmap are released.
				if (objPreview != null)
				{
					Controls.RemoveAt(Controls.Count - 1);
					pbPreview.Dispose();
					image.Dispose();
				}
				
				// Text after the last dot, lowercased; a name without a dot is taken whole.
				string type = val.Substring(val.LastIndexOf(".") + 1);
				type = type.ToLower();
				if(type == "swf")
				{
					try
					{
						shock.Visible = true;
					
						shock.Movie = fileName;
					}
					catch (Exception ex)
					{
						Shared.Miscellenous.Messages.ThrowFlashPlayerError(ex);
					}
					objPreview = null;
				}
				else if(type == "mp3")
				{
					// MP3 files get no preview; the picture removed above is no longer shown.
					objPreview = null;
					return;
				}
				else
				{
					shock.Visible = false;
					// A file just written is decoded from the bytes still in memory, not read back
					// from disk.
					if(createdByMe && buffer != null)
					{
						MemoryStream ms = new MemoryStream(buffer);
						image = new Bitmap(ms);
					}
					else
					{
						// The bitmap reads its stream for as long as it lives, so the file is read into
						// memory, which stays open.
						Stream fileImage = new MemoryStream(File.ReadAllBytes(fileName));
						image = new Bitmap(fileImage);
					}

					objPreview = new PictureBox();
					pbPreview = (PictureBox) objPreview;
					pbPreview.Size = previewSize;
					pbPreview.Location = previewLocation;
					pbPreview.SizeMode = PictureBoxSizeMode.StretchImage;
			
					pbPreview.Image = image;
					pbPreview.Visible = true;
					Controls.Add(pbPreview);
				}
			}
			else if(viewType == ViewType.FileName)
			{
				// The FileName view shows only the name.
				lblTitle.Text = val;
			}
		}
	}
}
