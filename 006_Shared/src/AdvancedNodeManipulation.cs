/*
 * Moves a selected tree node up or down among its siblings, and runs a two-phase cut/copy/paste of
 * nodes within one document or between two. Throughout, each TreeView node and the XmlNode kept in
 * its Tag stay in the same position. DoManipuationAction records the pending source node, document
 * and action in Constants static fields, and DoPasteAction later reads them, so the calls must
 * come in that order. That pending state is shared by every instance and every open tree. Moves
 * and pastes are first checked against the document's References element or
 * NodeShared.CanAddChildNode, and a failed check returns before the XML is touched.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using Shared.Controls;
using Shared.Miscellenous;
using MessageManager = Shared.Miscellenous.Messages.MessageManager;
using System.Collections;
using Shared.Dynamics;

namespace Shared
{
	/// <summary>
	/// Summary description for AdvancedNodeManipulation.
	/// </summary>
	public class AdvancedNodeManipulation
	{
		// this flag is used to validate references, 
		// it successfully passes the references test if the validation succeeded.
		private bool validateReferences = true;

		/// <summary>
		/// The instance holds only the validateReferences flag; the pending cut or copy lives in
		/// Constants, so separate instances of this class see the same clipboard.
		/// </summary>
		public AdvancedNodeManipulation()
		{
		}

		/// <summary>
		/// Perform Node Move action, Moving it up or down.
		/// </summary>
		/// <param name="xmlDoc">Document to perform move action in.</param>
		/// <param name="treeView">The treeview which contains the node being moved.</param>
		/// <param name="moveAction">The Move Action.</param>
		public void DoMoveAction(XmlDocument xmlDoc, NodeTreeView treeView, MoveAction moveAction)
		{
			// If no node selected, no action
			if(treeView.SelectedNode == null) return;

			// Get references to the visual nodes
			TreeNode curNode = treeView.SelectedNode;
			// The visual node is taken out of and reinserted into this parent's Nodes collection
			// below, so the swap always happens among siblings under one parent.
			TreeNode curNodeParent = curNode.Parent;

			// Get references to XML nodes
			XmlNode curXmlNode = (XmlNode)treeView.SelectedNode.Tag;
			// The XML node is detached from and reinserted into this same parent, mirroring the
			// visual swap step for step.
			XmlNode curXmlNodesParent = curXmlNode.ParentNode;

			// reference to other nodes (either the node above, or below current node.
			TreeNode otherNode = null;

			// Position determination.
			int nodePosition = 0;

			// nodePosition is the offset added to the neighbour's index after the current node has
			// been taken out: 0 lands before the neighbour, 1 after it.
			if(moveAction == MoveAction.MoveUp)
			{
				// PrevNode is null for the first sibling, which ends the move below without any
				// change.
				otherNode = curNode.PrevNode;
				nodePosition = 0;
			}
			else if(moveAction == MoveAction.MoveDown)
			{
				// NextNode is null for the last sibling, which likewise ends the move.
				otherNode = curNode.NextNode;
				// Trace for siblings A, B, C: moving A down removes it (B, C), finds B at index 0
				// and inserts at 0 + 1, giving B, A, C; moving C up removes it (A, B), finds B at
				// index 1 and inserts at 1 + 0, giving A, C, B.
				nodePosition = 1;
			}

			// if no node to the desired position, no action.
			if(otherNode == null) return;
			
			// get xml node for this node.
			XmlNode otherXmlNode = (XmlNode)otherNode.Tag;

			// check if move action can be performed.
			bool canPerform = ValidateMoveAction(xmlDoc, curXmlNode, otherXmlNode, moveAction);

			// if move action cannot be performed, then swapping will mess the document.
			if(!canPerform) return;

			// Now free the node from the former control.
			curNodeParent.Nodes.Remove(curNode);

			// Gets the index to the other node, which will give us the position of node to insert.
			int idx = curNodeParent.Nodes.IndexOf(otherNode);

			// insert into the desired position
			// will be after if node is being moved down.
			// will be before if node is being moved up.
			curNodeParent.Nodes.Insert(idx + nodePosition, curNode);


			// now manage xml nodes to be consistent with visual nodes

			// Remove current node from its parent
			curXmlNodesParent.RemoveChild(curXmlNode);

			// if up then insert before.
			if(moveAction == MoveAction.MoveUp) curXmlNodesParent.InsertBefore(curXmlNode, otherXmlNode);
			// if down, then insert after
			else if(moveAction == MoveAction.MoveDown) curXmlNodesParent.InsertAfter(curXmlNode, otherXmlNode);

			// Reselect the node.
			treeView.SelectedNode = curNode;

			// If we reach here, the we have to stig the document, as successful moving has been performed

			treeView.HasChanges = true;
		}


		/// <summary>
		/// Validates if the move action can be performed
		/// </summary>
		/// <param name="curNode">The current Xml Node</param>
		/// <param name="otherNode">The node which is before current node in case of MoveUp, or node after current node in case of MoveDown.</param>
		/// <param name="moveAction">The move action.</param>
		/// <returns>True if the move action can be performed, false otherwise.</returns>
		private bool ValidateMoveAction(XmlDocument xmlDoc, XmlNode curNode, XmlNode otherNode, MoveAction moveAction)
		{
			/*
			 * Testing for references..
			 * Make sure that the node is not the end node for any forward references, if it is , then check if the move action
			 * will effect it, for example moving an end node or the nodes between the referencer and the referenced will be effected
			 * and hence the validation will fail.
			 */

			XmlNodeList otherNodes = null;
			XmlNode refNode = null;
			// refNodeID holds the id of whichever of the two nodes sits lower in the sibling order
			// before the swap.
			string refNodeID = null;

			// if move up, then get the other node chain
			// else, get the current node chain..
			if(moveAction == MoveAction.MoveUp)
			{
				// Moving up swaps with the node above, so the nodes with NID 24 under that upper
				// node are scanned and the current node is the reference target checked against.
				otherNodes = otherNode.SelectNodes("Nodes//Node[@NID=24]");
				refNode = otherNode;
				refNodeID = curNode.Attributes["id"].Value;
			}
			else if(moveAction == MoveAction.MoveDown)
			{
				// Moving down makes the current node the upper one, so its own NID 24 descendants
				// are scanned against the id of the node below.
				otherNodes = curNode.SelectNodes("Nodes//Node[@NID=24]");
				refNode = curNode;
				refNodeID = otherNode.Attributes["id"].Value;
			}

			// Each scanned node is looked up as the referencer of a ForwardPages reference whose
			// referenced id is refNodeID; a single match refuses the swap. Example: if a scanned
			// descendant with id 7 has a Reference with ReferencerID 7, ReferencedID equal to the
			// lower node's id and ContentType ForwardPages, false is returned.
			foreach(XmlNode chainNode in otherNodes)
			{
				// for each node in the other node..
				// check if there is a dynamic forward wiring for it...
				XmlNode refN = xmlDoc.DocumentElement.SelectSingleNode(string.Format("References/Reference[@{0}='{1}' and @{2}='{3}' and @{4}='{5}']", Constants.referencerID, chainNode.Attributes["id"].Value, Constants.referencedID, refNodeID, Constants.contentType, DynamicContentType.ForwardPages));
				if(refN != null) return false;
			}
			
			// An upper node with no scanned descendants, or with none referencing the lower node,
			// always allows the swap.
			return true;
		}

		/// <summary>
		/// Performs Node Manipulation Action. The Action of selecting a node to perform an action on.
		/// </summary>
		/// <param name="sourceDoc">Source Xml Document to perform action in</param>
		/// <param name="sourceNode">The node to perform action on.</param>
		/// <param name="manAction">The Node Manipulation Action.</param>
		public void DoManipuationAction(XmlDocument sourceDoc, TreeNode sourceNode, NodeManipulationAction manAction)
		{
			// Assign the reference to the old selected to be Black (Disabled)
			if(Constants.lastUsedNode != null)
			{
				// Only one node is marked at a time: the previously recorded node, possibly in
				// another document's tree, goes back to black before the new one is recorded.
				Constants.lastUsedNode.ForeColor = Color.Black;
			}
			
			// If Cut Action, then apply gray coloring to indicate the node is cutted.
			if(manAction == NodeManipulationAction.Cut)
			{
				// A copy leaves the node's colour as it is; only a pending cut is shown in gray.
				sourceNode.ForeColor = Color.Gray;
			}
			
			// Save reference to the last Used node, which then will be used in the next man action 
			// to decolor the last node.
			Constants.lastUsedNode = sourceNode;

			// save filename, node and man action.
			Constants.sourceDoc = sourceDoc;
			// These fields are the pending clipboard read by DoPasteAction and both PasteNode
			// overloads; each call overwrites them, so only the most recent cut or copy gets
			// pasted.
			Constants.sourceNode = sourceNode;
			Constants.manAction = manAction;
		}

		
		/// <summary>
		/// Performs Paste Action, the second phase after performing a man action. It takes the destination document and node
		/// .. the absIdx is the position in the parent node where the node will be copied/pasted.
		/// </summary>
		/// <param name="destDoc">Destination Xml Document</param>
		/// <param name="destNode">Destination Node</param>
		/// <param name="absIdx">Abs Index in the parent of the destionation node to paste the node in.</param>
		public void DoPasteAction(XmlDocument destDoc, TreeNode destNode, int absIdx)
		{
			//  Decolor Last Used Node
			if(Constants.lastUsedNode != null)
			{
				// The cut mark is cleared before any check, so it disappears even when the paste
				// is rejected below.
				Constants.lastUsedNode.ForeColor = Color.Black;
			}

			//  if the source node contains the destination node then their is a recursive reference, and we can't go on with the
			// Man Action, we have to display an error message and return.
			if(IsParentDraggedIntoChild(Constants.sourceNode, destNode) || (Constants.manAction == NodeManipulationAction.Cut && Constants.sourceNode == destNode))
			{
				// The check walks the whole subtree of the recorded node, and a cut node is not
				// pasted into itself; pasting into a sibling or an unrelated branch passes.
				MessageBox.Show(MessageManager.GetString("ParentUnderChild"), MessageManager.GetString("NodeManError"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			//  Check if we have to perform the man action in both documents or the same document.
			// If first case..
			if(destDoc != Constants.sourceDoc)
			{
				// then do a paste for both documents.
				PasteNode(Constants.sourceDoc, Constants.sourceNode, destDoc, destNode, absIdx);
				
			}
			// if second case then do a paste for the same document.
			else
			{
				// Documents are compared by reference, so two XmlDocument objects loaded from the
				// same file still take the two-document path above.
				PasteNode(destDoc, Constants.sourceNode, destNode, absIdx);
			}
		}

		
		/// <summary>
		/// Determines whether the destination node resides under the parent node, which is detrimental as the destination node
		///  will be cut with its parent, causing severe damage to the destination node. This is done as a recursive depth first
		/// search on the children of the source node, if no child is found to refer to the destination node then false is returned.
		/// </summary>
		/// <param name="sourceNode">Source Node - or the root node for the depth first search recursion</param>
		/// <param name="destNode">Destination Node - or the node being searched for.</param>
		/// <returns>True if the parent is dragged into one of its child nodes, false otherwise.</returns>
		private bool IsParentDraggedIntoChild(TreeNode sourceNode, TreeNode destNode)
		{
			// if source node contains destination node then return true directly.
			if(sourceNode.Nodes.Contains(destNode)) return true;

			// loop foreach child under the source node and do a recursive depth first search
			foreach(TreeNode node in sourceNode.Nodes)
			{
				// check child node
				// if the recursion returned true, propagte the value upwards, and return true.
				if(IsParentDraggedIntoChild(node, destNode))
				{
					// A match anywhere in the subtree stops the search at once; each descendant of
					// the source node is visited at most once.
					return true;
				}
			}

			// all-clear : safe and survived.
			return false;
		}

		
		/// <summary>
		/// Performs Node Paste Action on the same document - the visual node is updated too.
		/// </summary>
		/// <param name="xmlDoc">Xml Document to perform action in</param>
		/// <param name="sourceNode">Source Node</param>
		/// <param name="destNode">Destination Node</param>
		/// <param name="absIdx">Position of the node to be pasted in the destination node.</param>
		private void PasteNode(XmlDocument xmlDoc, TreeNode sourceNode, TreeNode destNode, int absIdx)
		{
			// If man action is copy, then call copy action
			if(Constants.manAction == NodeManipulationAction.Copy)
			{
				// Copy leaves the clipboard untouched, so the same source can be pasted
				// repeatedly.
				PasteCopiedNode(xmlDoc, Constants.sourceNode, destNode, absIdx);
			}
				// else call paste cut node
			else
			{
				// After a cut, the moved node is recorded as a pending copy, so a second paste
				// duplicates it instead of moving it again; the cut state does not outlive a paste.
				// A rejected paste moves nothing and leaves the cut pending.
				// once cut is performed, then switch the man action into copy, so that the next paste is for copy action.
				if(PasteCutNode(xmlDoc, sourceNode, destNode, absIdx))
					DoManipuationAction(xmlDoc, sourceNode, NodeManipulationAction.Copy);
			}
		}
		
		/// <summary>
		/// Performs Node Paste Action on two different documents..
		/// </summary>
		/// <param name="sourceDoc">Source Document</param>
		/// <param name="sourceNode">Source Node</param>
		/// <param name="destDoc">Destination Document</param>
		/// <param name="destNode">Destination Node</param>
		/// <param name="absIdx">Position where the node will be pasted in the destination node.</param>
		private void PasteNode(XmlDocument sourceDoc, TreeNode sourceNode, XmlDocument destDoc, TreeNode destNode, int absIdx)
		{
			// If man action is copy, then call copy action
			if(Constants.manAction == NodeManipulationAction.Copy)
			{
				// Same policy as the single-document overload, except the recorded document
				// becomes destDoc, since the moved node now lives there.
				PasteCopiedNode(sourceDoc, destDoc, sourceNode, destNode, absIdx);
			}
				// else call cut action
			else
			{
				// destNode.Nodes[absIdx] is the tree node LoadNodes built from the imported XML,
				// and it becomes the new pending copy.
				// once cut is performed, then switch the man action into copy, so that the next paste is for copy action.
				if(PasteCutNode(sourceDoc, destDoc, sourceNode, destNode, absIdx))
					DoManipuationAction(destDoc, destNode.Nodes[absIdx], NodeManipulationAction.Copy);
			}
		}

		/// <summary>
		/// Pastes a copied node in the same document - the document is updated and the visual node is updated.
		/// </summary>
		/// <param name="xmlDoc">Xml Document, the document where node will be copied and pasted.</param>
		/// <param name="sourceNode">Source Node - node to copy from.</param>
		/// <param name="destNode">Destination Node - the parent of the copied node.</param>
		/// <param name="absIdx">Absolute position in the destination node where the copied node will reside.</param>
		private void PasteCopiedNode(XmlDocument xmlDoc, TreeNode sourceNode, TreeNode destNode, int absIdx)
		{
			// get the node references from the visual controls
			XmlNode srcNode = (XmlNode)sourceNode.Tag;
			// The destination's children are held by its first child node, so insertion goes
			// through dstNode.ChildNodes[0]. The deep clone is placed after the child at absIdx -
			// 1 and so takes index absIdx: with children A, B, C and absIdx 2 it lands after B.
			// LoadNodes then builds tree nodes at the same index, so both trees stay aligned.
			XmlNode dstNode = (XmlNode)destNode.Tag;

			// Node Validation for the source node against the destination node.
			if(!CanAddChildNode(srcNode, dstNode)) return;

			// Clone the source node
			XmlNode newNode = srcNode.CloneNode(true);
			
			// Find the desired position to insert the newly created node.
			dstNode.ChildNodes[0].InsertAfter(newNode, dstNode.ChildNodes[0].ChildNodes[absIdx-1]);
			
			// Update references in the document.
			NodeShared.UpdateReferences(xmlDoc, xmlDoc, newNode, true, false, false);

			// Load the node in the tree view to reflect changes.
			NodeShared.LoadNodes(destNode,newNode,absIdx);
			
			// Expand the node if not already expanded.
			destNode.Expand();
		}


		/// <summary>
		/// Paste Cut Node in the document - the document is updated and the visual node is updated.
		/// </summary>
		/// <param name="xmlDoc">Xml Document, the document where node will be moved.</param>
		/// <param name="sourceNode">Source Node - node to move.</param>
		/// <param name="destNode">Destination Node - the new parent of node being moved.</param>
		/// <param name="absIdx">Absolute position in the destination node where the copied node will reside.</param>
		/// <returns>False when the node validation rejected the paste and nothing was moved.</returns>
		private bool PasteCutNode(XmlDocument xmlDoc, TreeNode sourceNode, TreeNode destNode, int absIdx)
		{
			// get the node references from the visual controls
			XmlNode srcNode = (XmlNode)sourceNode.Tag;
			// Unlike the copy path, the existing XmlNode and TreeNode objects are moved rather
			// than rebuilt, so the tree node's Tag still points at the moved XML node afterwards.
			XmlNode dstNode = (XmlNode)destNode.Tag;

			// Node Validation for the source node against the destination node.
			if(!CanAddChildNode(srcNode, dstNode)) return false;

			// Check is the move is being performed on the same sub-tree..
			bool bSameParent = false;

			// if we moved the node to its same sub-tree then this must be checked, as node removal from the tree will effect.
			if(sourceNode.Parent == destNode)
			{
                // The index is adjusted only when the visual parent is the destination itself, and
                // it is read before removal. Example: children A, B, C, D, A cut, absIdx 3; once A
                // is removed the list is B, C, D, absIdx becomes 2 and A goes after C, giving B,
                // C, A, D in both the XML and the tree.
                bSameParent = true;
				
				// if the node being moved has an index less that the destination node, then we have to decrement it
				// because after removal our input will not be the same as initially expected.
				if(sourceNode.Index < absIdx) absIdx = absIdx - 1;
			}
			
			// simply remove the child node from its parent.
			srcNode.ParentNode.RemoveChild(srcNode);
			
			// insert it after the desired node.
			dstNode.ChildNodes[0].InsertAfter(srcNode, dstNode.ChildNodes[0].ChildNodes[absIdx-1]);
			
			// Reference updating, and relabelling of the nodes it returns, run only when the node
			// changes parent; a reorder under the same parent keeps this list empty.
			ArrayList updateSourceNodes = new ArrayList();
			// update the references for the document as we moved the node to a different sub-tree.
			if(!bSameParent) updateSourceNodes = NodeShared.UpdateReferences(xmlDoc, xmlDoc, srcNode, false, false, true);

			// Get Reference to the suitable tree...
			TreeView tv = sourceNode.TreeView;

			// Remove the visual node from the tree and paste it in the new location after updated xml code.
			sourceNode.Remove();
			// tv was read before Remove because a removed TreeNode no longer reports its TreeView;
			// the same TreeNode object is reinserted at the adjusted absIdx.
			destNode.Nodes.Insert(absIdx, sourceNode);
			
			// Update Score Nodes
			if(!bSameParent) UpdateSourceNodes(updateSourceNodes, tv);

			// Again expand the visual node.
			destNode.Expand();
			return true;
		}
		
		/// <summary>
		/// Pastes a copied node in different documents - the destination document is updated and the visual node is updated.
		/// </summary>
		/// <param name="sourceDoc">Destination Xml Document - the document from where the node will be copied.</param>
		/// <param name="destDoc">Destination Xml Document, the document where node will be copied.</param>
		/// <param name="sourceNode">Source Node - node to copy from.</param>
		/// <param name="destNode">Destination Node - the parent of the copied node.</param>
		/// <param name="absIdx">Absolute position in the destination node where the copied node will reside.</param>
		private void PasteCopiedNode(XmlDocument sourceDoc, XmlDocument destDoc, TreeNode sourceNode, TreeNode destNode, int absIdx)
		{
			// get the node references from the visual controls
			XmlNode srcNode = (XmlNode)sourceNode.Tag;
			// ImportNode makes a deep copy owned by destDoc, since a node belonging to sourceDoc
			// cannot be inserted into destDoc directly. References are then updated and required
			// resources copied, with both documents passed in.
			XmlNode dstNode = (XmlNode)destNode.Tag;

			// Node Validation of the destination node against the new node..
			if(!CanAddChildNode(srcNode, dstNode)) return;
			
			// Clone the source node - in the other document
			XmlNode newNode = destDoc.ImportNode(srcNode, true);
			
			// Find the desired position to insert the node.
			dstNode.ChildNodes[0].InsertAfter(newNode, dstNode.ChildNodes[0].ChildNodes[absIdx-1]);
			
			// Update the references for these documents..
			NodeShared.UpdateReferences(sourceDoc, destDoc, newNode, true, true, false);

			// Copy any attachment resources to the new document.
			NodeShared.CopyRequiredResources(sourceDoc, destDoc, newNode);
			
			// Load the node in the tree view to reflect changes.
			NodeShared.LoadNodes(destNode,newNode,absIdx);
			
			// Again expand the visual node.
			destNode.Expand();
		}

		
		/// <summary>
		/// Paste Cut Node in the document - the destination document is updated. The visual node in the source document is
		/// removed and added in the visual node for the destination document.
		/// </summary>
		/// <param name="sourceDoc">Destination Xml Document - the document from where the node will be moved.</param>
		/// <param name="destDoc">Destination Xml Document, the document where node will be moved.</param>
		/// <param name="sourceNode">Source Node - node to move.</param>
		/// <param name="destNode">Destination Node - the new parent of node being moved.</param>
		/// <param name="absIdx">Absolute position in the destination node where the copied node will reside.</param>
		/// <returns>False when the node validation rejected the paste and nothing was moved.</returns>
		private bool PasteCutNode(XmlDocument sourceDoc, XmlDocument destDoc, TreeNode sourceNode, TreeNode destNode, int absIdx)
		{
			// get node references from the visual controls.
			XmlNode srcNode = (XmlNode)sourceNode.Tag;
			// The import happens before the original is removed from sourceDoc, so the copy
			// carries the whole subtree. The source tree node is then discarded rather than
			// reused, since its Tag points at the removed source XmlNode, and LoadNodes builds
			// fresh nodes from the import. The list returned by UpdateReferences is applied to the
			// source tree captured in tv.
			XmlNode dstNode = (XmlNode)destNode.Tag;

			// Node Validation of the destination node against the new node..
			if(!CanAddChildNode(srcNode, dstNode)) return false;
			
			// Create a clone of the source node..
			XmlNode newNode = destDoc.ImportNode(srcNode, true);


			// Remove the old node from its parent
			srcNode.ParentNode.RemoveChild(srcNode);
			
			// Insert the new node in the desired location.
			dstNode.ChildNodes[0].InsertAfter(newNode, dstNode.ChildNodes[0].ChildNodes[absIdx-1]);
			
			// Update the references for the two documents
			ArrayList updateSourceNodes = NodeShared.UpdateReferences(sourceDoc, destDoc, newNode, true, true, true);

			// Copy any attachment resources to the new document.
			NodeShared.CopyRequiredResources(sourceDoc, destDoc, newNode);

			// Set the flag of the two documents to indicate that they have been changed.
			((IDocument)sourceNode.TreeView).HasChanges = true;
			((IDocument)destNode.TreeView).HasChanges = true;
			
			// Get reference to the trees.
			TreeView tv = sourceNode.TreeView;
			
			// move the visual node from the source to the destination node.
			sourceNode.Remove();
			
			// Load the new node in the visual tree of the destination document.
			NodeShared.LoadNodes(destNode, newNode, absIdx);

			// Update Score Nodes.
			UpdateSourceNodes(updateSourceNodes, tv);
			
			// Again expand the visual node.
			destNode.Expand();
			return true;
		}



		/// <summary>
		/// Update the source nodes parent
		/// </summary>
		/// <param name="updateSourceNodes">ArrayList of Xml nodes which indicates the new source node</param>
		/// <param name="treeView">The TreeView object containing the node being moved</param>
		private void UpdateSourceNodes(ArrayList updateSourceNodes, TreeView treeView)
		{
			// chain is reused for every node and cleared each time; it holds the chain of XML nodes
			// between that node and the top node.
			ArrayList chain = new ArrayList();
			
			foreach(XmlNode updateNode in updateSourceNodes)
			{
				chain.Clear();

				// for each node, travel to its parent until we reach node 1 (sequence node).
				for(XmlNode n = updateNode; n.Attributes["NID"].Value != "1"; n = n.ParentNode.ParentNode)
				{
					// Each step climbs two levels, past the child container to the owning node,
					// and stops at the first node whose NID is "1", which is not added. Example:
					// for X inside Y inside that node, chain becomes X, Y, and after Reverse Y, X.
					chain.Add(n);
				}
				
				// reverse to enable a downwards depth first search
				chain.Reverse();
				
				// locate visual node..
				TreeNode srcNode = treeView.Nodes[0];
				
				// downwards depth first search.
				foreach(XmlNode n in chain)
				{
					// Starting from the first root tree node, each level picks the child whose Tag
					// is the same XmlNode object. If no child matches, srcNode stays at the last
					// matched level, and that is the node whose text is replaced.
					foreach(TreeNode c in srcNode.Nodes)
					{
						if(c.Tag == n)
						{
							srcNode = c;
							break;
						}
					}
				}
				
				// save source nodeName
				srcNode.Text = NodeShared.GetNodeName(updateNode);
			}
		}

		// Node Validation for copying\cutting the source node in the destination node
		/// <summary>
		/// The can a node be child of a parent node.
		/// </summary>
		/// <param name="sourceNode">The child node</param>
		/// <param name="destNode">The parent node</param>
		/// <returns></returns>
		private bool CanAddChildNode(XmlNode sourceNode, XmlNode destNode)
		{
			// this represents the cut\copy or (cut+paste under same parent) case.
			int allowance = 0;

			
			// this is accounted for the check whether we are performing a cut inside the same parent.
			if(Constants.manAction == NodeManipulationAction.Cut && sourceNode.ParentNode.ParentNode == destNode)
				allowance = 1;
				

			// call suitable function, however the destination node also needs to be passed.
			bool success = NodeShared.CanAddChildNode(sourceNode, destNode, allowance);

			// allowance is 1 only for a cut whose XML grandparent is the destination, that is, a
			// node already inside the destination's child container. On rejection the warning is
			// shown here, so the paste methods just return.
			if(!success)
			{
				MessageBox.Show(MessageManager.GetString("NodeCantBePasted"), MessageManager.GetString("NodeValidationFailed"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		// Test Chain Integrity
		/// <summary>
		/// Remove all dynamic content leading to or from nodes in the node hierarachy.
		/// </summary>
		/// <param name="sourceNode">The Node being removed.</param>
		/// <param name="destNode">The Destination Node</param>
		/// <returns></returns>
		private bool ResolvedReferences(XmlNode sourceNode, XmlNode destNode)
		{
			// looping foreach child node, as the references need to be examined for the node and its children.
			foreach(XmlNode child in sourceNode.ChildNodes[0].ChildNodes)
			{
				// validate the reference, do action..
				if(!ValidateReferences(child, destNode)) return false;

				// recursively call depth first.
				if(!ResolvedReferences(child, destNode)) return false;
			}
			// we are done..
			return true;
		}


		/// <summary>
		/// Validate references by remove references to the node.
		/// </summary>
		/// <param name="sourceNode">The node being removed</param>
		/// <param name="destNode">The node being removed from</param>
		/// <returns>Return true as long as validation is done.</returns>
		private bool ValidateReferences(XmlNode sourceNode, XmlNode destNode)
		{
			// get the root node of the destination node and of the source node.
			XmlNode destRootNode = NodeShared.GetMostParentNode(destNode);
			XmlNode sourceRootNode = NodeShared.GetMostParentNode(sourceNode);
			
			// get xml documents.
			XmlDocument sourceDoc = sourceNode.OwnerDocument;

			// reference selection string for locating reference - 3 cases are matched.
			string xpath = string.Format("Reference[(@{0}='{1}' or @{7} = '{8}') and ({2} = '{3}' or {2} = '{4}' or {2} = '{5}' or {2} = '{6}')]",
				Constants.referencerID, // attribute name
				sourceNode.Attributes["id"].Value, // The id of the node being deleted being referenced by referencer or referenced 
				"@" + Constants.contentType, // contenttype attribute
				DynamicContentType.ForwardPages.ToString(), 
				DynamicContentType.LocalFeedbacks.ToString(), 
				DynamicContentType.LocalScores.ToString(), 
				DynamicContentType.ScoresWithAggregation.ToString(),
				Constants.referencedID, // attribute name
				sourceNode.Attributes["id"].Value);  // The id of the node being deleted being referenced by referencer or referenced 
			
			// Selects every Reference in the node's own document where the node is either
			// referencer or referenced and the content type is one of the four listed. For id 9
			// the filter reads Reference[(@ReferencerID='9' or @ReferencedID = '9') and
			// (@ContentType = 'ForwardPages' or ...)].
			XmlNodeList selectedRefs = sourceDoc.DocumentElement.SelectSingleNode("References").SelectNodes(xpath);

			// start removing all references..
			foreach(XmlNode refNode in selectedRefs)
			{
				if(validateReferences)
				{
					// The only case where we have to do special validation is locality..
					DynamicContentType dct = (DynamicContentType)Enum.Parse(typeof(DynamicContentType), refNode.Attributes[Constants.contentType].Value, true);
					// ContentType is parsed ignoring case, and a value that names no
					// DynamicContentType member makes Enum.Parse throw.
					if(dct == DynamicContentType.LocalScores || dct == DynamicContentType.LocalFeedbacks)
					{
						// Only LocalScores and LocalFeedbacks references on nodes with NID "18" or
						// "33" stop the run; every other type and node kind falls through to
						// removal.
						switch(sourceNode.Attributes["NID"].Value) // if the node being deleted is either factor or DM
						{ // then we have to prompt a message box and enquire about the action taken.
							case "18":
							case "33":
							{
								// Display Error Message
								MessageBox.Show(MessageManager.GetString("LocalityTestFailed"), MessageManager.GetString("LocalityTestFailedTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
								// Returning here leaves removals made for earlier matches in
								// place, and the message is shown once per call.
								return false;
							}
						}
					}
					// remove all reference nodes.
					refNode.ParentNode.RemoveChild(refNode);
				}
				else
				{
					// Without validation, every matching reference is removed unconditionally.
					refNode.ParentNode.RemoveChild(refNode);
				}
			}
			
			// Successful Run.
			return true;
		}

		/// <summary>
		/// Validate global references
		/// </summary>
		/// <param name="sourceNode">The node being deleted</param>
		/// <param name="manAction">The man Action Type</param>
		/// <returns></returns>
		private bool ValidateGlobalReferences(TreeNode sourceNode, NodeManipulationAction manAction)
		{
			bool validationResult = true;

			// Both checks below run even if the first fails, and a single warning covers either
			// failure. The same node serves both as the node checked and as the subtree that must
			// contain the other end of each reference.
			XmlNode rootXmlNode = (XmlNode)sourceNode.Tag;			
			
			// First check for its references, 
			if(!CheckNodeReferences(rootXmlNode,rootXmlNode, manAction)) validationResult = false;
			
			// Loop foreach child node
			if(!CheckAllNodes(rootXmlNode, rootXmlNode, manAction)) validationResult = false;

			if(!validationResult)
			{
				MessageBox.Show( MessageManager.GetString("ReferencedExternally"), MessageManager.GetString("ReferencedExternallyTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return validationResult;
		}

		/// <summary>
		/// For all nodes refered by node such as the feedback, 
		/// make sure that it exists in the hierarchy 
		/// Or that the node has no parent thus being located in the resource section of the document.
		/// </summary>
		/// <param name="node">The node being deleted</param>
		/// <param name="sourceNode">The node being deleted</param>
		/// <param name="manAction">The man action type</param>
		/// <returns></returns>
		private bool CheckAllNodes(XmlNode node, XmlNode sourceNode, NodeManipulationAction manAction)
		{
			bool result = true;	
			// Children are read from each node's first child, the same container layout the paste
			// methods use. The walk is depth first, with the original subtree root passed down as
			// the lookup scope.
			foreach(XmlNode childNode in node.ChildNodes[0].ChildNodes)
			{
				// A failed reference check on a child ends the walk immediately.
				if(!CheckNodeReferences(childNode, sourceNode, manAction)) return false;
				result = CheckAllNodes(childNode, sourceNode, manAction) && result;
			}
			return result;
		}

		/// <summary>
		/// Check references for a node.
		/// </summary>
		/// <param name="node">The node being deleted</param>
		/// <param name="sourceNode">The node being deleted</param>
		/// <param name="manAction">The man action type</param>
		/// <returns></returns>
		private bool CheckNodeReferences(XmlNode node, XmlNode sourceNode, NodeManipulationAction manAction)
		{
			XmlDocument xDoc = node.OwnerDocument;

			string nodeType = node.Attributes["Type"].Value;
			// Every Reference with the node's id on either side is selected, whatever its content
			// type.
			string xpath = string.Format("Reference[@{0}='{2}' or @{1}='{2}']", 
				Constants.referencerID, Constants.referencedID, node.Attributes["id"].Value);

			XmlNodeList selectedRefs = xDoc.DocumentElement.SelectSingleNode("References").SelectNodes(xpath);
			
			foreach(XmlNode refNode in selectedRefs)
			{
				// The end that is not this node is searched for among descendants of the subtree
				// root; if it is missing, the reference leaves the subtree and the check fails.
				// Example: root R holds C and C references D outside R, so no D is found under R's
				// Nodes and false is returned. The root itself is not found either, since the
				// search starts below it.
				if(refNode.Attributes[Constants.referencerID].Value == node.Attributes["id"].Value)
				{
					XmlNode selectedNode = sourceNode.SelectSingleNode(string.Format("Nodes//Node[@id = '{0}']",refNode.Attributes[Constants.referencedID].Value));
					if(selectedNode == null) return false;
				}
				else
				{
					XmlNode selectedNode = sourceNode.SelectSingleNode(string.Format("Nodes//Node[@id = '{0}']",refNode.Attributes[Constants.referencerID].Value));
					if(selectedNode == null) return false;
				}
			}
			// A node with no references, or whose references all stay inside the subtree, passes.
			return true;
		}
	}
}
