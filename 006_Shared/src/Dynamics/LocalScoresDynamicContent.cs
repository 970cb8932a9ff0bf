/*
 * Fills a dropdown with the NID 33 nodes that sit directly under the nearest enclosing NID 22
 * node, reads the choice back as an id while recording a cross-reference, and rewrites stored ids
 * when a referenced node changes. GenerateContent must run first, because it stores the properties
 * window that GetValue later uses. It also rebinds one reused DataTable, whose ID column is the
 * value and whose Name column is the display text.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Data ;
using Shared;
using Shared.DAL;
using Shared.Controls;

namespace Shared.Dynamics
{
	public class LocalScoresDynamicContent
	{
		
		#region Private Datamembers
		private DataTable localScoresTable;
		private XmlNamespaceManager	xmlnsmgr; 
		private XmlNode styleNode;
		private IPropertiesWindow	propWindow; 
		#endregion


		#region Constructors
		public LocalScoresDynamicContent()
		{
			localScoresTable= new DataTable();
			localScoresTable.Columns.Add(new DataColumn("ID",typeof(string)));
			localScoresTable.Columns.Add(new DataColumn("Name",typeof(string)));
		}
		#endregion

		#region Interface Implementation

		public void GenerateContent(XmlNode curXmlNode,IPropertiesWindow propWindow,Control target)
		{
			if(target is ComboBox)
			{
				localScoresTable.Clear();
				this.propWindow = propWindow;
				xmlnsmgr = propWindow.StylesNamespaceManager;
				styleNode = propWindow.StyleNode;
				XmlNode curAssessNode = curXmlNode;
				// Steps up two levels at a time, from a Node through its Nodes container to the
				// parent Node, and stops at the first node whose NID is 22, the starting node
				// included.
				while(curAssessNode!= null)
				{
					if(int.Parse(curAssessNode.Attributes["NID"].Value) == 22)
						break;
					curAssessNode = curAssessNode.ParentNode.ParentNode;
				}
				// The blank first row is what LoadContent selects for an empty value, so a
				// property can be shown as unset.
				localScoresTable.Rows.Add(new object[] {"",""});  //Empty row
				GenerateOptions(curAssessNode);
				(target as ComboBox).DataSource = localScoresTable;
				(target as ComboBox).DisplayMember = "Name";
				(target as ComboBox).ValueMember = "ID";
			}
		}

		private void GenerateOptions(XmlNode xmlNode)
		{
			foreach(XmlNode localScoreNode in xmlNode .SelectNodes (string.Format ("Nodes/Node[@NID='{0}']",33)))
			{
				localScoresTable.Rows.Add(new object[] { localScoreNode.Attributes["id"].Value,
														 DynamicContent.GetDefaultName(localScoreNode,propWindow)});
			}
		}

		public void LoadContent(object val,Control target)
		{
			if(target is ComboBox)
			{
				ComboBox cb = (ComboBox)target;
				// Null and empty values both select the blank row through its empty ID.
				if (val != null && val.ToString().Length>0)
					cb.SelectedValue= val.ToString();
				else
					cb.SelectedValue = "";
			}		
		}

		public string GetValue(Control target,string propertyName)
		{
			if(target is ComboBox)
			{
				ComboBox cb = (ComboBox)target;
				if(cb.SelectedValue == null)
					return null;
				// Records a link from the node being edited to the chosen id before that id is
				// returned as the property value.
				DynamicContent.CheckReferenceNode(propWindow .StyleNode.OwnerDocument,propWindow .CurXmlNode .Attributes["id"].Value,
													cb.SelectedValue.ToString(),DynamicContentType.LocalScores,propertyName,cb.SelectedValue.ToString());
				return cb.SelectedValue.ToString();
			}
			return null;
		}
		#endregion

		public static string UpdatePropertyBody(XmlNode propertyNode,XmlNode referencedNode,string oldChainID)
		{
			// Every occurrence of the old id in the value text is replaced; e.g. old "12" and new
			// "40" turn a value of "12" into "40".
			string newChainID = referencedNode.Attributes["id"].Value ;
			propertyNode.Attributes["value"].Value = propertyNode.Attributes["value"].Value.Replace(oldChainID,newChainID );
			return newChainID;
		}
	}
}
