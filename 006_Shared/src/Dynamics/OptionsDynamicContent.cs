/*
 * Fills a dropdown with the NID 11 nodes found at any depth under a question's Nodes container,
 * each shown by its title property, and reads the choice back as the option id while recording the
 * cross-reference. GenerateContent must run before GetValue, because it stores the properties
 * window that GetValue uses. The title schema row is looked up once per instance, in the
 * constructor.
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
	public class OptionsDynamicContent
	{

		#region Private Datamembers
		private DataTable optionsTable;
		private XmlNamespaceManager	xmlnsmgr; 
		/// <summary>
		/// Schema row that PropertyShared.GetValue uses to read each option's title.
		/// </summary>
		private DataRow drOptionTitle;
		private XmlNode styleNode;
		private IPropertiesWindow	propWindow; 
		#endregion


		#region Constructors
		public OptionsDynamicContent()
		{
			optionsTable= new DataTable();
			optionsTable.Columns.Add(new DataColumn("ID",typeof(string)));
			optionsTable.Columns.Add(new DataColumn("Name",typeof(string)));
			drOptionTitle = DataAccess.dsNodeSystem.Properties.Rows .Find (117);  //Get the title schema row
		}
		#endregion

		#region Interface Implementation

		public void GenerateContent(XmlNode curQuestionNode,IPropertiesWindow propWindow,Control target)
		{
			if(target is ComboBox)
			{
				optionsTable.Clear();
				this.propWindow = propWindow;
				xmlnsmgr = propWindow.StylesNamespaceManager;
				styleNode = propWindow.StyleNode;
				GenerateOptions(curQuestionNode);
				(target as ComboBox).SelectedIndex = -1;
				(target as ComboBox).DataSource = optionsTable;
				(target as ComboBox).DisplayMember = "Name";
				(target as ComboBox).ValueMember = "ID";
			}
		}

		private void GenerateOptions(XmlNode curNode)
		{
			// A null node leaves the table empty, without even the blank row.
			if(curNode == null)
				return;
			optionsTable.Rows.Add(new object[] {"",""}); //Add an empty row
			// "Nodes//Node" matches descendants at any depth, not only direct children.
			foreach(XmlNode optionNode in curNode.SelectNodes(string.Format("Nodes//Node[@NID='{0}']",11)))
			{				
				string optionTitle = PropertyShared.GetValue(optionNode,styleNode,drOptionTitle,xmlnsmgr,null,false);
				optionsTable.Rows .Add(new object[] {optionNode .Attributes["id"].Value ,optionTitle});
			}
			
		}

		public void LoadContent(object val,Control target)
		{
			if(target is ComboBox)
			{
				ComboBox cb = (ComboBox)target;
				// An empty or null value selects the blank first row, whose ID is "".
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
				// Null means nothing is selected, and then no reference is recorded.
				if(cb.SelectedValue == null)
					return null;
				
				DynamicContent.CheckReferenceNode(propWindow .StyleNode.OwnerDocument,propWindow .CurXmlNode .Attributes["id"].Value,
													cb.SelectedValue.ToString(),DynamicContentType.Options,propertyName ,cb.SelectedValue.ToString());
				return cb.SelectedValue.ToString();
			}
			return null;
		}

		public static string UpdatePropertyBody(XmlNode propertyNode,XmlNode referencedNode,string oldChainID)
		{
			string newChainID = referencedNode.Attributes["id"].Value ;
			// Replaces each occurrence of the old id inside the stored value with the referenced
			// node's current id, and returns that id.
			propertyNode.Attributes["value"].Value = propertyNode.Attributes["value"].Value.Replace(oldChainID,newChainID );
			return newChainID;
		}

		#endregion

	}
}
