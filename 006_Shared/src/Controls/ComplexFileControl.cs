/*
 * Lets the user pick, add and delete embedded resource files for one property. Bind fills the list
 * with resource pair names from the owner window's resources node and from the style's Resources
 * node, keeps those whose extension suits the preview type, and sorts them. PopulateControl works
 * out the preview type from the Arguments column of the DataRow in Tag, sets the dialog filter,
 * binds once and selects the current value. Adding files appends resource nodes and rebinds, and
 * deleting refuses style or referenced resources. The selection handler is detached around every
 * selection change made in code, so binding never loads previews.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections;
using Shared.BaseForms;
using System.Windows.Forms;
using System.ComponentModel;

namespace Shared.Controls
{
	/// <summary>
	/// Summary description for ComplexFileControl.
	/// </summary>
	public class ComplexFileControl : SimpleFileControl
	{
		/// <summary>
		/// Filters for the open dialog, chosen by SetDialogFilter; each is a description and a
		/// pattern list split by a pipe, and several are joined with further pipes.
		/// </summary>
		static string imageOrFlashFilter	= "Images files (*.swf, *.gif, *.jpg, *.jpe*) | *.swf; *.gif; *.jpg; *.jpe*";
		static string imageFilter			= "Images files (*.gif, *.jpg, *.jpe*) | *.gif; *.jpg; *.jpe*";
		static string flashFilter			= "Flash files (*.swf) | *.swf";
		static string audioFilter			= "Audio files (*.mp3) | *.mp3";
		/// <summary>
		/// Empty, so a video bit adds nothing to the combined filter.
		/// </summary>
		static string videoFilter			= "";

		/// <summary>
		/// Size of the preview area; shock is sized to it, and in FileName view the control shrinks
		/// by the width of shock.
		/// </summary>
		static int previewWidth = 328;
		static int previewHeight =  384;

		System.Windows.Forms.ListBox lstFiles;

		/// <summary>
		/// One dialog shared by every instance, so its title, multiselect setting, filter and last
		/// file name carry over between controls.
		/// </summary>
		static OpenFileDialog openDialog = new OpenFileDialog();
		private Shared.FileType fileType;
		private PreviewType previewType;
		public Button btnApply;
		public Button btnCancel;
		private Button btnDelete;
		private string oldValue;
		/// <summary>
		/// Index selected when Initialize ran; btnApply_Click saves only if the selection differs
		/// from it, and DeleteItem moves it down when an item above it is removed.
		/// </summary>
		private int lastIdx;

		static ComplexFileControl()
		{
			openDialog.Title	= "Choose file";
			openDialog.Multiselect = true;
		}
		private System.ComponentModel.Container components = null;
		private string lastFile = string.Empty;

		public ComplexFileControl()
		{
			this.InitializeComponent();
			this.btnDefaultAction.Click += new System.EventHandler(this.btnDefaultAction_Click);
		}

		public string OldValue
		{
			set
			{
				oldValue  = value;
			}
			get
			{
				return oldValue;
			}
		}
	
		public FileType FileType
		{
			get
			{
				return this.fileType;
			}
			set
			{
				this.fileType = value;
			}
		}

		public System.Windows.Forms.ListBox LstImages
		{
			get
			{
				return lstFiles;
			}
		}

		public Button ChangeImageButton
		{
			get {return btnDefaultAction;}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The preview controls shock and image are disposed whether or not disposing is true.
			if(this.shock != null)
				this.shock.Dispose();
			if(image != null)
				image.Dispose();
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstFiles = new System.Windows.Forms.ListBox();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.shock)).BeginInit();
			this.SuspendLayout();
			// 
			// btnDefaultAction
			// 
			this.btnDefaultAction.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnDefaultAction.Location = new System.Drawing.Point(336, 284);
			this.btnDefaultAction.Name = "btnDefaultAction";
			this.btnDefaultAction.Size = new System.Drawing.Size(240, 23);
			this.btnDefaultAction.Text = "Add Files...";
			// 
			// shock
			// 
			this.shock.Name = "shock";
			this.shock.Size = new System.Drawing.Size(previewWidth, previewHeight);
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(8, 24);
			this.lblTitle.Name = "lblTitle";
			// 
			// lstFiles
			// 
			this.lstFiles.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.lstFiles.Location = new System.Drawing.Point(328, 0);
			this.lstFiles.Name = "lstFiles";
			this.lstFiles.Size = new System.Drawing.Size(256, 238);
			this.lstFiles.TabIndex = 2;
			this.lstFiles.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstFiles_KeyUp);
			// 
			// btnApply
			// 
			this.btnApply.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnApply.Location = new System.Drawing.Point(336, 316);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(240, 23);
			this.btnApply.TabIndex = 5;
			this.btnApply.Text = "Use File";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnCancel.Location = new System.Drawing.Point(336, 348);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(240, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnDelete.Location = new System.Drawing.Point(336, 252);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(240, 23);
			this.btnDelete.TabIndex = 7;
			this.btnDelete.Text = "Delete File";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// ComplexFileControl
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.lstFiles);
			this.Name = "ComplexFileControl";
			this.Size = new System.Drawing.Size(584, 384);
			this.Controls.SetChildIndex(this.lstFiles, 0);
			this.Controls.SetChildIndex(this.btnApply, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnDelete, 0);
			this.Controls.SetChildIndex(this.shock, 0);
			this.Controls.SetChildIndex(this.btnDefaultAction, 0);
			this.Controls.SetChildIndex(this.lblTitle, 0);
			((System.ComponentModel.ISupportInitialize)(this.shock)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fits the preview image inside the shock area, keeps its aspect ratio and centres it
		/// along the short side. Example: shock 328x384 gives a box ratio near 0.854; a 400x200
		/// image has ratio 2, which is wider, so it becomes 328x164 at y=(384-164)/2=110; a 100x200
		/// image becomes 192x384 at x=68.
		/// </summary>
		public void resizeImageBox()
		{
			if(this.objPreview != null)
			{
				this.objPreview.Location = new Point(0,0 );
				// Needs objPreview.Image to be set whenever objPreview exists.
				double imageRatio = ((double)this.objPreview.Image.Width / (double)this.objPreview.Image.Height);
				double boxRatio = ((double )this.shock.Width / (double)this.shock.Height);
				if( imageRatio > boxRatio )
				{
					this.objPreview.Size = new Size(this.shock.Width, Convert.ToInt32(this.shock.Width / imageRatio ));
					objPreview.Location = new Point (0, (shock.Height - objPreview.Height)/2);
				}
				else
				{
					int height = shock.Height;
					int width= Convert.ToInt32(shock.Height * imageRatio );
					this.objPreview.Size = new Size(width, height);
					objPreview.Location = new Point ((shock.Width - objPreview.Width)/2, 0);
				}
			}
		}

		/// <summary>
		/// Runs before PopulateControl shows the picker: it attaches the selection handler, fits
		/// the preview or drops the preview column, and records the starting selection in lastIdx.
		/// </summary>
		public override void Initialize()
		{
			this.lstFiles.SelectedIndexChanged += new System.EventHandler(lstFiles_SelectedIndexChanged);
			if(viewType == ViewType.Preview)
			{
				this.resizeImageBox();
			}
			else if(viewType == ViewType.FileName)
			{
				this.Width -= this.shock.Width;
			}
			lastIdx = lstFiles.SelectedIndex;
		}

		/// <summary>
		/// Adds the chosen files as new embedded resources, rebinds the list and selects the file
		/// added last.
		/// </summary>
		protected override void btnDefaultAction_Click(object sender, EventArgs e)
		{
			// Flash question components and other resources keep separate last-used paths in
			// ProgramSettings.
			if(this.propertyName == "FlashQComponent")
				openDialog.FileName	= ProgramSettings.lastFlashQuestionPath;
			else
				openDialog.FileName	= ProgramSettings.lastResourcePath;

			DialogResult result	= openDialog.ShowDialog();
			if(result == DialogResult.OK)
			{
				if(this.propertyName == "FlashQComponent")
					ProgramSettings.lastFlashQuestionPath	= openDialog.FileName;
				else
					ProgramSettings.lastResourcePath		= openDialog.FileName;

				#region // ADD NODE to ResourcesNode
				IPropertiesWindow ownerPropWindow = null;

				// The owning properties window is found through a property form two levels up from
				// the list, or directly three levels up.
				if(this.lstFiles.Parent.Parent is IPropertyForm)
				{
					ownerPropWindow = ((IPropertyForm) this.lstFiles.Parent.Parent).OwnerPropertiesWindow;
				}
				else if( this.lstFiles.Parent.Parent.Parent is IPropertiesWindow)
				{
					ownerPropWindow = (IPropertiesWindow )this.lstFiles.Parent.Parent.Parent;
				}
				System.Xml.XmlNode fileNode = null;
				string resourceName;
				foreach(string file in openDialog.FileNames)
				{
					// The name is the file's name without its folder, with single quotes removed; an
					// empty or blank result becomes NONAME, and GetResourceName then gives the
					// name stored on the node.
					resourceName = Path.GetFileName(file);
					fileNode = NodeShared.CreateNewResourceNode(ownerPropWindow.CurXmlNode.OwnerDocument, file);
					resourceName = resourceName.Replace("'", "");
					if(resourceName.Trim().Length < 1)
						resourceName = "NONAME";
					resourceName = NodeShared.GetResourceName(ownerPropWindow.CurXmlNode.OwnerDocument, resourceName, true);
					fileNode.Attributes["name"].Value = resourceName;
					ownerPropWindow.ResourcesNode.AppendChild(fileNode);
				}

				// Detached while rebinding, so clearing and refilling the list loads no previews.
				this.lstFiles.SelectedIndexChanged -= new EventHandler(lstFiles_SelectedIndexChanged);
				Bind(this.lstFiles);
				this.lstFiles.SelectedIndexChanged += new EventHandler(lstFiles_SelectedIndexChanged);
				// fileNode holds the last file from the loop, so that file ends up selected.
				if(openDialog.FileNames.Length > 0)
					this.lstFiles.SelectedItem = fileNode.Attributes["name"].Value;
				#endregion
				this.fileType = Shared.FileType.Embeded;
			}
		}

		/// <summary>
		/// Static handler shared by every instance: it reaches the control through the list's
		/// Parent, stores the selected name as an embedded file and reloads the control with it; a
		/// cleared selection does nothing.
		/// </summary>
		public static void lstFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			System.Windows.Forms.ListBox lstFiles	= (System.Windows.Forms.ListBox) sender;
			if(lstFiles.SelectedItem == null)	return;
			ComplexFileControl theFileControl = (ComplexFileControl) lstFiles.Parent;
			theFileControl.FileName = lstFiles.SelectedItem.ToString();
			theFileControl.FileType = Shared.FileType.Embeded;
			theFileControl.PopulateControl(theFileControl.FileName);
		
		}

		/// <summary>
		/// Hosts this control, filling a new BaseForm shown modally, after it has been initialized
		/// and loaded with the current file name.
		/// </summary>
		private void btnChangeFile_Click(object sender, EventArgs e)
		{
			BaseForm form = new BaseForm();
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Initialize();
			this.PopulateControl(this.fileName);
			form.Controls.Add(this);
			form.ShowDialog();
		}

		/// <summary>
		/// Rebuilds the list from the pairs in ResourcesNode and then in the style's Resources
		/// node, keeps names that pass IsFilteredResource for the control's preview type, sorts
		/// them and selects the previous name again.
		/// </summary>
		public static void Bind(System.Windows.Forms.ListBox lst)
		{
			IPropertiesWindow ownerPropWindow = null;
			if(lst.Parent.Parent is IPropertyForm)
			{
				ownerPropWindow = ((IPropertyForm) lst.Parent.Parent).OwnerPropertiesWindow;
			}
			else if( lst.Parent.Parent.Parent is IPropertiesWindow)
			{
				ownerPropWindow = (IPropertiesWindow )lst.Parent.Parent.Parent;
			}

			object currentValue = null;
			if(lst.SelectedItem != null )
				currentValue = lst.SelectedItem.ToString();
			lst.Items.Clear();
			ComplexFileControl theFileControl = (ComplexFileControl)lst.Parent;

			ArrayList list = new ArrayList();

			foreach(System.Xml.XmlNode node in ownerPropWindow.ResourcesNode.SelectNodes("pair"))
			{
				// Pairs without attributes are skipped; a name found in both nodes is listed
				// twice.
				if(node.Attributes != null && node.Attributes.Count > 0 && IsFilteredResource(theFileControl.previewType, ownerPropWindow, node.Attributes["name"].Value))
					list.Add(node.Attributes["name"].Value);
			}
			foreach(System.Xml.XmlNode node in ownerPropWindow.StyleNode.SelectSingleNode("Resources").SelectNodes("pair"))
			{
				if(node.Attributes != null && node.Attributes.Count > 0 && IsFilteredResource(theFileControl.previewType, ownerPropWindow, node.Attributes["name"].Value))
					list.Add(node.Attributes["name"].Value);
			}
			// ArrayList.Sort uses the default string comparison, so the order follows the current
			// culture.
			list.Sort();
			foreach(string str in list)
				lst.Items.Add(str);
			lst.SelectedItem = currentValue;
		}

		/// <summary>
		/// Decides by the lowercased text after the last dot, or by the whole name if it has no
		/// dot: mp3 passes with the Audio flag, swf needs Flash or Video, and other extensions pass
		/// when the Image flag is set. Example: "logo.SWF" with only Image set gives swf and
		/// returns false.
		/// </summary>
		public static bool IsFilteredResource(PreviewType previewType, IPropertiesWindow propWindow, string name)
		{
			string ext = name.Substring(name.LastIndexOf(".") + 1).ToLower();
			if( ext == "mp3" && ((previewType & PreviewType.Audio) > 0))
				return true;
			else if(ext == "swf")
				if(((previewType & PreviewType.Flash) >0) || ((previewType & PreviewType.Video) > 0))
				return true;
				else 
				return false;
			else if((previewType & PreviewType.Image) > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Returns the name to store for the property, or null when there is no file name or the
		/// type is neither Internal nor Embeded. An Internal file is first added as a new resource
		/// node and then stored under the part after its last backslash; both paths refresh the
		/// preview.
		/// </summary>
		public override string GetValueToSave()
		{
			if(fileName == null || fileName == "")	return null;
			IPropertiesWindow ownerPropWindow = null;

			if(this.Parent is IPropertyForm)
			{
				ownerPropWindow = ((IPropertyForm) this.Parent).OwnerPropertiesWindow;
			}
			else if( Parent.Parent is IPropertiesWindow)
			{
				ownerPropWindow = (IPropertiesWindow )Parent.Parent;
			}
			if(fileType == Shared.FileType.Internal)
			{
				System.Xml.XmlNode fileNode	= NodeShared.CreateNewResourceNode(ownerPropWindow.CurXmlNode.OwnerDocument, fileName);
				string fileNodeValue = fileName.Substring(fileName.LastIndexOf("\\") + 1);
				ownerPropWindow.ResourcesNode.AppendChild(fileNode);
				fileName		= fileNodeValue;
				Preview(fileNodeValue);
				return fileNodeValue;
			}
			else if(fileType == Shared.FileType.Embeded)
			{
				Preview(fileName);
				return fileName;
			}
			return null;
		}

		/// <summary>
		/// Order matters: the preview type must be known before the dialog filter and the list
		/// binding use it. The list is bound only while it is empty, the value is selected with the
		/// handler detached, and any exception is shown in a message box instead of being thrown.
		/// </summary>
		public override void PopulateControl(object val)
		{
			try
			{
				IPropertiesWindow ownerPropWindow = (IPropertiesWindow)this.Parent.Parent;
				this.SetPreviewType();
				this.SetDialogFilter();
				this.lstFiles.SelectedIndexChanged -=new EventHandler(lstFiles_SelectedIndexChanged);
				if(this.lstFiles.Items.Count == 0) ComplexFileControl.Bind(this.lstFiles);
				this.lstFiles.SelectedItem = val == null ? null : val.ToString();
				this.lstFiles.SelectedIndexChanged +=new EventHandler(lstFiles_SelectedIndexChanged);
				base.PopulateControl (val);
				this.resizeImageBox();
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// ImageNFlash gets its own combined filter; otherwise the four low bits add filters in
		/// order (1 image, 2 flash, 4 audio, 8 video), joined by pipes with the leading pipe
		/// removed. Example: bits 1 and 4 give the image filter, a pipe, then the audio filter.
		/// </summary>
		private void SetDialogFilter()
		{
			string filter = "";
			string bitFilter = null;
			if(this.previewType == PreviewType.ImageNFlash)
			{
				openDialog.Filter = imageOrFlashFilter;
				return;
			}
			else
			{
				for(int i = 0; i < 4; i++)
				{
					int bit = (int)Math.Pow(2, i);
					bitFilter = "";
					if( ((int)previewType & bit) == bit)
					{
						if( bit == 1) bitFilter = imageFilter;
						else if( bit == 2) bitFilter = flashFilter;
						else if( bit == 4) bitFilter = audioFilter;
						else if( bit == 8) bitFilter = videoFilter;
					}
					if(bitFilter != "")	filter += "|" + bitFilter;
				
				}
			}
			if(filter.Length > 0)
				filter = filter.Substring(1);
			openDialog.Filter = filter;
		}

		/// <summary>
		/// Runs only while the type is still Unkhown. It parses the semicolon-separated Arguments
		/// column of the DataRow in Tag, ORs in each name matched without regard to case and skips
		/// names that don't parse; an empty value sets Flash.
		/// </summary>
		private void SetPreviewType()
		{
			if(this.previewType != PreviewType.Unkhown) return;
			string prevType = ((System.Data.DataRow) this.Tag)["Arguments"].ToString();
			if(prevType.Length > 0)
			{
				foreach(string pt in prevType.Split(';'))
				{
					try
					{
						this.previewType |= (PreviewType)Enum.Parse(typeof(PreviewType), pt, true);
					}
					catch(Exception)
					{
						continue;
					}
				}
			}
			else
			{
				this.previewType = PreviewType.Flash;
			}
		}
	
		/// <summary>
		/// Saves through PropertyShared only when the selection has moved since Initialize, then
		/// disposes the control.
		/// </summary>
		private void btnApply_Click(object sender, EventArgs e)
		{
			if(lastIdx != lstFiles.SelectedIndex)
				PropertyShared.SaveValue(this);
			this.Dispose();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Dispose();
		}

		/// <summary>
		/// The Delete key acts like the Delete File button on the selected item.
		/// </summary>
		private void lstFiles_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete && lstFiles.SelectedIndex != -1)
			{
				string resourceName = lstFiles.SelectedItem.ToString();
				
				this.DeleteItem(resourceName);
			}
		}
		
		/// <summary>
		/// Refuses a style resource, or one whose name is a Property value anywhere in the document
		/// of StructureNode. Does nothing if the name is not in ResourcesNode, and otherwise asks
		/// for confirmation before it removes both the node and the list item.
		/// </summary>
		private void DeleteItem(string fileName)
		{
			IPropertiesWindow ownerPropWindow = null;
			if(this.Parent is IPropertyForm)
			{
				ownerPropWindow = ((IPropertyForm) this.Parent).OwnerPropertiesWindow;
			}
			else if( Parent.Parent is IPropertiesWindow)
			{
				ownerPropWindow = (IPropertiesWindow )Parent.Parent;
			}
			string nameLiteral = NodeShared.XPathLiteral(fileName);
			System.Xml.XmlNode resourceNode = ownerPropWindow.StyleNode.SelectSingleNode(string.Format("Resources/pair[@name={0}]", nameLiteral));
			
			if(resourceNode != null)
			{
				MessageBox.Show(Shared.Miscellenous.Messages.MessageManager.GetString("StyleResource"), Shared.Miscellenous.Messages.MessageManager.GetString("StyleResourceTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			resourceNode = ownerPropWindow.ResourcesNode.SelectSingleNode(string.Format("pair[@name={0}]", nameLiteral));

			if(resourceNode == null) return;

			if(ownerPropWindow.StructureNode.SelectNodes(string.Format("//Property[@value={0}]", nameLiteral)).Count > 0)
			{
						MessageBox.Show("Sorry. This resource can't be deleted as it is being used as content somewhere in the assessment. To delete this resource, you must firstly make sure it is not being used anywhere.", "Referenced Resource", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
			}
			
			DialogResult resp = MessageBox.Show(
				"Are you sure you want to delete " + fileName,
				"Delete Confirmation",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question
				);

			if(resp == DialogResult.Yes)
			{
				// Keeps lastIdx on the same item when one above it is removed; for example, with
				// lastIdx 3, deleting index 1 makes it 2.
				if(lastIdx > lstFiles.SelectedIndex)
					lastIdx--;
				ownerPropWindow.ResourcesNode.RemoveChild(resourceNode);
				int idx = lstFiles.SelectedIndex;
				lstFiles.Items.Remove(lstFiles.SelectedItem);
				// Selects the item that moved into the removed slot, or the new last item if the
				// last one was removed; an emptied list keeps no selection.
				if(lstFiles.Items.Count > 0)
				{
					if(idx < lstFiles.Items.Count)
						lstFiles.SelectedIndex = idx;
					else
						lstFiles.SelectedIndex = lstFiles.Items.Count - 1;
					return;
				}
			}
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			if(lstFiles.SelectedIndex != -1)
			{
				string resourceName = lstFiles.SelectedItem.ToString();
				
				this.DeleteItem(resourceName);
			}
		}
	}
}
