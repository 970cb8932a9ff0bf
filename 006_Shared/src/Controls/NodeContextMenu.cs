/*
 * Provides the right-click menu of a NodeTreeView whose tree nodes carry XmlNode tags with an NID
 * attribute. Initialize creates the commands once, from the constructor. Each time the menu is
 * shown, TrackPopup re-reads the selected node to hide root-only items, label the preview item and
 * rebuild the New submenu from the node-system tables, grouped by category. Most click handlers
 * delegate to the tree view. DeleteNode removes the node from both the XML document and the tree
 * itself. A tree view with a selected node must be set first.
 */
using System; 
using System.Collections;
using System.Drawing;
using System.Data;
using System.Xml;
using System.Windows.Forms;

using Crownwood.Magic.Menus;

using Shared.Miscellenous;
using static Shared.Miscellenous.Messages;
using Shared.DAL;

using Shared;

namespace Shared.Controls
{
	[ToolboxBitmap(typeof(System.Windows.Forms.ContextMenu))]
	public class NodeContextMenu : PopupMenu
	{
		/// <summary>
		/// the treeview where this context menu is attached
		/// </summary>
		private NodeTreeView curTreeView;
		private IPagePreview pagePreview;

		/// <summary>
		/// will hold the literal name of the preview menu item
		/// </summary>
		private string strPreview = "Preview {0}";

		/// <summary>
		/// commands surrounding all the menu actions
		/// </summary>
		private MenuCommand 
			mnuAddNode, 
			mnuDeleteNode,
			mnuPropertiesNode, 
			mnuDuplicateNode, 
			mnuCut, mnuCopy, mnuPaste,
			mnuMoveUp, mnuMoveDown, mnuMoveToTop, mnuMoveToBottom,
			mnuExpandAll, mnuPreviewDash, mnuPreview,
            mnuThemeOverride,
			mnuDash, mnuDash2;

		/// <summary>
		/// false if it is not the root node
		/// true if the current node is the root node
		/// </summary>
		private bool isRootNode = false;

		/// <summary>
		/// Builds the commands first; both tree-view constructors chain here, so the commands exist
		/// before a view is stored.
		/// </summary>
		public NodeContextMenu()
		{
			Initialize();
			this.Animate  = Animate.No;
		}

		public NodeContextMenu(NodeTreeView curTreeView) : this()
		{
			// A null view leaves the field unset; CurrentTreeView must then be assigned before the
			// menu is shown, because TrackPopup reads it without a check.
			if(curTreeView != null)
			{
				this.curTreeView = curTreeView;
			}
		}

		public NodeContextMenu(NodeTreeView curTreeView, IPagePreview pagePreview) : this()
		{
			// The page preview is stored only together with a non-null view.
			if(curTreeView != null)
			{
				this.curTreeView = curTreeView;
				this.pagePreview = pagePreview;
			}


		}

		public NodeTreeView CurrentTreeView
		{
			get
			{
				return curTreeView;
			}
			set
			{
				curTreeView = value;
			}
		}

		public IPagePreview PagePreview
		{
			get
			{
				return pagePreview;
			}
			set
			{
				pagePreview = value;
			}
		}

		/// <summary>
		/// creates all the menu commands and adds them to this menu
		/// </summary>
		public void Initialize()
		{
			// The New item gets no click handler; TrackPopup fills it with category submenus every
			// time the menu opens.
			this.mnuAddNode = new MenuCommand(MenusManager.GetString("New"));

            //Theme Overrides Menu
            mnuThemeOverride = new MenuCommand(MenusManager.GetString("ThemeOverridesPanel"));
            // Every icon key must exist in Constants.htMenuIcons: a missing key gives null, and
            // the cast to int then throws.
            mnuThemeOverride.ImageList = Constants.menuIconsList;
            mnuThemeOverride.ImageIndex = (int)Constants.htMenuIcons["ThemeOverride"];
            mnuThemeOverride.Click += new System.EventHandler(mnuThemeOverride_Click);

			//Clipboard Functionality
			this.mnuCut = new MenuCommand(MenusManager.GetString("Cut"));
            mnuCut.ImageList = Constants.menuIconsList;
            mnuCut.ImageIndex = (int)Constants.htMenuIcons["Cut"];
			this.mnuCut.Click += new System.EventHandler(this.mnuCut_Click);
			this.mnuCopy = new MenuCommand(MenusManager.GetString("Copy"));
            mnuCopy.ImageList = Constants.menuIconsList;
            mnuCopy.ImageIndex = (int)Constants.htMenuIcons["Copy"];
			this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
			this.mnuPaste = new MenuCommand(MenusManager.GetString("Paste"));
            mnuPaste.ImageList = Constants.menuIconsList;
            mnuPaste.ImageIndex = (int)Constants.htMenuIcons["Paste"];
			this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);

