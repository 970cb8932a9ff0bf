/*
 * Builds a tree picker of the NID 2, 3 and 33 nodes under an assessment, optionally with one
 * "(sum)" aggregate entry per section, and turns the picked score into a dotted chain that is
 * stored as the property value. GenerateContent fills the tree and remembers, for each section,
 * the first score met under it. GenerateAggregates then adds the aggregate entries from that map.
 * GetValue builds the chain from the picked score up to the root, marks aggregates with a "_"
 * segment and records the cross-reference; LoadContent walks a chain back down the tree.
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
	public class ScoresDynamicContent
	{
		
		#region Private Datamembers
		private XmlNamespaceManager	xmlnsmgr; 
		private XmlNode styleNode;
		private bool showAggregates ;
		private ArrayList	scoreList;
		/// <summary>
		/// Shared by all instances and by the static UpdatePropertyBody, so it is loaded once, in
		/// the static constructor.
		/// </summary>
		private static DataRow drScoreRow;
		/// <summary>
		/// Maps a section tree node to the first score XML node met while that section was the most
		/// recent one in the depth-first walk.
		/// </summary>
		private Hashtable htNodes;
		/// <summary>
		/// Section tree node added most recently; score nodes met after it are credited to it.
		/// </summary>
		private TreeNode lastSectionNode;
		/// <summary>
		/// Suffix on the texts of aggregate entries; GetValue searches for it to tell an aggregate
		/// from a plain score.
		/// </summary>
		private static string aggregateText = " (sum)";
		private ArrayList	nodeList;
		private IPropertiesWindow	propWindow; 
		#endregion

		#region Constructors
		public ScoresDynamicContent()
		{	
			scoreList= new ArrayList();
			htNodes = new Hashtable();
			nodeList= new ArrayList(3);
			nodeList.AddRange(new int[] {2,3,33});//Sections, Parts , Score
		}

		static ScoresDynamicContent()
		{	
			drScoreRow = DataAccess.dsNodeSystem .Properties .Rows .Find (211);
		}
		#endregion

		#region Interface Implementation

		public void GenerateContent(XmlNode assessNode,IPropertiesWindow propWindow,Control target,bool showAggregates)
		{
			xmlnsmgr = propWindow.StylesNamespaceManager;
			styleNode = propWindow.StyleNode;
			this.showAggregates = showAggregates;
			this.propWindow = propWindow;
			// Clearing htNodes keeps sections from an earlier call out of the aggregate pass.
			scoreList.Clear();
			htNodes .Clear ();
			if(target is AdTreeCombo)
			{
				AdTreeCombo cmb = (AdTreeCombo)target;
				TreeNode assessTreeNode = new TreeNode();
				assessTreeNode.Text = DynamicContent.GetDefaultName(assessNode,propWindow);
				assessTreeNode.Tag = assessNode .Attributes["id"].Value + ";" + assessNode .Attributes["NID"].Value;
				cmb.TreeDropDown.Nodes.Add(assessTreeNode);
				foreach(XmlNode sectionNode in assessNode.SelectNodes("Nodes/Node"))
				{
					GenerateQuestionsTree(sectionNode,assessTreeNode);
				}
				cmb .TreeDropDown .ExpandAll();
				// Aggregates need the complete section-to-score map, so they are built only after
				// the whole tree has been walked.
				if(showAggregates)
					GenerateAggregates();
			}
		}

		private void GenerateQuestionsTree(XmlNode xmlNode, TreeNode parentNode)
		{
			TreeNode scoreTreeNode;
			
			int nid = int.Parse(xmlNode.Attributes["NID"].Value);
			// Nodes with other NIDs get no entry; their children are attached to the nearest kept
			// ancestor.
			if(nodeList .Contains (nid))
			{
				scoreTreeNode = new TreeNode();
				scoreTreeNode.Text = DynamicContent.GetDefaultName(xmlNode,propWindow);
				parentNode.Nodes.Add(scoreTreeNode);
				if(nid == 2 || nid == 3)
				{
					scoreTreeNode.Tag = xmlNode .Attributes["id"].Value + ";" + xmlNode .Attributes["NID"].Value;//Sections, Parts
					if(nid == 2)
						lastSectionNode = scoreTreeNode;
				}
				else if(nid == 33)
				{
					string scName= PropertyShared.GetValue(xmlNode,styleNode,drScoreRow,xmlnsmgr,null ,false);
					// Score tags have three parts, "scoreName;33;id". LoadContent matches the
					// first part and it goes into the chain; GetValue records the id as the
					// reference.
					scoreTreeNode .Tag = DynamicContent.GetScoreName(scName,xmlNode.Attributes["id"].Value)+ ";"+ 
							 xmlNode .Attributes["NID"].Value + ";" + xmlNode.Attributes["id"].Value ;
					// Only the first score under each section is kept, so a section gets at most
					// one aggregate entry.
					if(lastSectionNode != null && !htNodes.ContainsKey(lastSectionNode))
						htNodes .Add (lastSectionNode ,xmlNode);
				}
			}
			else
				scoreTreeNode = parentNode;
			foreach(XmlNode childNode in xmlNode.SelectNodes("Nodes/Node"))
			{
				GenerateQuestionsTree(childNode,scoreTreeNode);
			}
		}

		private void GenerateAggregates()
		{
			TreeNode sectionNode ;
			XmlNode scoreNode;
			foreach(object node in htNodes .Keys )
			{
				sectionNode = node as TreeNode;
				if((scoreNode = htNodes[sectionNode] as XmlNode) != null)
				{
					string scName= PropertyShared.GetValue(scoreNode,styleNode,drScoreRow,xmlnsmgr,null ,false);
					// Skips a section that already has a direct child whose text is the score name
					// followed by " (sum)".
					if(!ContainsNode(sectionNode,scName + aggregateText ))
					{
						TreeNode aggregScoreTreeNode = new TreeNode();
						aggregScoreTreeNode.Text = DynamicContent.GetDefaultName(scoreNode,propWindow) + aggregateText;
						// The first tag part is the raw score property value, not the GetScoreName
						// result used for plain scores.
						aggregScoreTreeNode .Tag = scName+ ";"+ 
							 scoreNode .Attributes["NID"].Value + ";" + scoreNode.Attributes["id"].Value ;
						// Inserting at index 0 places the aggregate above the section's other
						// children.
						sectionNode.Nodes.Insert(0,aggregScoreTreeNode);
					}
				}
			}
		}

		private bool ContainsNode(TreeNode sectionNode,string nodeName)
		{
			foreach(TreeNode node in sectionNode.Nodes)
			{
				if(node.Text == nodeName)
				{
					return true;
				}
			}
			return false;
		}

		public void LoadContent(object val,Control target)
		{
			if(target is AdTreeCombo)
			{
				AdTreeCombo combo = (AdTreeCombo)target;
				if (val != null && val.ToString().Length>0)
				{
					string searchID = val.ToString();
					string[] treeNodesPath = searchID.Split(new char[] {'.'});
					TreeNode lastParent = combo .TreeDropDown .Nodes[0];
					// The loop starts at 0, so the first segment, the root's id, is looked for
					// among the root's children. A segment with no matching child, such as that
					// one or "_", leaves the walk where it is.
					for(int i= 0;i < treeNodesPath.Length ;i++)
					{
						for(int j=0;j< lastParent .Nodes .Count ;j++)
						{
							TreeNode scoreTreeNode =lastParent .Nodes[j];
							string[] tagValues = scoreTreeNode.Tag .ToString ().Split(new char[] {';'});
							if(tagValues [0] == treeNodesPath [i])
							{
								lastParent = scoreTreeNode;
								break;
							}
						}
					}
					combo .TreeDropDown .SelectedNode = lastParent;
					combo .Value =lastParent.Text ;
				}
			}
		}

		public string GetValue(Control target,string propertyName)
		{
			if(target is AdTreeCombo)
			{
				AdTreeCombo adTree = (AdTreeCombo)target ;
				TreeNode curNode = adTree .TreeDropDown.SelectedNode ;
				if(curNode == null)
					return null;
				string[] selValues = curNode.Tag.ToString().Split(new char[] {';'});
				int nid = int.Parse(selValues[1]);
				// Only score entries, plain or aggregate, may be picked; anything else clears the
				// selection.
				if(nid !=33) //Check if only the score
				{
					adTree .TreeDropDown .SelectedNode = null;  //If not clear the selection.
					adTree .Value  = null;
					return null; //Disallow user to select unaccepted nodes
				}
				// The aggregate flag comes from the entry's text, so the " (sum)" suffix must stay
				// on aggregate entries.
				bool isAggregate = curNode.Text .LastIndexOf(aggregateText) != -1;
				string chainRoot = "";  
				Stack myChainStack = new Stack();
				while(curNode != null)
				{
					string[] tagValue = curNode.Tag.ToString().Split(new char[] {';'});
					// For an aggregate, ancestors tagged NID 3 are left out of the chain.
					if(!isAggregate || int.Parse(tagValue[1])!=3 )//exclude the parts if it is aggregate
					{
						myChainStack.Push(tagValue[0]);
					}
					curNode = curNode.Parent ;
				}
				while(myChainStack.Count!= 0)
				{
					chainRoot += myChainStack .Pop().ToString() + ".";
				}
				chainRoot = chainRoot.Substring(0,chainRoot.Length - 1);
				// E.g. an aggregate whose first tag part is "Total", under section 12 of root 5,
				// gives "5.12.Total" and then "5.12._.Total"; a plain score under part 14 gives
				// "5.12.14.Total".
				if(isAggregate)
					chainRoot = chainRoot.Insert (chainRoot.LastIndexOf (".")+1,"_.");
				// The reference is recorded against the score's XML id, the third tag part, with
				// the chain passed along as the stored value.
				DynamicContent.CheckReferenceNode(propWindow .StyleNode.OwnerDocument,
												  propWindow .CurXmlNode .Attributes["id"].Value,
												  selValues[2],
												  DynamicContentType.ScoresWithAggregation,
												  propertyName ,chainRoot);
				return chainRoot ;
			}
			return null;			
		}

		#endregion

		public static string UpdatePropertyBody(XmlNode propertyNode,XmlNode referencedNode,string oldChainID)
		{
			// A stored aggregate chain carries the "_" segment that GetValue inserted.
			bool isAggregate= oldChainID.IndexOf("._.") != -1;
			string newChainID = "";
			Stack myChainStack = new Stack();
			// Reads the score name without a style node or namespace manager, then builds the last
			// chain segment the same way GenerateQuestionsTree tags plain scores and
			// GenerateAggregates tags aggregates.
			string scName= PropertyShared.GetValue(referencedNode,null,drScoreRow,null,null ,false);
			string scoreName = isAggregate ? scName : DynamicContent.GetScoreName(scName,referencedNode.Attributes["id"].Value);
			myChainStack .Push (scoreName);
			XmlNode curNode = referencedNode.ParentNode.ParentNode ;
			string curType = curNode.Attributes["Type"].Value ;
			// Climbs two levels at a time up to the first "ExternalReference" ancestor, which is
			// left out, pushing the ids of ancestors whose NID is 3 or lower; an aggregate, like
			// GetValue, leaves the parts (NID 3) out.
			while(curType != "ExternalReference")
			{
				if(int.Parse(curNode.Attributes["NID"].Value)<=3 && !(isAggregate && curNode.Attributes["NID"].Value == "3"))
					myChainStack .Push (curNode .Attributes["id"].Value);
				curNode = curNode.ParentNode.ParentNode ;
				curType = curNode.Attributes["Type"].Value ;
			}
			while(myChainStack.Count!= 0)
			{
				newChainID += myChainStack .Pop().ToString() + ".";
			}
			newChainID = newChainID.Substring(0,newChainID.Length - 1);
			// For an aggregate value, the "_" segment goes back in before the score segment, as
			// GetValue does.
			if(isAggregate)
				newChainID = newChainID.Insert (newChainID .LastIndexOf (".")+1,"_.");
			// Only the matched substring of the value is replaced; the text around it stays.
			propertyNode.Attributes["value"].Value = propertyNode.Attributes["value"].Value.Replace(oldChainID,newChainID );
			return newChainID;
		}
	}
}
