/*
 * Edits the properties of one XML node: a header tree on the left lists the node's property
 * headers, and choosing one lays out an editor per property in BodyPanel. Each editor is the
 * Shared.Controls class named by its ControlTypes row, created by reflection, tagged with its
 * property row, loaded from the node and only then initialized, so loading does not mark the
 * document changed. Later edits are saved by the editors themselves through PropertyShared, which
 * finds this window as the editor's Parent.Parent. BodyPanel is added first, so it is the first
 * Panel among the window's controls, where the file editors look for the size editor.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using Shared.DAL;

namespace Shared.Controls
{
	/// <summary>
	/// Properties window holding the header tree and the panel of property editors.
	/// </summary>
	public class PanelPropertiesWindow : System.Windows.Forms.UserControl, IPropertiesWindow
	{
		private System.Windows.Forms.Panel pnlBody;
		private System.Windows.Forms.Panel pnlButtons;
		private HeaderTreeView tvHeaders;
		/// <summary>
		/// Closes the hosting dialog; the dialog also uses it as its cancel button.
		/// </summary>
		public System.Windows.Forms.Button btnOK;

		private XmlNode curXmlNode = null;
		private DataRow curDataRow = null;
		private XmlNode structureNode = null;
		private XmlNode resourcesNode = null;
		private XmlNode styleNode = null;
		private XmlNamespaceManager stylesNamespaceManager = null;
		private IDocument document = null;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PanelPropertiesWindow()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.pnlBody = new System.Windows.Forms.Panel();
			this.tvHeaders = new HeaderTreeView(this);
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnOK = new System.Windows.Forms.Button();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlBody
			// 
			this.pnlBody.AutoScroll = true;
			this.pnlBody.BackColor = Constants.backgroundColor;
			this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBody.Name = "pnlBody";
			this.pnlBody.TabIndex = 1;
			// 
			// tvHeaders
			// 
			this.tvHeaders.Dock = System.Windows.Forms.DockStyle.Left;
			this.tvHeaders.Name = "tvHeaders";
			this.tvHeaders.Width = Constants.tabmenuWidth;
			this.tvHeaders.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Font = Constants.fntLbl;
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(Constants.buttonWidth, Constants.buttonHeight);
			this.btnOK.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// 
			// pnlButtons
			// 
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Padding = new System.Windows.Forms.Padding(Constants.space);
			this.pnlButtons.Size = new System.Drawing.Size(Constants.panelWidth, Constants.buttonHeight + 2 * Constants.space);
			this.pnlButtons.Controls.Add(this.btnOK);
			this.pnlButtons.TabIndex = 2;
			// 
			// PanelPropertiesWindow
			// 
			this.Controls.Add(this.pnlBody);
			this.Controls.Add(this.tvHeaders);
			this.Controls.Add(this.pnlButtons);
			this.Name = "PanelPropertiesWindow";
			this.Size = new System.Drawing.Size(Constants.tabmenuWidth + Constants.panelWidth, Constants.panelHeight);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Gets the tree of property headers of the current node.
		/// </summary>
		public HeaderTreeView HeaderTreeView
		{
			get { return tvHeaders; }
		}

		/// <summary>
		/// Gets the panel holding the property editors.
		/// </summary>
		public Panel BodyPanel
		{
			get { return pnlBody; }
		}

		public XmlNode CurXmlNode
		{
			get { return curXmlNode; }
		}

		public DataRow CurDataRow
		{
			get { return curDataRow; }
		}

		public XmlNode StructureNode
		{
			get { return structureNode; }
			set { structureNode = value; }
		}

		public XmlNode ResourcesNode
		{
			get { return resourcesNode; }
			set { resourcesNode = value; }
		}

		public XmlNode StyleNode
		{
			get { return styleNode; }
			set { styleNode = value; }
		}

		public XmlNamespaceManager StylesNamespaceManager
		{
			get { return stylesNamespaceManager; }
			set { stylesNamespaceManager = value; }
		}

		public IDocument Document
		{
			get { return document; }
			set { document = value; }
		}

		/// <summary>
		/// Takes the document's Structure, Resources and Style elements. In individual mode the
		/// header tree is hidden, though still filled, and the first header is shown directly.
		/// showTreeView is not used: the caller passes its preview flag there.
		/// </summary>
		public void Initialize(XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgrStyles, IDocument document, bool showIndividualPropertiesOnly, bool showTreeView)
		{
			this.document = document;
			stylesNamespaceManager = xmlnsmgrStyles;
			structureNode = xmlDoc.DocumentElement.SelectSingleNode("Structure");
			resourcesNode = xmlDoc.DocumentElement.SelectSingleNode("Resources");
			styleNode = xmlDoc.DocumentElement.SelectSingleNode("Style");
			tvHeaders.Visible = !showIndividualPropertiesOnly;
		}

		/// <summary>
		/// Lays out the editors of a header: a group row (ControlTypeID 1) stands for its child
		/// properties, in their Order, leaving out the sub-headers; any other row is shown alone.
		/// Rows are placed left to right until one has NewLine set.
		/// </summary>
		/// <param name="propertyRow"></param>
		/// <param name="node"></param>
		public void ShowProperties(DataRow propertyRow, XmlNode node)
		{
			curXmlNode = node;
			curDataRow = propertyRow;

			pnlBody.SuspendLayout();
			pnlBody.Controls.Clear();

			DataRow[] rows = new DataRow[]{ propertyRow };
			if(int.Parse(propertyRow["ControlTypeID"].ToString()) == 1)
			{
				DataRow[] families = DataAccess.dsNodeSystem.PropertyFamilies.Select("ParentPropertyID = " + propertyRow["PropertyID"].ToString(), "Order");
				rows = new DataRow[families.Length];
				for(int i = 0; i < families.Length; i++)
				{
					rows[i] = DataAccess.dsNodeSystem.Properties.Rows.Find(families[i]["ChildPropertyID"]);
				}
			}

			int x = Constants.leftMargin;
			int y = Constants.topMargin;
			int rowHeight = 0;
			foreach(DataRow row in rows)
			{
				if(int.Parse(row["ControlTypeID"].ToString()) == 1)
				{
					continue;
				}

				// The editor needs its Tag and its place in BodyPanel before loading, and is
				// initialized last so that loading does not save.
				string className = DataAccess.dsNodeSystem.ControlTypes.Select("ControlTypeID = " + row["ControlTypeID"].ToString())[0]["ControlTypeName"].ToString();
				Control editor = (Control)Activator.CreateInstance(Type.GetType("Shared.Controls." + className));
				editor.Tag = row;
				((IPropertyChild)editor).PropertyName = row["PropertyName"].ToString();
				pnlBody.Controls.Add(editor);
				PropertyShared.LoadValue(curXmlNode, editor, row, (bool)curDataRow["Inheritable"]);
				((IPropertyChild)editor).Initialize();

				// A hidden editor stays in the panel, where the file editors may look for it.
				if(!(bool)row["Visible"])
				{
					editor.Visible = false;
					continue;
				}

				bool hasCheckBox = (bool)row["HasCheckBox"];
				int left = x + (hasCheckBox ? Constants.ipchkWidth + Constants.space : 0);
				int top = y;
				int right = 0;
				Label label = null;
				if((bool)row["HasLabel"])
				{
					label = new Label();
					label.Font = Constants.fntLbl;
					label.AutoSize = true;
					label.Text = PropertyShared.GetPropertyName(row);
					label.Location = new Point(left, y);
					pnlBody.Controls.Add(label);
					top += Constants.propertyLabelHeight;
					right = label.Right;
				}
				editor.Location = new Point(left, top);

				// Checked means the node has its own value; unchecked shows the inherited one.
				if(hasCheckBox)
				{
					CheckBox chkOwnValue = new CheckBox();
					chkOwnValue.Size = new Size(Constants.ipchkWidth, Constants.ctrHeight);
					chkOwnValue.Location = new Point(x, top);
					chkOwnValue.Tag = (label != null) ? new Control[]{ label, editor } : new Control[]{ editor };
					chkOwnValue.Checked = (curXmlNode.SelectSingleNode(String.Format("Properties/Property[@Name='{0}']", row["PropertyName"])) != null);
					chkOwnValue.Enabled = (bool)row["Enabled"];
					pnlBody.Controls.Add(chkOwnValue);
					chkOwnValue.CheckedChanged += new EventHandler(PropertyShared.InheritParentCheckBox_CheckedChanged);
					PropertyShared.InheritParentCheckBox_CheckedChanged(chkOwnValue, null);
				}
				editor.Enabled = editor.Enabled && (bool)row["Enabled"];

				rowHeight = Math.Max(rowHeight, editor.Bottom - y);
				if((bool)row["NewLine"])
				{
					x = Constants.leftMargin;
					y += Math.Max(Constants.newLine, rowHeight + Constants.vspace);
					rowHeight = 0;
				}
				else
				{
					x = Math.Max(right, editor.Right) + Constants.hspace;
				}
			}
			pnlBody.ResumeLayout();
		}
	}
}
