/*
 * Shows an XML node document as a tree and lets the user select, preview, drag, cut, copy, paste,
 * add, delete and edit nodes. Each TreeNode's Tag holds its XmlNode, and child elements sit under
 * a "Nodes" element, so one tree level up is two XML parent steps. Initialize must run first: it
 * loads the document, builds the styles namespace manager and gives the context menu its preview
 * target, which the selection, double-click and keyboard handlers then use. Clipboard work goes
 * through AdvancedNodeManipulation, and every paste sets HasChanges.
 */
using System;
using System.Windows.Forms;
using System.Xml; 
using System.Drawing;
 using System.Data;
 using System.Reflection;
 using System.Security.Cryptography;
 using Shared.BaseForms;
 using Shared.DAL;
 using Shared.Miscellenous;
 using static Shared.Miscellenous.Messages;
using ContextMenu=System.Windows.Forms.ContextMenu;
using Datatable = System.Data.DataTable;
using TreeView=System.Windows.Forms.TreeView;
using Shared.Globalization;

namespace Shared.Controls{
	[System.Drawing.ToolboxBitmap(typeof(TreeView))]
	public class NodeTreeView : AdTreeView, IDocument {
		/// <summary>
		/// Windows double-click message, intercepted in WndProc.
		/// </summary>
		private const int WM_LBUTTONDBLCLK			= 0x203;
		private NodeContextMenu cmNodeManipulation=null;
		private HeaderTreeView tvTabs			= null;
		private bool hasChanges				= false;
        private XmlDocument xmlDoc;
        private XmlNamespaceManager xmlnsmgrStyles;
        private string filePath;
        private System.Drawing.Point curPoint;
			
		private ITabHeader headerTreeView		= null;
		/// <summary>
		/// Cut and copy store their source in this instance and paste reads it back, so the same
		/// instance must serve both steps.
		/// </summary>
		private AdvancedNodeManipulation nodeMan;
		private ToolTip toolTip;
		private ICompilationStatusHandler compilationStatusHandler;

		/// <summary>
		/// Hooks selection preview and drag start, keeps the selection highlighted when focus
		/// leaves, and uses the shared icon list only if it is already built.
		/// </summary>
		public NodeTreeView() {
			AfterSelect+=new TreeViewEventHandler(NodeTreeView_AfterSelect);
			cmNodeManipulation = new NodeContextMenu(this);
			nodeMan = new AdvancedNodeManipulation();
			this.AllowDrop = true;

			if (Constants.nodeIconList!=null)
				this.ImageList = Constants.nodeIconList;
			this.HideSelection = false;
			this.ItemDrag +=new ItemDragEventHandler(NodeTreeView_ItemDrag);
			toolTip = new ToolTip();
			toolTip.InitialDelay = Constants.toolTipInitialDelay;
			toolTip.ReshowDelay = Constants.toolTipReshowDelay;
			toolTip.AutoPopDelay = Constants.toolTipAutoPopDelay;
		}

		/// <summary>
		/// A double-click on the selected node opens the properties dialog instead of reaching the
		/// base control.
		/// </summary>
		protected override void WndProc(ref Message m) {
			int guesstimateNodeLeft,guesstimateNodeRight,upperBound,lowerBound;

			switch (m.Msg) {
				case WM_LBUTTONDBLCLK:
					if (this.SelectedNode==null)
						break;
					// The hit area is the node's bounds widened by one icon width on each side.
					// For example, with Left 40, Width 60 and 16-pixel icons, X from 24 to 116
					// counts.
					guesstimateNodeLeft = this.SelectedNode.Bounds.Left-this.ImageList.ImageSize.Width;
					guesstimateNodeRight = this.SelectedNode.Bounds.Left + this.SelectedNode.Bounds.Width + this.ImageList.ImageSize.Width;
					upperBound = this.SelectedNode.Bounds.Top;
					lowerBound = upperBound + this.SelectedNode.Bounds.Height;
				
					if (this.SelectedNode!=null &&
						curPoint.X>=guesstimateNodeLeft && curPoint.X<=guesstimateNodeRight &&
						curPoint.Y >= upperBound && curPoint.Y <= lowerBound) {
						// Returning here skips base.WndProc, so the tree does not also process the
						// double-click.
						cmNodeManipulation.ShowPropertiesWindow(true);
						return;
					}

					break;
			}
			base.WndProc(ref m);
		}


