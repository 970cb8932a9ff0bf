/*
 * Fills a tree drop-down with the assessment's nodes of NID 2 and 3 so a branch target can be
 * chosen, and turns the choice into a dot-separated chain of IDs starting at the root.
 * GenerateContent stores the current node and properties window, and GetValue needs both to record
 * the reference, so GenerateContent has to run first. LoadContent follows a stored chain down the
 * tree to reselect a node. UpdatePropertyBody rebuilds the chain from the XML ancestors of a
 * referenced node.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using Shared.Controls;
using Shared.DAL;

namespace Shared.Dynamics
{
	public class ForwardPagesDynamicContent
	{
		private XmlNode targetNode;
		/// <summary>
		/// Controls whether NID 3 nodes are added. GenerateContent sets it to false before each
		/// walk, and the walk sets it to true once it has passed the target node.
		/// </summary>
		private bool add;
		private ArrayList nodeList;
		private IPropertiesWindow propWindow;

		public ForwardPagesDynamicContent()
		{
			nodeList = new ArrayList(2);
			nodeList.AddRange(new int[]{2,3});
		}

		public void GenerateContent(XmlNode assessNode, 
			XmlNode targetNode ,Control target, IPropertiesWindow propWindow)
		{
			this.targetNode = targetNode;
			this.propWindow = propWindow;
			add = false;

			if(target is AdTreeCombo)
			{
				AdTreeCombo comb = (AdTreeCombo)target;
				TreeNode tempNode = new TreeNode();
				tempNode.Text = DynamicContent.GetDefaultName(assessNode , propWindow);
				// Each tree node's Tag holds "id;NID". LoadContent and GetValue split it on ";".
				tempNode.Tag = string.Format("{0};{1}" , assessNode.Attributes["id"].Value ,
					assessNode.Attributes["NID"].Value);
				comb.TreeDropDown.Nodes.Add(tempNode);

				foreach(XmlNode node in assessNode.SelectNodes("Nodes/Node"))
					GenerateQuestionsTree(node,tempNode);

				comb.TreeDropDown.ExpandAll();
			}
		}

		private void GenerateQuestionsTree(XmlNode xmlNode, TreeNode parentNode)
		{
			TreeNode child;
			int nid = int.Parse(xmlNode.Attributes["NID"].Value);

			// Nodes of other types are not shown. Their children are attached to the nearest shown
			// ancestor instead.
			if(nid == 2 || (nid == 3 && add))
			{
				child = new TreeNode();
				child.Text = DynamicContent.GetDefaultName(xmlNode , propWindow);
				child.Tag = string.Format("{0};{1}" , xmlNode.Attributes["id"].Value ,
					xmlNode.Attributes["NID"].Value);
				parentNode.Nodes.Add(child);
			}
			else
				child = parentNode;

			if(xmlNode == targetNode)
				add = true;

			foreach(XmlNode node in xmlNode.SelectNodes("Nodes/Node"))
				GenerateQuestionsTree(node , child);
		}
		
		public void LoadContent(object val, Control target)
		{
			if(target is AdTreeCombo)
			{
				AdTreeCombo comb = (AdTreeCombo)target;
				if(val != null && val.ToString().Length > 0)
				{
					// val is in full *.*.* chain ID format
					string pageid = val.ToString();
					string[] ids = pageid.Split(new char[]{'.'});
					// The walk starts at the single root tree node. The chain's first ID is the
					// root's own, which matches no child, so it is passed over. Any unmatched ID
					// leaves the selection at the last match.
					TreeNode startNode = comb.TreeDropDown.Nodes[0];

					for(int j=0 ; j<ids.Length ; j++)
					{
						foreach( TreeNode node in startNode.Nodes )
						{
							if(node.Tag.ToString().Split(';')[0] == ids[j])
							{
								startNode = node;
								break;
							}
						}
					}

					comb.TreeDropDown.SelectedNode = startNode;
					comb.Value = startNode.Text;
				}
			}
		}

		public string GetValue(Control target, string propertyName)
		{
			if(target is AdTreeCombo)
			{
				AdTreeCombo comb = (AdTreeCombo)target;
				TreeNode tn = comb.TreeDropDown.SelectedNode;
				if(tn == null)
					return null;

				string[] tokens = tn.Tag.ToString().Split(';');
				int type = int.Parse(tokens[1]);
				// Only NID 3 nodes are accepted. Any other choice clears the selection and returns
				// null.
				if(type != 3)
				{
					// this an invalid branch. Only questions are allowed
					comb.TreeDropDown.SelectedNode = null;
					comb.Value = null;
					return null;
				}

				string result = "";
				// IDs are pushed from the selected node up to the root and popped back in reverse,
				// so the chain reads root first, for example "1.4.9". The trailing "." is then cut
				// off.
				System.Collections.Stack stack = new System.Collections.Stack();
				for(; tn  != null ; tn = tn.Parent)
					stack.Push(tn.Tag.ToString().Split(';')[0]);

				while(stack.Count > 0)
					result += stack.Pop().ToString() + ".";

				result = result.Substring(0,result.Length-1);

				// generate a reference node
				DynamicContent.CheckReferenceNode(targetNode.OwnerDocument , 
					targetNode.Attributes["id"].Value , tokens[0] , 
					DynamicContentType.ForwardPages , propertyName , result);

				return result;
			}

			throw new Exception("Unsupported Control");
		}

		/// <summary>
		/// Updates the property node with the
		/// Node detached from the dataTree from a 
		/// previous validation. Changes the value with
		/// the current chain ID
		/// </summary>
		public static string UpdatePropertyBody(XmlNode propertyNode , XmlNode referencedNode , string oldChainID)
		{
			string newChainID = "";
			Stack stack = new Stack();

			// use node array to get ids
			XmlNode tn = referencedNode;
			// Climbs two levels per step (Node/Nodes/Node) until it reaches a node whose Type is
			// ExternalReference. Along the way it collects the IDs of nodes with NID 3 or less;
			// the stopping node itself is not included.
			string type = tn.Attributes["Type"].Value;
			while(type != "ExternalReference")
			{
				// check if the node is a question node
				if(int.Parse(tn.Attributes["NID"].Value) <= 3)
					stack.Push(tn.Attributes["id"].Value);
				tn = tn.ParentNode.ParentNode;
				type = tn.Attributes["Type"].Value;
			}
			while(stack.Count > 0)
				newChainID += stack.Pop().ToString() + ".";

			newChainID = newChainID.Substring(0,newChainID.Length-1);

			// Every occurrence of the old chain inside the value is replaced by the new one.
			propertyNode.Attributes["value"].Value = 
				propertyNode.Attributes["value"].Value.Replace(oldChainID , newChainID);

			return newChainID;
		}		
	}
}