			this.mnuExpandAll = new MenuCommand();
			this.mnuExpandAll.Text = MenusManager.GetString("ExpandAll");
			this.mnuExpandAll.Click += new EventHandler(this.mnuExpandAll_Click);

			//Properties Section
			this.mnuPropertiesNode = new MenuCommand(MenusManager.GetString("Properties"));
            mnuPropertiesNode.ImageList = Constants.menuIconsList;
            mnuPropertiesNode.ImageIndex = (int)Constants.htMenuIcons["Properties"];
			this.mnuPropertiesNode.Click += new System.EventHandler(this.mnuPropertiesNode_Click);

			//Initialize the dashes
			this.mnuDash = new MenuCommand("-");
			this.mnuDash2 = new MenuCommand("-");

			// isRootNode is private and never assigned in this class, so this branch always runs
			// and the commands that TrackPopup toggles always exist.
			if(!isRootNode)
			{
				//Duplicate nodes
				this.mnuDuplicateNode = new MenuCommand(MenusManager.GetString("Duplicate"));
				this.mnuDuplicateNode.Click += new EventHandler(this.mnuDuplicateNode_Click);

				//Delete node
				this.mnuDeleteNode = new MenuCommand(MenusManager.GetString("Delete"));
                mnuDeleteNode.ImageList = Constants.menuIconsList;
                mnuDeleteNode.ImageIndex = (int)Constants.htMenuIcons["Delete"];
				this.mnuDeleteNode.Click += new System.EventHandler(this.mnuDeleteNode_Click);

				this.mnuMoveUp = new MenuCommand(MenusManager.GetString("MoveUp"));
                mnuMoveUp.ImageList = Constants.menuIconsList;
                mnuMoveUp.ImageIndex = (int)Constants.htMenuIcons["MoveUp"];
				this.mnuMoveUp.Click += new System.EventHandler(this.mnuMoveUp_Click);
				this.mnuMoveDown = new MenuCommand(MenusManager.GetString("MoveDown"));
                mnuMoveDown.ImageList = Constants.menuIconsList;
                mnuMoveDown.ImageIndex = (int)Constants.htMenuIcons["MoveDown"];
				this.mnuMoveDown.Click += new System.EventHandler(this.mnuMoveDown_Click);
			}

			//usless dashes
			MenuCommand mnuDash3 = new MenuCommand("-");
			MenuCommand mnuDash4 = new MenuCommand("-");
			this.mnuPreviewDash = new MenuCommand("-");