		public void Initialize(string path, IPagePreview pagePreview) {
			xmlDoc = new XmlDocument();
			if (path!=null) {
				filePath = path;
				XmlTextReader reader = new XmlTextReader(path);
				// External DTDs and entities are not resolved while a user file loads.
				reader.XmlResolver = null;
				try {
					xmlDoc.Load(reader);
				} finally {
					reader.Close();
				}
			} else {
				// With no path, the embedded template is loaded and FilePath keeps its earlier
				// value.
				xmlDoc.Load(Constants.ProgramAssembly.GetManifestResourceStream(Constants.fileTemplateResourceName));
			}
			
			// create a namespace manager 
			xmlnsmgrStyles= new XmlNamespaceManager(xmlDoc.NameTable);
			xmlnsmgrStyles.AddNamespace("xsi","http://www.qtistyles.example/qtistyle");
			cmNodeManipulation.PagePreview = pagePreview;
		}

		public XmlDocument XmlDocument {
			get {
				return xmlDoc;
			}
			// Replacing the document here does not rebuild StylesNamespaceManager, which stays
			// bound to the old document's name table.
			set {
				xmlDoc = value;
			}
		}

		#region IDocument Members

		public ICompilationStatusHandler CompilationStatusHandler {
			get {
				return compilationStatusHandler;
			}
			set {
				compilationStatusHandler = value;
			}
		}

		#endregion

		public NodeContextMenu NodeContextMenu {
			get {
				return cmNodeManipulation;
			}
		}

		public XmlNamespaceManager StylesNamespaceManager {
			get {
				return xmlnsmgrStyles;
			}
			set {
				xmlnsmgrStyles = value;
			}
		}

		/// <summary>
		/// Set by ShowPropertiesWindow to the dialog's header tree; AfterSelect then points it at
		/// each new selection.
		/// </summary>
		public ITabHeader HeaderTreeView {
			get {
				return headerTreeView;
			}
			set {
				headerTreeView = value;
			}
		}

		public string FilePath {
			get{ return filePath; }
			set{ filePath=value; }
		}

		public bool HasChanges {
			get { return hasChanges; }
			set { hasChanges = value; }
		}

		public AdvancedNodeManipulation AdvancedNodeManipulation {
			get { return nodeMan; }
		}

		public NodeTreeView(HeaderTreeView tvTabs) : this() {
			this.tvTabs = tvTabs;
		}

		
		/// <summary>
		/// Separate from HeaderTreeView: only the constructor overload or this setter fills it.
		/// </summary>
		public HeaderTreeView CurrentHeaderTreeView {
			get { return tvTabs; }
			set { tvTabs = value; }
		}

		public ToolTip ToolTip {
			get {
				return toolTip;
			}
		}

		/// <summary>
		/// A right-click selects the node under the pointer and opens the node menu there, so
		/// context menu actions apply to that node; other buttons only reach the base control.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			// Kept for the double-click hit test in WndProc.
			curPoint = new Point(e.X, e.Y);
			if (e.Button!=MouseButtons.Right)
				return;

			Point p=new Point(e.X,e.Y);
			TreeNode selNode = GetNodeAt(p);
			if (selNode==null)
				return;

			SelectedNode = selNode;
			cmNodeManipulation.TrackPopup(PointToScreen(p));
		}

