/*
 * Builds a tree picker of an assessment's nodes with NID 2, 3, 8, 9 or 10, optionally with
 * numbered answer entries, and turns the picked entry into a dotted id chain that is stored as the
 * property value. GenerateContent fills the tree and stores the properties window. GetValue walks
 * from the picked entry up to the root to build the chain, records the cross-reference and updates
 * the current question node. LoadContent walks the same chain back down the tree to reselect it.
 * UpdatePropertyBody rebuilds a chain from the XML structure when the referenced node changes.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Data ;
using Shared;
using Shared.DAL;
using Shared.Controls;

namespace Shared.Dynamics
{
	public class QuestionsDynamicContent
	{

		#region Private Datamambers
		
		private XmlNamespaceManager	xmlnsmgr; 
		/// <summary>
		/// Schema rows that hold the answer count for NID 8 and NID 10 nodes when indexed entries
		/// are wanted.
		/// </summary>
		private DataRow drChoice;
		private DataRow drFlash;
		private XmlNode styleNode;
		private IPropertiesWindow propWindow;
		/// <summary>
		/// When true, NID 8 and NID 10 nodes get numbered answer children in the tree.
		/// </summary>
		private bool includeIndex;
		private XmlNode curQuestionNode;
		/// <summary>
		/// Dotted id chain of the last value read by GetValue, without any answer suffix;
		/// SetQuestionNode follows it.
		/// </summary>
		private string idChain;
		#endregion

		#region Constructors
		public QuestionsDynamicContent()
		{
			drChoice = DataAccess.dsNodeSystem .Properties .Rows .Find (192);
			drFlash  = DataAccess.dsNodeSystem .Properties .Rows .Find (206);
		}
		#endregion

		#region Interface Implemetation

		public void GenerateContent(XmlNode assessNode,IPropertiesWindow propWindow,Control target,bool includeIndex)
		{
			this.includeIndex = includeIndex;
			xmlnsmgr = propWindow.StylesNamespaceManager;
			styleNode = propWindow.StyleNode;
			this.propWindow = propWindow;
			if(target is AdTreeCombo)
			{
				AdTreeCombo cmb = (AdTreeCombo)target;
				// LoadContent always starts its walk from Nodes[0], so this root has to be the
				// tree's first node.
				TreeNode assessTreeNode = new TreeNode();
				assessTreeNode.Text = DynamicContent.GetDefaultName(assessNode,propWindow);
				// Each tag is "id;NID"; GetValue and LoadContent split it on ';' and compare the
				// id part.
				assessTreeNode.Tag = assessNode .Attributes["id"].Value + ";" + assessNode .Attributes["NID"].Value;
				cmb .TreeDropDown.Nodes.Add(assessTreeNode);
				foreach(XmlNode sectionNode in assessNode.SelectNodes("Nodes/Node"))
				{
					GenerateQuestionsTree(sectionNode,assessTreeNode);
				}
				cmb .TreeDropDown .ExpandAll();
			}
		}

		private void GenerateQuestionsTree(XmlNode xmlNode, TreeNode parentNode)
		{
			ArrayList	nodeList= new ArrayList(5);
			// Only these NIDs get a tree entry; any other node is skipped, but its children are
			// attached to the nearest kept ancestor.
			nodeList.AddRange(new int[] {2,3,8 ,9,10});
			TreeNode treeNode;
			int nid = int.Parse(xmlNode.Attributes["NID"].Value);
			if(nodeList .Contains(nid))
			{
				treeNode = new TreeNode();
				treeNode.Text = DynamicContent.GetDefaultName(xmlNode,propWindow);
				treeNode.Tag = xmlNode .Attributes["id"].Value + ";" + xmlNode .Attributes["NID"].Value;
				parentNode.Nodes.Add(treeNode);
				if(includeIndex)
				{
					//For multiple choice question type add their choices with constant names (A1,A2,A3,...,An)
					int count=1;
					DataRow dr = null;
					if(nid == 8)
						dr = drChoice;
					else if (nid == 10 )
						dr = drFlash ;
					if(dr != null)
					{
						// The count comes from the node's choice or flash property, and a count of
						// 1 or less adds nothing. E.g. a count of 3 adds Answer1, Answer2 and
						// Answer3, tagged "A1;A1" through "A3;A3".
						count = int.Parse (PropertyShared.GetValue(xmlNode,styleNode,dr,xmlnsmgr,null,false))	;
						if(count>1)
						{
							for (int i=0 ;i < count;i++)
							{
								TreeNode choiceNode= new TreeNode();
								choiceNode.Text = "Answer" + (i+1);
								// The second tag part starts with 'A', and that is how GetValue
								// tells an answer entry from a structure node.
								choiceNode.Tag = string.Format ("{0};{0}","A"+(i+1));
								treeNode .Nodes .Add(choiceNode);
							}
						}
					}
				}

			}
			else
				treeNode = parentNode;
			foreach(XmlNode childNode in xmlNode.SelectNodes("Nodes/Node"))
			{
				GenerateQuestionsTree(childNode,treeNode);
			}
		}

		public void LoadContent(object val,Control target)
		{
			if(target is AdTreeCombo)
			{
				AdTreeCombo combo = (AdTreeCombo)target;
				if (val != null && val.ToString().Length>0)
				{
					bool isChoice = false;
					string searchID = val.ToString();
					// A value that starts with 'I' came from an answer entry, so its last segment
					// is an answer index rather than a node id.
					isChoice = searchID[0] == 'I' ;
					// Drops the "I-" or "-" prefix, leaving only the dotted chain.
					searchID = searchID.Substring(searchID.IndexOf ("-")+1);
					string[] treeNodesPath = searchID.Split(new char[] {'.'});
					TreeNode lastParent = combo .TreeDropDown .Nodes[0];
					XmlNode questionTreeStructure = propWindow .StructureNode .SelectSingleNode ("Node/Nodes/Node");
					// The loop starts at 1 because the first segment is the root's id and the walk
					// already begins at the root. A segment with no matching child leaves the walk
					// where it is.
					for(int i= 1;i < treeNodesPath.Length ;i++)
					{
						for(int j=0;j< lastParent .Nodes .Count ;j++)
						{
							TreeNode assessTreeNode =lastParent .Nodes[j];
							string[] tagValues = assessTreeNode.Tag .ToString ().Split(new char[] {';'});
							if(tagValues [0] == treeNodesPath [i])
							{
								lastParent = assessTreeNode;
								break;
							}
						}
					}
					
					// E.g. "I-5.12.30.A2" splits into 5, 12, 30 and A2; the tree walk ends on
					// Answer2, while the XML node is looked up by 30, the segment before the
					// answer index.
					int	indx = treeNodesPath.Length-1;
					if(isChoice)
						indx--;
					// The leading "//" makes the XPath search the whole document, not only the
					// nodes below questionTreeStructure.
					curQuestionNode = questionTreeStructure .SelectSingleNode (string.Format ("//Node[@id='{0}']",treeNodesPath[indx ]));   
					combo .TreeDropDown .SelectedNode = lastParent;
					combo .Value =lastParent.Text ;
				}
			}
		}

		public string GetValue(Control target,string propertyName)
		{
			if(target is AdTreeCombo)
			{
				ArrayList assessTypes= new ArrayList(3);
				assessTypes.AddRange(new int[] {8 ,9,10});
				AdTreeCombo adTree = (AdTreeCombo)target ;
				TreeNode curNode = adTree .TreeDropDown.SelectedNode ;
				if(curNode == null)
					return null;
				string[] selValues = curNode.Tag.ToString().Split(new char[] {';'});
				// Only answer entries and NID 8, 9 or 10 nodes are accepted. The 'A' test comes
				// first, so int.Parse never sees an answer tag.
				if(selValues[1][0] != 'A' && !assessTypes.Contains(int.Parse(selValues[1]))) //Check of only the combo has a valid selected value
				{
					adTree .TreeDropDown .SelectedNode = null;  //If not clear the selection.
					adTree .Value  = null;
					return null; //Disallow user to select unaccepted nodes
				}
				string chainRoot = (selValues[1][0] == 'A')?"I-":"-";  // I for indexed questions
				idChain = "";
				// Pushing ids from the selected entry up to the root and then popping them gives a
				// chain that starts at the root.
				Stack myChainStack = new Stack();
				while(curNode != null)
				{
					string[] tagValue = curNode.Tag.ToString().Split(new char[] {';'});
					myChainStack.Push(tagValue[0]);
					curNode = curNode.Parent ;
				}
				while(myChainStack.Count!= 0)
				{
					idChain += myChainStack .Pop().ToString() + ".";
				}
				// Stores the trimmed chain in idChain and appends it to the prefix in one step.
				// E.g. picking Answer2 under 5, 12 and 30 gives idChain "5.12.30.A2" and a return
				// value of "I-5.12.30.A2".
				chainRoot += idChain = idChain.Substring(0,idChain.Length - 1);
				// Cutting at ".A" leaves "5.12.30", so the reference is recorded against id "30",
				// the last segment.
				if(idChain.IndexOf (".A") != -1)
					idChain= idChain.Substring (0,idChain.IndexOf (".A"));
				DynamicContent.CheckReferenceNode(propWindow .StyleNode.OwnerDocument,propWindow .CurXmlNode .Attributes["id"].Value,
													idChain.Substring(idChain.LastIndexOf(".")+1),DynamicContentType.Questions,
													propertyName ,idChain);
				// Keeps CurrentQuestionNode in step with the value just returned.
				SetQuestionNode();															
				return chainRoot;
			}
			else
				throw new Exception("Unsupported Control") ;
			
		}

		/// <summary>
		/// Null until LoadContent or GetValue has run.
		/// </summary>
		public XmlNode CurrentQuestionNode
		{
			get{return curQuestionNode;}
		}

		private void SetQuestionNode()
		{
			if(idChain == null)
				return;
			// Each id is matched among the children of the current node's first child. An id with
			// no match leaves the current node as it is, so the walk ends at the deepest id it
			// found.
			XmlNode questionNode = propWindow.StructureNode .SelectSingleNode ("Node");
			string[] idTree = idChain.Split(new char[] {'.'});
			foreach(string sectionId in idTree)
			{
				foreach(XmlNode childNode in questionNode.ChildNodes [0].ChildNodes )
				{
					if(sectionId == childNode .Attributes["id"].Value)
					{
						questionNode = childNode;
						break;
					}
				}
			}
			curQuestionNode = questionNode;
		}

		#endregion

		public static string UpdatePropertyBody(XmlNode propertyNode,XmlNode referencedNode,string oldChainID)
		{
			string newChainID = "";
			// Climbs the XML from the referenced node two levels at a time, pushing the ids of
			// ancestors whose NID is 3 or lower. It stops at the first ancestor whose Type is
			// "ExternalReference", which is left out.
			Stack myChainStack = new Stack();
			myChainStack .Push (referencedNode .Attributes["id"].Value);
			XmlNode curNode = referencedNode.ParentNode.ParentNode ;
			string curType = curNode.Attributes["Type"].Value ;
			while(curType != "ExternalReference")
			{
				if(int.Parse(curNode.Attributes["NID"].Value)<=3)
					myChainStack .Push (curNode .Attributes["id"].Value);
				curNode = curNode.ParentNode.ParentNode ;
				curType = curNode.Attributes["Type"].Value ;
			}
			while(myChainStack.Count!= 0)
			{
				newChainID += myChainStack .Pop().ToString() + ".";
			}
			// E.g. node 30 under NID 3 node 12, under NID 2 node 5, gives "5.12.30". Only the
			// matched substring of the value is replaced, so an "I-" prefix or ".A2" suffix around
			// it stays.
			newChainID = newChainID.Substring(0,newChainID.Length - 1);
			propertyNode.Attributes["value"].Value = propertyNode.Attributes["value"].Value.Replace(oldChainID,newChainID );
			return newChainID;
		}
	}
}