			//preview the current node
			this.mnuPreview = new MenuCommand();
			this.mnuPreview.ImageList = Constants.menuIconsList;
            this.mnuPreview.ImageIndex = (int)Constants.htMenuIcons["Preview"];
			this.mnuPreview.Click += new System.EventHandler(this.mnuPreview_Click);

            
			//Arrange the other menu commands in order
			this.MenuCommands.AddRange(new MenuCommand[]{
															this.mnuAddNode, 
															this.mnuPropertiesNode,
															this.mnuDuplicateNode,
                                                            this.mnuThemeOverride,
															mnuDash4,
															this.mnuDeleteNode, 
															this.mnuCut, this.mnuCopy, this.mnuPaste,
															mnuDash,
															this.mnuMoveUp, this.mnuMoveDown,
															mnuDash2,
															mnuDash3, 
															this.mnuExpandAll, this.mnuPreviewDash, this.mnuPreview
														});
			

		}
	
	
		/// <summary>
		/// show the popup menu, updating the requirements based on the current (right) clicked node
		/// </summary>
		/// <param name="screenPos">the screen position where the menu is shown</param>
		/// <returns>the MenuCommand or the parent if TrackPopup if it was not a valid command</returns>
		public override MenuCommand TrackPopup(System.Drawing.Point screenPos)
		{
			// Needs a selected node whose Tag is an XmlNode with an integer NID attribute. NID 1,
			// the value DeleteNode refuses to remove, hides the duplicate, delete and move items
			// and their separators. Any other value shows them again, because the same menu object
			// is reused.
			XmlNode curNode = (XmlNode)curTreeView.SelectedNode.Tag;

			if(int.Parse(curNode.Attributes["NID"].Value) == 1)
			{
				mnuDuplicateNode.Visible = false;
				mnuDeleteNode.Visible = false;
				mnuDash.Visible = false;
				mnuPreviewDash.Visible = false;
				mnuMoveUp.Visible = false;
				mnuMoveDown.Visible = false;
			}
			else
			{
				mnuDuplicateNode.Visible = true;
				mnuDeleteNode.Visible = true;
				mnuDash.Visible = true;
				mnuPreviewDash.Visible = true;
				mnuMoveUp.Visible = true;
				mnuMoveDown.Visible = true;
			}

			//get the current node from the tag
			DataRow curRow = NodeShared.GetUsableRow(curTreeView.SelectedNode);

			//preview the page thing
			SetPreview();

			//determice if there were node properties associated with this node
            DataRow[] nodeRows = DataAccess.dsNodeSystem.NodeProperties.Select("NodeID = " + curRow["NodeID"].ToString());
			// HasProperties with true drives the Properties item and with false the Theme
			// Overrides item, matching the flag each item's click handler passes to
			// ShowPropertiesWindow.
			mnuPropertiesNode.Visible = NodeShared.HasProperties(curTreeView.SelectedNode, true);
            mnuThemeOverride.Visible = NodeShared.HasProperties(curTreeView.SelectedNode, false);

			//determine how many nodes we can add below each node
			mnuAddNode.MenuCommands.Clear();
			// The submenu is rebuilt on every popup, which is why its old entries were cleared
			// just above. NodeFamilies rows whose ParentNodeID equals this node's NodeID list the
			// child kinds it may take.
			DataRow[] addRows = DataAccess.dsNodeSystem.NodeFamilies.Select("ParentNodeID = " + curRow["NodeID"].ToString());
            
			//add our menu commands
			if(addRows.Length > 0)
			{
				MenuCommand mnuTempComm;
				DataRow childKindRow;
				int maxNodeCount;

				//create a hashtable of categories that we can add this node into
                Hashtable catHash = new Hashtable();
                // Creates one submenu per category, keyed by CategoryID as a string; a repeated
                // CategoryID would make Hashtable.Add throw.
                DataRow[] categoryRows = DataAccess.dsNodeSystem.Categories.Select("", "CategoryName");
                foreach (DataRow categoryRow in categoryRows)
                {
                    mnuTempComm = new MenuCommand(categoryRow["CategoryName"].ToString());
                    catHash.Add(categoryRow["CategoryID"].ToString(), mnuTempComm);
                }
				

				// Shown as soon as any family row exists, even if every category later turns out
				// empty and is hidden.
				mnuAddNode.Visible = true;

				//for each row possible, add it to the category hashtable
				foreach(DataRow addRow in addRows)
				{
					// Find looks the child kind up by the Nodes primary key; MaxNodeCount is
					// passed to CanAddChildNode, which decides from the selected XML node whether
					// one more child of that name fits.
					childKindRow = DataAccess.dsNodeSystem.Nodes.Rows.Find(addRow["ChildNodeID"]);
                    maxNodeCount = int.Parse(addRow["MaxNodeCount"].ToString());
					if(NodeShared.CanAddChildNode((XmlNode)curTreeView.SelectedNode.Tag, childKindRow["NodeName"].ToString(), maxNodeCount))
					{
						// The command carries the Nodes row in Tag, so mnuAddNode_Click can read
						// NodeName and NodeID from it later.
						mnuTempComm = new MenuCommand();
						mnuTempComm.Text = NodeShared.GetNodeName(childKindRow);
						mnuTempComm.Tag = childKindRow;
						mnuTempComm.ImageList = Constants.nodeContextIconList;
						object iconIndex = Constants.htNodeContextIconList[childKindRow["NodeID"]];
						// The icon is optional: only child kinds listed in htNodeContextIconList
						// get an image index.
						if(iconIndex != null)
						{
							mnuTempComm.ImageIndex = int.Parse(iconIndex.ToString());
						}
						
						// The child's CategoryID must be among the Categories rows, or the lookup
						// gives null and adding to it throws.
						mnuTempComm.Click += new EventHandler(this.mnuAddNode_Click);
						((MenuCommand)catHash[childKindRow["CategoryID"].ToString()]).MenuCommands.Add(mnuTempComm);
					}
				}
				
				{
					//add all of the category menu items
					MenuCommand[] categoryCommands = new MenuCommand[catHash.Count];
                    {
                        // The category submenus are added in Hashtable enumeration order, which
                        // Hashtable does not tie to insertion order or to the CategoryName sort.
                        IDictionaryEnumerator categories = catHash.GetEnumerator();
                        {
                            int outCount = 0;
                            while (categories.MoveNext())
                            {
                                categoryCommands[outCount++] = (MenuCommand)categories.Value;
                            }
                            mnuAddNode.MenuCommands.AddRange(categoryCommands);
                            foreach (MenuCommand categoryCommand in mnuAddNode.MenuCommands)
                            {
                                // Categories left with no addable child are hidden rather than
                                // removed.
                                if (categoryCommand.MenuCommands.Count < 1)
                                {
                                    categoryCommand.Visible = false;
                                }
                            }
                        }
                    }
                }
			}
			else
			{
				// No family rows means nothing can be added beneath this node.
				mnuAddNode.Visible = false;
			}

			// The base menu shows the items and returns the chosen command.
			return base.TrackPopup(screenPos);
		}

