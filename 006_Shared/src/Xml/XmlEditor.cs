/*
 * Shows a window that lists the settings files named in an index file and, on double-click, builds
 * a labelled text box or drop-down for each setting of the chosen file. ReadFiles fills FileNames
 * and FilePaths from the index and fills the list box. The double-click handler takes the path at
 * the same index and calls XmlToControls, which loads the file through XmlParser and keeps its
 * document in xmlDoc, after taking away the controls made for the file opened before. Each
 * control's Tag holds its setting's Text element, so every edit changes xmlDoc in memory at once. Save Changes then writes xmlDoc back to filePath; before a file is
 * opened it does nothing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace Shared.Xml
{
	/// <summary>
	/// Summary description for XmlEditor.
	/// </summary>
	public class XmlEditor : Form
	{
		private GroupBox gbEditXml;
		private GroupBox gbNewXmlFile;
		private ListBox lstXmlFiles;
		private Label lblEditXml;
		private Button btnNewFile;
		private TextBox txtNewFile;
		private Label lblNewFile;
		private Button btnAddToList;
		private GroupBox gbEditor;
		private Button btnClose;
		private Button btnSaveChanges;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// Path of the file now open; it is set on double-click and reused as the save target.
		/// </summary>
		string filePath;
		/// <summary>
		/// Names shown in the list box and their paths; the file for list item i is taken from
		/// index i of FilePaths.
		/// </summary>
		object[] FileNames;
		object[] FilePaths;
		string fullPath;
		XmlDocument xmlDoc;

		public XmlEditor()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
			ReadFiles("EditorFiles.xml");
		}

		public XmlEditor(string editorPath)
		{
			InitializeComponent();
			ReadFiles(editorPath);
		}

		void ReadFiles(string editorPath)
		{
			// Each child of the EditorFiles element is one entry, and its Name and Path texts are
			// gathered under the child's element name. Two entries with the same element name make
			// Hashtable.Add throw; an entry lacking Name or Path is left out of that one table.
			XmlParser p = new XmlParser(editorPath, "EditorFiles");
			Hashtable nameFiles = p.GetAllTags("Name/text()");
			Hashtable pathFiles = p.GetAllTags("Path/text()");
			FileNames = new Object[nameFiles.Count];
			FilePaths = new Object[pathFiles.Count];
			nameFiles.Values.CopyTo(FileNames,0);
			pathFiles.Values.CopyTo(FilePaths,0);

			// Cleared before filling so list indices start at 0 and line up with FileNames.
			lstXmlFiles.Items.Clear();
			foreach (object file in FileNames)
			{
				lstXmlFiles.Items.Add(file.ToString());
			}
		
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gbEditXml = new System.Windows.Forms.GroupBox();
			this.btnAddToList = new System.Windows.Forms.Button();
			this.lstXmlFiles = new System.Windows.Forms.ListBox();
			this.lblEditXml = new System.Windows.Forms.Label();
			this.gbNewXmlFile = new System.Windows.Forms.GroupBox();
			this.btnNewFile = new System.Windows.Forms.Button();
			this.txtNewFile = new System.Windows.Forms.TextBox();
			this.lblNewFile = new System.Windows.Forms.Label();
			this.gbEditor = new System.Windows.Forms.GroupBox();
			this.btnSaveChanges = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.gbEditXml.SuspendLayout();
			this.gbNewXmlFile.SuspendLayout();
			this.gbEditor.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbEditXml
			// 
			this.gbEditXml.Controls.Add(this.btnAddToList);
			this.gbEditXml.Controls.Add(this.lstXmlFiles);
			this.gbEditXml.Controls.Add(this.lblEditXml);
			this.gbEditXml.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.gbEditXml.Location = new System.Drawing.Point(24, 16);
			this.gbEditXml.Name = "gbEditXml";
			this.gbEditXml.Size = new System.Drawing.Size(424, 136);
			this.gbEditXml.TabIndex = 0;
			this.gbEditXml.TabStop = false;
			this.gbEditXml.Text = "Edit Xml File";
			// 
			// btnAddToList
			// 
			this.btnAddToList.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnAddToList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnAddToList.Location = new System.Drawing.Point(336, 56);
			this.btnAddToList.Name = "btnAddToList";
			this.btnAddToList.TabIndex = 2;
			this.btnAddToList.Text = "Add To List";
			// 
			// lstXmlFiles
			// 
			this.lstXmlFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.lstXmlFiles.HorizontalScrollbar = true;
			this.lstXmlFiles.Location = new System.Drawing.Point(104, 16);
			this.lstXmlFiles.Name = "lstXmlFiles";
			this.lstXmlFiles.Size = new System.Drawing.Size(216, 108);
			this.lstXmlFiles.TabIndex = 1;
			this.lstXmlFiles.DoubleClick += new EventHandler(lstXmlFiles_DoubleClick);
			// 
			// lblEditXml
			// 
			this.lblEditXml.Location = new System.Drawing.Point(16, 49);
			this.lblEditXml.Name = "lblEditXml";
			this.lblEditXml.Size = new System.Drawing.Size(80, 39);
			this.lblEditXml.TabIndex = 0;
			this.lblEditXml.Text = "Choose a File to open";
			this.lblEditXml.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// gbNewXmlFile
			// 
			this.gbNewXmlFile.Controls.Add(this.btnNewFile);
			this.gbNewXmlFile.Controls.Add(this.txtNewFile);
			this.gbNewXmlFile.Controls.Add(this.lblNewFile);
			this.gbNewXmlFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.gbNewXmlFile.Location = new System.Drawing.Point(24, 168);
			this.gbNewXmlFile.Name = "gbNewXmlFile";
			this.gbNewXmlFile.Size = new System.Drawing.Size(424, 100);
			this.gbNewXmlFile.TabIndex = 1;
			this.gbNewXmlFile.TabStop = false;
			this.gbNewXmlFile.Text = "New XML File";
			// 
			// btnNewFile
			// 
			this.btnNewFile.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnNewFile.Location = new System.Drawing.Point(272, 39);
			this.btnNewFile.Name = "btnNewFile";
			this.btnNewFile.TabIndex = 2;
			this.btnNewFile.Text = "New File";
			// 
			// txtNewFile
			// 
			this.txtNewFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.txtNewFile.Location = new System.Drawing.Point(112, 40);
			this.txtNewFile.Name = "txtNewFile";
			this.txtNewFile.Size = new System.Drawing.Size(144, 20);
			this.txtNewFile.TabIndex = 1;
			this.txtNewFile.Text = "";
			// 
			// lblNewFile
			// 
			this.lblNewFile.Location = new System.Drawing.Point(16, 31);
			this.lblNewFile.Name = "lblNewFile";
			this.lblNewFile.Size = new System.Drawing.Size(88, 39);
			this.lblNewFile.TabIndex = 0;
			this.lblNewFile.Text = "Enter File Name";
			this.lblNewFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// gbEditor
			// 
			this.gbEditor.Controls.Add(this.btnSaveChanges);
			this.gbEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.gbEditor.Location = new System.Drawing.Point(472, 16);
			this.gbEditor.Name = "gbEditor";
			this.gbEditor.Size = new System.Drawing.Size(448, 456);
			this.gbEditor.TabIndex = 2;
			this.gbEditor.TabStop = false;
			this.gbEditor.Text = "Editor";
			// 
			// btnSaveChanges
			// 
			this.btnSaveChanges.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnSaveChanges.Location = new System.Drawing.Point(174, 424);
			this.btnSaveChanges.Name = "btnSaveChanges";
			this.btnSaveChanges.Size = new System.Drawing.Size(100, 23);
			this.btnSaveChanges.TabIndex = 0;
			this.btnSaveChanges.Text = "Save Changes";
			this.btnSaveChanges.Click += new System.EventHandler(this.btnSaveChanges_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnClose.Location = new System.Drawing.Point(200, 400);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 3;
			this.btnClose.Text = "Close";
			// 
			// XmlEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(936, 494);
			this.Controls.Add(this.gbEditor);
			this.Controls.Add(this.gbEditXml);
			this.Controls.Add(this.gbNewXmlFile);
			this.Controls.Add(this.btnClose);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "XmlEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "XML Editor";
			this.Load += new System.EventHandler(this.XmlEditor_Load);
			this.gbEditXml.ResumeLayout(false);
			this.gbNewXmlFile.ResumeLayout(false);
			this.gbEditor.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void lstXmlFiles_DoubleClick(object sender, EventArgs e)
		{
			if (lstXmlFiles.SelectedIndex == -1)
				return;
			filePath = FilePaths[lstXmlFiles.SelectedIndex].ToString();
			XmlToControls();
		}

		void XmlToControls()
		{
			gbEditor.Controls.Clear();
			gbEditor.Controls.Add(btnSaveChanges);

			XmlParser p = new XmlParser(filePath,null);

			// Walks down first children until it meets an element with a Type child, then returns
			// that element's parent, whose children are the settings. For
			// <Settings><Host><Type>Textbox</Type><Text>a</Text></Host></Settings> it returns
			// Settings.
			XmlNode node = p.SearchForNodeContaining("Type", out fullPath);
			xmlDoc = p.XmlDoc;
			// Each row puts a 100-wide label at left, then the 200-wide control 110 further right.
			// For the first row the label sits at (20,20), the control at (130,20), and the next
			// row starts at (20,65).
			int top = 20;
			int left = 20;
			int labelWidth = 200;
			int labelHeight = 25;
			int labelsep = 20;
			if (node != null)
			{
				foreach (XmlNode child in node.ChildNodes)
				{
					// Comments between the settings get no row.
					if (child.NodeType != XmlNodeType.Element)
						continue;
					// Every setting must carry a Type with text; a value other than Textbox or
					// Combobox gets no control but still uses up a row.
					switch (child.SelectSingleNode("Type/text()").Value)
					{
                        case "Textbox" :
                            Label txtLabelForTextBox = new Label();
                            txtLabelForTextBox.Text = child.Name + ": ";
                            txtLabelForTextBox.TextAlign = ContentAlignment.MiddleRight;
                            txtLabelForTextBox.Size = new Size(labelWidth / 2, labelHeight);
                            txtLabelForTextBox.Location = new Point(left, top);
                            left += labelWidth / 2 + labelsep / 2;
                            gbEditor.Controls.Add(txtLabelForTextBox);
                            TextBox txt = new TextBox();
						    txt.Text = child.SelectSingleNode("Text").InnerText;
						    // The Tag keeps the Text element itself, so txt_TextChanged writes each
						    // edit straight into xmlDoc.
						    txt.Tag = child.SelectSingleNode("Text");
						    txt.TextChanged += new EventHandler(txt_TextChanged);
						    txt.Size = new Size(labelWidth, labelHeight);
						    txt.Location = new Point(left, top);
						    txt.Font = new Font("Microsoft Sans Serif", (float)8.25);
						    gbEditor.Controls.Add(txt);
						break;
                        case "Combobox" :
                                Label txtLabelForComboBox = new Label();
                                txtLabelForComboBox.Text = child.Name + ": ";
                                txtLabelForComboBox.TextAlign = ContentAlignment.MiddleRight;
                                txtLabelForComboBox.Size = new Size(labelWidth / 2, labelHeight);
                                txtLabelForComboBox.Location = new Point(left, top);
                                left += labelWidth / 2 + labelsep / 2;
                                gbEditor.Controls.Add(txtLabelForComboBox);
                                ComboBox combo = new ComboBox();
                                // Options come from each Item text under Items; the Text value is
                                // shown even when it is not one of them.
                                XmlNodeList itemsNode = child.SelectSingleNode("Items").SelectNodes("Item/text()");
                                foreach (XmlNode item in itemsNode)
                                {
                                    combo.Items.Add(item.Value);
                                }
						        combo.Text = child.SelectSingleNode("Text").InnerText;
						        combo.Tag = child.SelectSingleNode("Text");
                                        // Both events write back, so picking an option and typing
                                        // free text both update the node.
                                        combo.SelectedIndexChanged += new EventHandler(cbo_SelectedItemChanged);
						        combo.TextChanged += new EventHandler(cbo_SelectedItemChanged);
						        combo.Size = new Size(labelWidth, labelHeight);
						        combo.Location = new Point(left, top);
						        combo.Font = new Font("Microsoft Sans Serif", (float)8.25);
						        gbEditor.Controls.Add(combo);
						break;
					}
					// Back to 20 for the next row's label, 45 pixels lower.
					left = labelsep;
					top += labelHeight + labelsep;

				}
			}
		}
		
		
		void ControlsToXml()
		{
		}


		/// <summary>
		/// Setting InnerText on the Text element changes the document in memory only; nothing reaches disk
		/// until Save Changes.
		/// </summary>
		private void txt_TextChanged(object sender, EventArgs e)
		{
			((sender as TextBox).Tag as XmlNode).InnerText =  (sender as TextBox).Text;
		}

		private void cbo_SelectedItemChanged(object sender, EventArgs e)
		{
			((sender as ComboBox).Tag as XmlNode).InnerText =  (sender as ComboBox).Text;
		}

		private void btnSaveChanges_Click(object sender, EventArgs e)
		{
			// Writes the whole document, with every edit the handlers pushed into it, over the
			// file it was loaded from.
			if (xmlDoc != null)
				xmlDoc.Save(filePath);
		}

		private void XmlEditor_Load(object sender, EventArgs e)
		{
	
		}
	}
}