		/// <summary>
		/// The Apps key opens the node menu just below the selected node, offset half the control's
		/// width; Delete removes the selected node through the same menu.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e) {
			if (e.KeyCode==Keys.Apps) {
				Point p = new Point(this.SelectedNode.Bounds.Left+this.Width/2, this.SelectedNode.Bounds.Bottom);
				cmNodeManipulation.TrackPopup(this.PointToScreen(p));
			} else if (e.KeyCode==Keys.Delete) {
				cmNodeManipulation.DeleteNode();
			}
		}

		public void DeleteSelectedNode() {
			cmNodeManipulation.DeleteNode();
		}

		/// <summary>
		/// Climbs two XML levels at a time until NID is 3 or less, or from 42 to 50. NID 10 keeps
		/// climbing; 45 stops at once. The climb relies on every climbed-to ancestor having an NID
		/// attribute.
		/// </summary>
		private void NodeTreeView_AfterSelect(object sender, TreeViewEventArgs e) {
			if (SelectedNode != null) {
                var node = (XmlNode) SelectedNode.Tag;
				while (int.Parse(node.Attributes["NID"].Value)>3
					&& !(int.Parse(node.Attributes["NID"].Value)>41 && int.Parse(node.Attributes["NID"].Value)<51.0))
					node = node.ParentNode.ParentNode;
				

				cmNodeManipulation.PagePreview.Preview(this, node, false, null, true);
				// this is necessary in order to set the target of the properties window.
				if (headerTreeView!=null)
					HeaderTreeView.ParentNode = SelectedNode;
			}
		}

		/// <summary>
		/// The tooltip text is rebuilt only when the pointer reaches a different node, which
		/// lastUsedNode tracks.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			TreeNode curNode = GetNodeAt(e.X,e.Y);
			if (curNode!=null) {
					//if mouse has moved over a different node, hide the box
					if (lastUsedNode!=curNode) {
							lastUsedNode = curNode;
							if (toolTip.Active) {
									toolTip.Active = false;
								}
							XmlNode xmlNode = (XmlNode)curNode.Tag;
							string help =  Shared.Globalization.Utilities.GetNodeHelp(xmlNode);
							toolTip.SetToolTip(this, help );
						}
					toolTip.Active = true;

				}
			base.OnMouseMove (e);
		}

		/// <summary>
		/// Last node the tooltip was built for; null until the pointer first passes over a node.
		/// </summary>
		private TreeNode lastUsedNode = null;


		/// <summary>
		/// Passes the TreeNode itself as drag data, which OnDragEnter and OnDragDrop expect.
		/// </summary>
		private void NodeTreeView_ItemDrag(object sender, ItemDragEventArgs e) {
			DoDragDrop(e.Item,DragDropEffects.Move | DragDropEffects.Copy);
		}

		/// <summary>
		/// A drag within this tree moves; a drag from another tree copies. Other data types leave
		/// the effect unset.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent) {
			base.OnDragEnter(drgevent);
			if (drgevent.Data.GetDataPresent(typeof(TreeNode))) {
				TreeNode node = (TreeNode)drgevent.Data.GetData(typeof(TreeNode));
				if (node.TreeView==this) {
					drgevent.Effect = DragDropEffects.Move;
				} else {
					drgevent.Effect = DragDropEffects.Copy;
				}
			}
		}

		protected override void OnDragDrop(DragEventArgs drgevent) {
			base.OnDragDrop (drgevent);
			if (drgevent.Data.GetDataPresent(typeof(TreeNode))) {
				TreeNode node = (TreeNode)drgevent.Data.GetData(typeof(TreeNode));
				Point p = new Point(drgevent.X,drgevent.Y);
				// Drop coordinates arrive in screen space.
				p = PointToClient(p);
				TreeNode targetNode = GetNodeAt(p);
				if (targetNode==null)
					return;
				int targetAbsIndex=-1;

				// Over the label, the drop goes into the target's parent at the target's position.
				// Example: height 16, pointer 10 below the top, 10 >= 8, so the new index is
				// Index+1 (after the target).
				if (targetNode.Bounds.Contains(p)) { // mouse over target node. can only be child node

					// determine whether mouse pointer is higher or lower in target
					// if higher, add new node before target node. if lower, after
					
					int offsetFromTop = p.Y - targetNode.Bounds.Top;
					if (offsetFromTop>= targetNode.Bounds.Height/2) {
						targetAbsIndex = targetNode.Index+1;
					} else {
						if (targetNode!=null) {
							targetAbsIndex = targetNode.Index;
						} else {
							targetAbsIndex = 0;
						}
					}
					targetNode = targetNode.Parent;
				} else {
					// Over the row but outside the label, the node is appended as the target's
					// last child.
					targetAbsIndex = targetNode.Nodes.Count;
				}

				// The source document is read from the dragged node's own tree, so drags between
				// documents cut or copy from the right XML.
				if (drgevent.Effect==DragDropEffects.Move) {
					// cut node
					DoCutAction(((IDocument)node.TreeView).XmlDocument,node);
				} else {
					// copy node
					DoCopyAction(((IDocument)node.TreeView).XmlDocument,node);
				}
				

				if (targetNode!=null) {
					DoPasteAction(((IDocument)targetNode.TreeView).XmlDocument,targetNode,targetAbsIndex);
				}
				// Selects the node that received the paste, which runs the AfterSelect preview.
				SelectedNode = targetNode;
			}
		}

		public void DoCutAction(XmlDocument sourceDoc,TreeNode sourceNode) {
			nodeMan.DoManipuationAction(sourceDoc, sourceNode, NodeManipulationAction.Cut);
		}

		public void DoCutAction() {
			DoCutAction(xmlDoc,SelectedNode);
		}

		public void DoCopyAction(XmlDocument sourceDoc,TreeNode sourceNode) {
			nodeMan.DoManipuationAction(sourceDoc, sourceNode, NodeManipulationAction.Copy);
		}

		public void DoCopyAction() {
			DoCopyAction(xmlDoc,SelectedNode);
		}

		/// <summary>
		/// Inserts what the last cut or copy stored at absIdx among destNode's children.
		/// </summary>
		public void DoPasteAction(XmlDocument destDoc, TreeNode destNode, int absIdx) {
			nodeMan.DoPasteAction(destDoc, destNode, absIdx);
			hasChanges = true;
		}

		/// <summary>
		/// Pastes as the last child of the selected node.
		/// </summary>
		public void DoPasteAction() {
			DoPasteAction(xmlDoc, SelectedNode, SelectedNode.Nodes.Count);
		}
		/// <summary>
		/// Pastes as the last sibling of the selected node, then selects that last sibling.
		/// </summary>
		public void DoPasteParentAction() {
			DoPasteAction(xmlDoc, SelectedNode.Parent, SelectedNode.Parent.Nodes.Count);
			SelectedNode = SelectedNode.Parent.Nodes[SelectedNode.Parent.Nodes.Count-1];
		}
		
		/// <summary>
		/// Walks up to the root node; any exception, such as having no selection, is swallowed and
		/// leaves the selection as it was.
		/// </summary>
		public void SelectMainNode() {
			try {
				while(SelectedNode.Parent!=null)
					SelectedNode = SelectedNode.Parent;
			} catch (Exception) {}
		}

		/// <summary>
		/// Appends a new XML element of nodeType with a fresh ID under the selected element's
		/// "Nodes" child, then mirrors it as a child TreeNode.
		/// </summary>
		public void AddNode(string nodeType, string nID) {
			XmlNode parent = (XmlNode)SelectedNode.Tag;
			String newID = NodeShared.GetNewID(this.XmlDocument);
			XmlNode newNode = NodeShared.CreateNewNode(this.XmlDocument, newID, nID, nodeType);
			parent.SelectSingleNode("Nodes").AppendChild(newNode);
			
			// Apostrophes are doubled so the name is a valid DataTable filter literal; rows[0]
			// requires the type to exist in the node system table.
			DataRow[] rows = DataAccess.dsNodeSystem.Nodes.Select("NodeName = '"+(nodeType==null ? null : nodeType.Replace("'","''"))+"'");
			object keyIndex = Constants.htNodeIcons[rows[0]["NodeID"]]; //get image index for node type
			TreeNode newTreeNode = new TreeNode(NodeShared.GetNodeName(newNode));
			if (keyIndex!=null) {
				// Without an icon mapping for the type, the new node keeps the tree's default
				// image.
				int newIndex=Convert.ToInt32(keyIndex.ToString());
				newTreeNode.ImageIndex =
					newTreeNode.SelectedImageIndex = newIndex;
			}
			
			// The Tag link keeps the tree node and XML element in step for later edits and
			// clipboard actions.
			newTreeNode.Tag = newNode;
			SelectedNode.Nodes.Add(newTreeNode);
			NodeShared.AddIndividualPropertiesInitialValues(newNode);

			
			HasChanges = true;
			// Selecting the new node triggers AfterSelect, which previews it.
			SelectedNode = newTreeNode;
		}

		public void Preview() {
			if (Miscellenous.Utilities.CanCompile())
				return;
			if (SelectedNode==null)
				return;
			var node = (XmlNode) SelectedNode.Tag;
			// Climbs while NID is from 4 to 41, a different range than AfterSelect's. NID 55 stays
			// here but keeps climbing in AfterSelect.
			while (int.Parse(node.Attributes["NID"].Value) > 3
				&& int.Parse(node.Attributes["NID"].Value) < 42)
				node = node.ParentNode.ParentNode;

			// Logging is off only for files whose names end in the debug names; it is on when
			// there is no file path.
			var bLoggingEnabled = FilePath != null ? !FilePath.EndsWith("debug.qwf") && !FilePath.EndsWith("debug.qwz")  : true;
			cmNodeManipulation.PagePreview.Preview(this, node, true, CompilationStatusHandler, bLoggingEnabled);
		}

		public void ShowPropertiesWindow(bool showIndividualPropertiesOnly) {
			try {

				// Reads the property rows for the selected node's type; a type with none shows no
				// dialog.
				DataRow[] nodeProperties = DataAccess.dsNodeSystem.NodeProperties.Select("NodeID = "+NodeShared.GetUsableRow(SelectedNode)["NodeID"].ToString());
				if (nodeProperties.Length<1)
					return;

				bool savePreview = false;

				ResizableForm frmThemeProps = new ResizableForm(!showIndividualPropertiesOnly);

				frmThemeProps.MaximizeBox = false;
				frmThemeProps.MinimizeBox =false;
				if (!showIndividualPropertiesOnly) {
					frmThemeProps.Text = MessageManager.GetString("ThemesOverridesPanelWindow");
				} else {
					frmThemeProps.Text = MessageManager.GetString("PropertiesWindow");
				}
				PanelPropertiesWindow propertiesPanel = new PanelPropertiesWindow();
				// Pointing HeaderTreeView at the dialog's tree lets later selections retarget it.
				HeaderTreeView = propertiesPanel.HeaderTreeView;

				propertiesPanel.HeaderTreeView.ParentNode = SelectedNode;
				propertiesPanel.Initialize(XmlDocument, StylesNamespaceManager, this, showIndividualPropertiesOnly, savePreview);
				propertiesPanel.HeaderTreeView.PopulateHeaders(showIndividualPropertiesOnly);
				propertiesPanel.Dock = DockStyle.Fill;
				frmThemeProps.Controls.Add(propertiesPanel);
				// Escape closes the dialog through the OK button.
				frmThemeProps.CancelButton = propertiesPanel.btnOK;
				frmThemeProps.StartPosition = FormStartPosition.CenterParent;
				frmThemeProps.ShowInTaskbar=false;
				// The dialog opens only if at least one header was populated; it is disposed in
				// either case.
				if (propertiesPanel.HeaderTreeView.Nodes.Count>0)
					frmThemeProps.ShowDialog(FindForm());
				frmThemeProps.Dispose();
			} catch (Exception e) {
				MessageManager.ThrowGeneralError(e);
			}
		}
	

	}
}