		/// <summary>
		/// sets the preview menu command based on this selected node
		/// </summary>
		public void SetPreview()
		{
			// The NID lookup table lives in the shared Constants and is built once, on first use.
			// It maps NID strings to indexes 0 to 10: 0 labels the preview as Assessment, 1 as
			// Section, and 2 to 10 as Question.
			if(Constants.previewTable == null)
			{

				Constants.previewTable = new Hashtable(22, .5f);
				Constants.previewTable.Add("1", 0);

				Constants.previewTable.Add("2", 1);

				Constants.previewTable.Add("3", 2);

				Constants.previewTable.Add("42", 3);
				Constants.previewTable.Add("43", 4);
				Constants.previewTable.Add("44", 5);
				Constants.previewTable.Add("45", 6);
				Constants.previewTable.Add("46", 7);
				Constants.previewTable.Add("47", 8);
				Constants.previewTable.Add("48", 9);
				Constants.previewTable.Add("49", 10);
			}
			// This check comes after the table is built; with no selection, the preview text keeps
			// whatever it was last set to.
			if(curTreeView.SelectedNode == null)
			{
				return;
			}
			XmlNode curNode = (XmlNode)curTreeView.SelectedNode.Tag;			
			string previewString = null;

			// NIDs from 4 to 41 have no table entry, so the loop climbs two XML levels at a time
			// until it meets one that does. For example, a node with NID 10 whose grandparent has
			// NID 3 is labelled Question. Each grandparent met must carry an NID attribute.
			while(int.Parse(curNode.Attributes["NID"].Value) > 3 && int.Parse(curNode.Attributes["NID"].Value) < 42)
			{
				curNode = curNode.ParentNode.ParentNode;
			}
			string curValue = curNode.Attributes["NID"].Value;
			// An NID still missing from the table, such as 50, leaves previewString null, and
			// string.Format then fills {0} with empty text.
			object previewIndex = curValue != null ? Constants.previewTable[curValue] : null;
			if(previewIndex != null)
			{
				switch((int)previewIndex)
				{
					case 0 : previewString = MessageManager.GetString("Assessment"); break;
					case 1 : previewString = MessageManager.GetString("Section"); break;
					case 2 : previewString = MessageManager.GetString("Question"); break;
					case 3 : previewString = MessageManager.GetString("Question"); break;
					case 4 : previewString = MessageManager.GetString("Question"); break;
					case 5 : previewString = MessageManager.GetString("Question"); break;
					case 6 : previewString = MessageManager.GetString("Question"); break;
					case 7 : previewString = MessageManager.GetString("Question"); break;
					case 8 : previewString = MessageManager.GetString("Question"); break;
					case 9 : previewString = MessageManager.GetString("Question"); break;
					case 10 : previewString = MessageManager.GetString("Question"); break;
				}
			}
			mnuPreview.Text = string.Format(strPreview, previewString);
		}

		private void mnuAddNode_Click(object sender, EventArgs e)
		{
			//insert the data node
			MenuCommand mnuTempComm = (MenuCommand)sender;
            // NodeName and NodeID come from the Nodes row that TrackPopup stored in this command's
            // Tag.
            curTreeView.AddNode(((DataRow)mnuTempComm.Tag)["NodeName"].ToString(), ((DataRow)mnuTempComm.Tag)["NodeID"].ToString());

            // Expand acts on whichever node is selected after AddNode returns.
            curTreeView.SelectedNode.Expand();
		}

		/// <summary>
		/// deletes the currently selected node
		/// </summary>
		/// <param name="sender">not needed here</param>
		/// <param name="e">not needed here</param>
		private void mnuDeleteNode_Click(object sender, EventArgs e)
		{
			DeleteNode();
		}

