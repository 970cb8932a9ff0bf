/*
 * Lists the feedback nodes of the current node's feedback container in a combo box and returns the
 * chosen feedback's ID. GenerateContent climbs from the current node to the nearest ancestor with
 * NID 22 and binds a table of that ancestor's NID 18 children. GetValue records a reference using
 * the properties window saved during generation, so GenerateContent must run first.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Xml;

using Shared.DAL;
using Shared.Miscellenous;

namespace Shared.Dynamics
{
	public class LocalFeedbacksDynamicContent
	{
		/// <summary>
		/// Bound to the combo box as its data source, with ID as the value column and Name as the
		/// display column.
		/// </summary>
		private DataTable feedbacksTable;
		private XmlNamespaceManager xmlnsmgr;
		private DataRow drFeedbackTitle;
		private XmlNode styleNode;
		private IPropertiesWindow propWindow;

		public LocalFeedbacksDynamicContent()
		{
			feedbacksTable = new DataTable(); 
			feedbacksTable.Columns.Add(new DataColumn("ID" , typeof(string)));
			feedbacksTable.Columns.Add(new DataColumn("Name" , typeof(string)));
			drFeedbackTitle = DataAccess.dsNodeSystem.Properties.Rows.Find(287);
		}

		public void GenerateContent(XmlNode curXmlNode, IPropertiesWindow propWindow, 
			Control target)
		{
			if(target is ComboBox)
			{
				feedbacksTable.Clear();
				this.propWindow = propWindow;
				xmlnsmgr = propWindow.StylesNamespaceManager;
				styleNode = propWindow.StyleNode;

				// get the feedback surface that this question contains
				XmlNode feedbackNode = curXmlNode;

				// Steps up two levels at a time (Node/Nodes/Node), starting with the current node
				// itself, until a node with NID 22 is found.
				for(; feedbackNode != null; feedbackNode = feedbackNode.ParentNode.ParentNode )
				{
					if(int.Parse(feedbackNode.Attributes["NID"].Value) == 22)
						break;
				}

				// A blank first row lets the combo box show and hold no feedback.
				feedbacksTable.Rows.Add(new string[]{"",""});

				GenerateFeedback(feedbackNode);

				((ComboBox)target).DataSource = feedbacksTable;
				((ComboBox)target).DisplayMember = "Name";
				((ComboBox)target).ValueMember = "ID";
			}
		}

		private void GenerateFeedback(XmlNode xmlNode)
		{
			// Lists only direct children with NID 18, in document order.
			foreach(XmlNode node in xmlNode.SelectNodes(string.Format("Nodes/Node[@NID='{0}']" , 
					18)))
			{
				feedbacksTable.Rows.Add(new string[]{node.Attributes["id"].Value ,
													DynamicContent.GetDefaultName(node , propWindow)});
			}
		}

		public void LoadContent(object val, Control target)
		{
			if(target is ComboBox)
			{
				ComboBox combo = (ComboBox)target;
				// A null or empty value selects the blank row.
				if(val != null && val.ToString().Length > 0)
					combo.SelectedValue = val.ToString();
				else
					combo.SelectedValue = "";
			}
		}

		public string GetValue(Control target, string propertyName)
		{
			if(target is ComboBox)
			{
				ComboBox comb = (ComboBox)target;

				if(comb.SelectedValue == null)
					return null;

				// generate a reference node
				DynamicContent.CheckReferenceNode(propWindow.StyleNode.OwnerDocument , 
					propWindow.CurXmlNode.Attributes["id"].Value , comb.SelectedValue.ToString() , 
					DynamicContentType.LocalFeedbacks , propertyName , comb.SelectedValue.ToString());

				return comb.SelectedValue.ToString();
			}

			return null;
		}

		/// <summary>
		/// Updates the property node with the
		/// Node detached from the dataTree from a 
		/// previous validation. Changes the value with
		/// the current chain ID
		/// </summary>
		public static string UpdatePropertyBody(XmlNode propertyNode , XmlNode referencedNode , string oldChainID)
		{
			// The chain ID is simply the referenced node's own ID. It replaces each occurrence of
			// the old ID in the value.
			string newChainID = referencedNode.Attributes["id"].Value;
			propertyNode.Attributes["value"].Value = 
				propertyNode.Attributes["value"].Value.Replace(oldChainID , newChainID);

			return newChainID;
		}

	}
}
