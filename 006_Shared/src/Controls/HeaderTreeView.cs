/*
 * Builds a tree of property headers for the node held in ParentNode and hands the chosen property
 * to a PanelPropertiesWindow for editing. PopulateHeaders reads the node's XmlNode tag and finds
 * its type row and property rows in DataAccess.dsNodeSystem. GenerateTab then adds one tree node
 * per kept property, with its child properties below it, each tagged with its property DataRow.
 * Selecting a tree node or hovering over it reads that DataRow, to show the property's editor or
 * its help tooltip. A properties window must be set before PopulateHeaders or any selection, since
 * both use it without a check.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Xml;

using Shared.DAL;
using Shared.Globalization;

namespace Shared.Controls
{
	/// <summary>
	/// Purpose:		contains all the properties from your parentnode in a tree in the form of a headertreeview, you child nodes are seen as the tabs.
	/// </summary>
	public class HeaderTreeView : AdTreeView, ITabHeader
	{
		/// <summary>
		/// Receives the property to edit on every selection, and PopulateHeaders clears its
		/// BodyPanel before rebuilding.
		/// </summary>
		private PanelPropertiesWindow propWindow = null;
		/// <summary>
		/// Its Tag is read as an XmlNode whenever properties are shown.
		/// </summary>
		private TreeNode parentSelectedNode = null;		

		private ToolTip toolTip;
		/// <summary>
		/// Static, so the flag is shared by every instance and reads true while any of them is
		/// populating.
		/// </summary>
		private static bool loadingHeaders = false;
		/// <summary>
		/// Node under the mouse when the tooltip text was last set, so the help text is fetched
		/// again only when the pointer moves to a different node.
		/// </summary>
		private TreeNode lastUsedNode = null;

		public HeaderTreeView()
		{
			this.AfterSelect+=new TreeViewEventHandler(HeaderTreeView_AfterSelect);

			// Creat ToolTip for HeaderTreeView and ListView
			toolTip = new ToolTip();			
			toolTip.InitialDelay	= Constants.toolTipInitialDelay;
			toolTip.ReshowDelay		= Constants.toolTipReshowDelay;
			toolTip.AutoPopDelay	= Constants.toolTipAutoPopDelay;			
		}
		/// <summary>
		/// Creates a headerTreeView with a reference to a proper panelpropertieswindow since they obviously need a bodyPanel
		/// </summary>
		/// <param name="propWindow"></param>
		public HeaderTreeView(PanelPropertiesWindow propWindow):this()
		{
			this.propWindow = propWindow;
		}		

		//---------------------------------------------------------------------
		// CurrentPanelPropertiesWindow, 
		///		<summary>
		///		gets/sets a reference to the Control that list the properties o fthe current selected node in the headerTreeView.
		///		the headerTreeview NEEDS a properties window to function properly
		///		</summary>
		//---------------------------------------------------------------------
		public PanelPropertiesWindow CurrentPanelPropertiesWindow
		{
			set				
			{
				propWindow = value;
			}
			get			
			{
				return propWindow;
			}
		}

		//---------------------------------------------------------------------
		// ToolTip, 
		///		<summary>
		///		readonly access to the tooltip of the HeaderTreeView		
		///		</summary>
		//---------------------------------------------------------------------
		public ToolTip ToolTip
		{
			get
			{
				return toolTip;
			}
		}

		//---------------------------------------------------------------------
		// ParentNode, 
		///		<summary>
		///		gets/sets the parentNode to use for the HeaderTreeView properties
		///		</summary>
		//---------------------------------------------------------------------
		public System.Windows.Forms.TreeNode ParentNode
		{
			set
			{
				parentSelectedNode = value;
			}
			get 
			{
				return parentSelectedNode;
			}
		}	
	
		//---------------------------------------------------------------------
		// LoadingHeaders, 
		///		<summary>
		///		.. is still populating the headers, used to inform other parts of the application that it is busy populating
		///		</summary>
		//---------------------------------------------------------------------
		public static bool LoadingHeaders
		{
			get 
			{
				return loadingHeaders;
			}
		}

		public void PopulateHeaders (bool showIndividualPropertiesOnly)
		{
			PopulateHeaders(parentSelectedNode, showIndividualPropertiesOnly);
		}
		public void PopulateHeaders(TreeNode currentNode, bool showIndividualPropertiesOnly)
		{
			Nodes.Clear();
			this.parentSelectedNode = currentNode;

			// Set before the panel and tree are cleared and reset only after the loop, so
			// LoadingHeaders reports true for the whole rebuild.
			loadingHeaders = true;
			propWindow.BodyPanel.SuspendLayout();
			propWindow.BodyPanel.Controls.Clear();;
			propWindow.BodyPanel.ResumeLayout();

			SuspendLayout();
			Nodes.Clear();
			XmlNode xmlNode = (XmlNode)currentNode.Tag;

				// The type name is matched against NodeName with single quotes doubled, as
				// DataTable filter strings require, and the first matching row is used.
				DataRow drNode = DataAccess.dsNodeSystem.Nodes.Select(string.Format("NodeName = '{0}'", 
				xmlNode.Attributes["Type"].Value.Replace("'", "''")) )[0];

				string nodeSelect = string.Format("NodeID = {0}", NodeShared.GetUsableRow(currentNode)["NodeID"].ToString() );	// Get properties for selected node
				// When the type inherits from its parent, the filter also takes the type's own
				// properties. For example, a usable row with NodeID 5 and a type row with NodeID 2
				// give "NodeID = 5 or NodeID = 2".
				if((bool)drNode["InheritParent"])	
				{
					nodeSelect += string.Format(" or NodeID = {0}", drNode["NodeID"].ToString() );		// searching for properties of parents nodes
				}
			
				// Rows come back sorted by Order descending, and headers are added in that
				// sequence.
				DataRow[] propertyRows = DataAccess.dsNodeSystem.NodeProperties.Select(nodeSelect, "Order desc");
	
				int nodeID = int.Parse(drNode["NodeID"].ToString());
				foreach(DataRow drNodeProperty in propertyRows)
				{
					int tabID = int.Parse(drNodeProperty["PropertyID"].ToString());

					// The type row's NodeID is passed, not the usable row's, so GenerateTab's
					// node-specific rules go by node type.
					GenerateTab(drNodeProperty["PropertyID"], nodeID, showIndividualPropertiesOnly);
				}
 

			ExpandAll();
			this.ResumeLayout();

			loadingHeaders = false;
			if(showIndividualPropertiesOnly)
			{
				if(Nodes.Count > 0)
				{
					TreeNode treeNode = Nodes[0];					
					
						// Adding nodes does not select them, so in this mode the first header's
						// properties are shown directly instead of through AfterSelect.
						propWindow.ShowProperties((DataRow)treeNode.Tag, (XmlNode)parentSelectedNode.Tag);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			TreeNode node = GetNodeAt(e.X, e.Y);
			if(node != null)
			{
				if (lastUsedNode != node)
				{
					lastUsedNode = node;
					// Turning the tooltip off before setting new text, and back on below, makes it
					// show the new node's help rather than the previous one.
					if (toolTip.Active == true)
					{
						//Deactivate the ToolTip:
						toolTip.Active = false;
					}
					DataRow dr = (DataRow)node.Tag;
					string helpText = Shared.Globalization.Utilities.GetPropertyHelp(dr["PropertyID"].ToString());
					toolTip.SetToolTip(this, helpText);																							
				}
				toolTip.Active = true; //Activate the ToolTip
			}
			base.OnMouseMove (e);			
		}

		//---------------------------------------------------------------------
		// HeaderTreeView_AfterSelect, void (object sender, TreeViewEventArgs e)
		///		<summary>
		///		shows the properties of the selected property node
		///		</summary>
		//---------------------------------------------------------------------
		private void HeaderTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;		

			// Shows the selected header's property row against the XmlNode of the current parent
			// node.
			propWindow.ShowProperties((DataRow)base.SelectedNode.Tag, (XmlNode)parentSelectedNode.Tag);

			this.Cursor = Cursors.Arrow;
		}		


		//---------------------------------------------------------------------
		// GenerateTab, void (object tabID, int nodeID, bool showIndividualPropertiesOnly)
		///		<summary>
		///		adds a node for the property tabID together with its child properties
		///		</summary>
		//---------------------------------------------------------------------		
		private void GenerateTab(object tabID, int nodeID, bool showIndividualPropertiesOnly)
		{	
			// Node types matched here get the extra filtering below.
			bool fromSpecificNodeID= (nodeID == 12 || 
				nodeID == 13 || 
				nodeID == 38);

			DataRow property = DataAccess.dsNodeSystem.Properties.Rows.Find(tabID);

			// The xor is false when the mode and the flag agree, so individual mode keeps only
			// non-inheritable properties and the other mode keeps only inheritable ones. For
			// example, individual mode with Inheritable true gives true xor true, which is false,
			// and the property is dropped.
			if (!(showIndividualPropertiesOnly ^ bool.Parse(property["Inheritable"].ToString())))  // ^ = xor, get the right stuffs
			{
				return;
			}
			int tabInt = int.Parse(tabID.ToString());
			// The three property and node pairs tested here are always kept once they pass the xor
			// check.
			if(tabInt != 268 || nodeID != 38)			// Columns They need theirs own properties
			{
				if(tabInt != 339 || nodeID != 12)
				{
					if(tabInt != 340 || nodeID != 13)
					{
						// For the matched node types, non-inheritable properties and the property
						// IDs listed here are dropped. Since individual mode keeps only
						// non-inheritable properties, these node types show only their paired
						// property in that mode.
						if(property == null || (fromSpecificNodeID && (!(bool)property["Inheritable"] || tabInt == 6 || tabInt == 24	// for list nodes
							|| tabInt == 7 || tabInt == 3 )))	
						{
							return;
						}
					}
				}
			}

			TreeNode propertyNode = new TreeNode();
			propertyNode.Text = PropertyShared.GetPropertyName(property);
			propertyNode.Tag = property;
			
			//Get children
				string childFilter = "ParentPropertyID = " + tabID;
				// Only one level of children is read, so children of children are not added.
				DataRow[] children = DataAccess.dsNodeSystem.PropertyFamilies.Select(childFilter);
			foreach(DataRow drPropertyFamily in children)				//Get the child properties
			{
				DataRow childProperty =	DataAccess.dsNodeSystem.Properties.Rows.Find(drPropertyFamily["ChildPropertyID"].ToString());
				// Only children whose ControlTypeID is 1 get a tree node, and the rest are
				// skipped.
				if( int.Parse(childProperty["ControlTypeID"].ToString()) == 1 )
				{		
					TreeNode childNode = new TreeNode();
					childNode.Text = PropertyShared.GetPropertyName(childProperty);
					childNode.Tag = childProperty;
					propertyNode.Nodes.Add(childNode);				
				}				
			}			
			this.Nodes.Add(propertyNode);				//add the property
		}		
	}
}