		/// <summary>
		/// Duplicates the currently selected node
		/// </summary>
		/// <param name="sender">not needed</param>
		/// <param name="e">not needed</param>
		private void mnuDuplicateNode_Click(object sender, EventArgs e)
		{
			//duplicate the node for the treeview here.
			curTreeView.DoCopyAction();
			// The copy has to run before the paste, so the paste has the node that was just
			// copied.
			curTreeView.DoPasteParentAction();

		}

		public void DeleteNode()
		{
			// With nothing selected, nothing happens.
			if(curTreeView.SelectedNode == null)
			{
				return;
			}
			XmlNode xNode = (XmlNode)curTreeView.SelectedNode.Tag;
			// Repeats TrackPopup's NID 1 test as a string comparison, because this public method
			// can also be called without going through the menu.
			if(xNode.Attributes["NID"].Value == "1")
			{
				MessageBox.Show(MessageManager.GetString("CantDelete"), MessageManager.GetString("CantDeleteTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			DialogResult dr = MessageBox.Show(MessageManager.GetString("ConfirmDelete"), MessageManager.GetString("ConfirmDeleteTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if(dr == DialogResult.Yes)
			{
				// References to the node are removed while it is still attached to the document.
				// Then the XML node and the tree node are removed so both trees stay in step, and
				// HasChanges is set.
				NodeShared.RemoveReferences(curTreeView.XmlDocument, xNode);
				xNode.ParentNode.RemoveChild(xNode);
				curTreeView.SelectedNode.Remove();
				curTreeView.HasChanges = true;
			}
		}

		/// <summary>
		/// opens up a new properties window for this node
		/// </summary>
		/// <param name="sender">not needed</param>
		/// <param name="e">not needed</param>
		private void mnuPropertiesNode_Click(object sender, EventArgs e)
		{
            ShowPropertiesWindow(true);
		}

        private void mnuThemeOverride_Click(object sender, EventArgs e)
        {
            ShowPropertiesWindow(false);
        }

        /// <summary>
        /// true shows only the node's own properties and false shows the theme overrides, as the
        /// two click handlers above pass them.
        /// </summary>
        public void ShowPropertiesWindow(bool showIndividualPropertiesOnly)
        {
            curTreeView.ShowPropertiesWindow(showIndividualPropertiesOnly);
        }

		private void mnuCut_Click(object sender, EventArgs e)
		{
			curTreeView.DoCutAction();
		}

		private void mnuCopy_Click(object sender, EventArgs e)
		{
			curTreeView.DoCopyAction();
		}

		private void mnuPaste_Click(object sender, EventArgs e)
		{
			curTreeView.DoPasteAction();
		}

		private void mnuMoveUp_Click(object sender, EventArgs e)
		{
			// The move is carried out by the tree view's AdvancedNodeManipulation, which is given
			// both the XML document and the tree view.
			curTreeView.AdvancedNodeManipulation.DoMoveAction(curTreeView.XmlDocument, curTreeView, MoveAction.MoveUp);
		}

		private void mnuMoveDown_Click(object sender, EventArgs e)
		{
			curTreeView.AdvancedNodeManipulation.DoMoveAction(curTreeView.XmlDocument, curTreeView, MoveAction.MoveDown);
		}

		private void mnuMoveToTop_Click(object sender, EventArgs e)
		{
			curTreeView.AdvancedNodeManipulation.DoMoveAction(curTreeView.XmlDocument, curTreeView, MoveAction.MoveToTop);
		}


		private void mnuMoveToBottom_Click(object sender, EventArgs e)
		{
			curTreeView.AdvancedNodeManipulation.DoMoveAction(curTreeView.XmlDocument, curTreeView, MoveAction.MoveToBottom);
		}
			
		private void mnuExpandAll_Click(object sender, EventArgs e)
		{
			// ExpandAll opens every descendant of the selected node, not only its direct children.
			if(curTreeView.SelectedNode != null)
			{
                curTreeView.SelectedNode.ExpandAll();
                
			}
		}

		private void mnuPreview_Click(object sender, EventArgs e)
		{
            // The preview opens only when Utilities.CanCompile returns false; when it returns
            // true, the click does nothing.
            if (Utilities.CanCompile())
            {
                return;
            }
			Preview();
		}

		/// <summary>
		/// Public entry point that hands off to the tree view's Preview, the same call the menu
		/// item ends in.
		/// </summary>
		public void Preview()
		{
			curTreeView.Preview();
		}
	}
}
