/*
 * Builds and maintains XML content documents whose root holds Structure, Resources, Style,
 * References and Settings sections. Content is a tree of Node elements with id, NID and Type
 * attributes, and each Node has a Nodes list of children and a Properties list. What each node
 * type and property means comes from the DataAccess.dsNodeSystem tables. Resources are pair
 * elements holding base64 file bytes, and GetResourceName keeps their names unique. Style
 * replacement, style export and copying between documents all rename colliding pairs and then
 * rewrite the property or style-mapping values that point at them. IDs come from Settings/UniqueID
 * and Settings/NextID, and UpdateReferences uses the old-to-new table built by AssignNewIds or
 * GetAllIds to rewrite Reference elements after a subtree is pasted.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using Shared;
using Shared.DAL;
using Shared.Globalization;
using Shared.Dynamics;

namespace Shared
{
	/// <summary>
	/// Holds only static helpers, and the private constructor below keeps it from being
	/// instantiated.
	/// </summary>
	public class NodeShared
	{
		#region Constructors
		private NodeShared() {}
		#endregion // Constructors

		/// <summary>
		/// Returns a detached Node element, and the caller must insert it. Nodes is appended before
		/// Properties on purpose: AssignNewIds, GetAllIds, RemoveReferences and CheckAllSiblings
		/// reach the children through ChildNodes[0], so they expect Nodes to be the first child.
		/// </summary>
		public static XmlNode CreateNewNode(XmlDocument xmlDoc, string id, string nid, string nodeType)
		{
			XmlElement xmlNode    = xmlDoc.CreateElement("Node");
			XmlElement newNodes = xmlDoc.CreateElement("Nodes");
			XmlElement newProps = xmlDoc.CreateElement("Properties");
		
			xmlNode.AppendChild(newNodes);
			xmlNode.AppendChild(newProps);
		
			XmlAttribute xmlIDAttr = xmlDoc.CreateAttribute("id");
			xmlIDAttr.Value = id;
			XmlAttribute xmlNIDAttr = xmlDoc.CreateAttribute("NID");
			xmlNIDAttr.Value = nid;
			XmlAttribute xmlTypeAttr = xmlDoc.CreateAttribute("Type");
			xmlTypeAttr.Value = nodeType;
		
			xmlNode.Attributes.Append(xmlIDAttr);
			xmlNode.Attributes.Append(xmlNIDAttr);
			xmlNode.Attributes.Append(xmlTypeAttr);
		
			return xmlNode;
		}

		public static XmlNode CreateNewResourceNode(XmlDocument xmlDoc, string fileName)
		{
			XmlElement resNode = xmlDoc.CreateElement("pair");

			XmlAttribute nameAttr = xmlDoc.CreateAttribute("name");
			// Keeps only the text after the last backslash, so "dir\clip.swf" becomes "clip.swf".
			// With no backslash, LastIndexOf returns -1 and the whole string is kept. The name is
			// not made unique here; callers pass it through GetResourceName for that.
			nameAttr.Value = fileName.Substring(fileName.LastIndexOf("\\") + 1);
			XmlAttribute valueAttr = xmlDoc.CreateAttribute("value");
			// The whole file is read into memory and stored as base64 in the attribute, which
			// makes it roughly a third larger than the raw bytes.
			valueAttr.Value = Convert.ToBase64String(FileEditor.GetByteStream(fileName));

			resNode.Attributes.Append(nameAttr);
			resNode.Attributes.Append(valueAttr);

			return resNode;
		}

		/// <summary>
		/// Builds a detached reference record that links a property on the referencer node to the
		/// referenced node. UpdateReferences later rewrites its currentChainID with the result of
		/// DynamicContent.UpdatePropertyBody, and RemoveReferences uses its propertyName to find
		/// the property to delete.
		/// </summary>
		public static XmlNode CreateNewReferenceNode(XmlDocument xmlDoc, string referencerID, string referencedID, string contentType, string propertyName, string currentChainID)
		{
			XmlElement refNode = xmlDoc.CreateElement(Constants.referenceNodeName);

			XmlAttribute referencerIDAttr = xmlDoc.CreateAttribute(Constants.referencerID);
			referencerIDAttr.Value = referencerID;

			XmlAttribute referencedIDAttr = xmlDoc.CreateAttribute(Constants.referencedID);
			referencedIDAttr.Value = referencedID;

			XmlAttribute contentTypeAttr = xmlDoc.CreateAttribute(Constants.contentType);
			contentTypeAttr.Value = contentType;

			XmlAttribute propertyNameAttr = xmlDoc.CreateAttribute(Constants.propertyName);
			propertyNameAttr.Value = propertyName;

			XmlAttribute currentChainIDAttr = xmlDoc.CreateAttribute(Constants.currentChainID);
			currentChainIDAttr.Value = currentChainID;

			refNode.Attributes.Append(referencerIDAttr);
			refNode.Attributes.Append(referencedIDAttr);
			refNode.Attributes.Append(contentTypeAttr);
			refNode.Attributes.Append(propertyNameAttr);
			refNode.Attributes.Append(currentChainIDAttr);

			return refNode;
		}

		#region Style Methods

		/// <summary>
		/// Replaces the document's Style section with the root element of the style file and marks
		/// the document as changed.
		/// </summary>
		public static void SetStyle(IDocument doc, string styleFileName, XmlNamespaceManager xmlnsmgr)
		{
			XmlDocument xmlDoc = doc.XmlDocument;

			XmlDocument styleDoc = new XmlDocument();
			// With no resolver, loading the style file does not fetch any external DTDs or
			// entities.
			styleDoc.XmlResolver = null;
			styleDoc.Load(styleFileName);

			XmlNode styleNode = xmlDoc.DocumentElement.SelectSingleNode("Style");
			if(styleNode != null)
			{
				// The style is already set. The existing style is being replaced with a new one. Therefore, the
				// existing resources must be maintained.
				MoveRequiredStyleResources(xmlDoc);
				xmlDoc.DocumentElement.RemoveChild(styleNode);
			}

			// The imported style is renamed before it is appended. At that point RenameStyleNodes
			// compares its resource names only with the document's own Resources, not with the
			// style it is replacing.
			styleNode = xmlDoc.ImportNode(styleDoc.DocumentElement, true);
			RenameStyleNodes(xmlDoc, styleNode, xmlnsmgr);
			xmlDoc.DocumentElement.AppendChild(styleNode);

			doc.HasChanges = true;
		}

		/// <summary>
		/// Moves every resource in Style/Resources that a property still uses into the document's
		/// Resources, so it survives when the old Style element is removed. A moved pair gets a new
		/// name if it would clash with an existing one, and the property value is updated to match.
		/// </summary>
		private static void MoveRequiredStyleResources(XmlDocument xmlDoc)
		{
			Hashtable renamedAssetTable = new Hashtable();

			// Find required resource nodes and move them to the Resources
			XmlNodeList propertyNodes = xmlDoc.DocumentElement.SelectSingleNode("Structure").SelectNodes("//Property");
			foreach(XmlNode propertyNode in propertyNodes)
			{
				// Indexing [0] needs a Properties row for every property name found; an unknown
				// name throws instead of being skipped.
				DataRow propertyRow = DataAccess.dsNodeSystem.Properties.Select(String.Format("PropertyName = '{0}'", propertyNode.Attributes["Name"].Value))[0];
				if(propertyRow["ControlTypeID"].ToString() == "16")
				{
					string propertyResourceName = propertyNode.Attributes["value"].Value;
					XmlNode resourceNode = xmlDoc.DocumentElement.SelectSingleNode(String.Format("Style/Resources/pair[@name={0}]", XPathLiteral(propertyResourceName)));
					if(resourceNode != null)
					{
						string newPropertyResourceName;
						if (renamedAssetTable[propertyResourceName] != null)
						{
							newPropertyResourceName = renamedAssetTable[propertyResourceName].ToString();
						}
						else
						{
							// searchStyles is false, so only names already in the document's
							// Resources count as clashes. For example, if "logo.png" is taken, the
							// result is "logo-001.png".
							newPropertyResourceName = GetResourceName(xmlDoc, propertyResourceName, false);
						}
						if(newPropertyResourceName != propertyResourceName)
						{
							propertyNode.Attributes["value"].Value = newPropertyResourceName;
							resourceNode.Attributes["name"].Value = newPropertyResourceName;
							renamedAssetTable.Add(propertyResourceName, newPropertyResourceName);
						}
						// AppendChild within the same document detaches the pair from
						// Style/Resources. It is moved, not copied.
						xmlDoc.DocumentElement.SelectSingleNode("Resources").AppendChild(resourceNode);
					}
					else if(renamedAssetTable[propertyResourceName] != null)
					{
						// A later property using a pair already moved and renamed takes its new name.
						propertyNode.Attributes["value"].Value = renamedAssetTable[propertyResourceName].ToString();
					}
				}
			}
		}

		/// <summary>
		/// For each resource in an incoming style whose name already exists in the document's
		/// Resources, assigns a new unique name. It then points every style mapping pair that used
		/// the old name at the new one. For example, if "bg.gif" clashes, both the pair and its
		/// mappings become "bg-001.gif".
		/// </summary>
		public static void RenameStyleNodes(XmlDocument xmlDoc, XmlNode styleNode, XmlNamespaceManager xmlnsmgr)
		{
			// A null style is accepted and nothing is changed.
			if(styleNode == null)
			{
				return;
			}

			Hashtable renamedResourceTable = new Hashtable();

			// Rename style resources, if they are in use
			foreach(XmlNode resourceNode in styleNode.SelectSingleNode("Resources").ChildNodes)
			{
				string resourceName = resourceNode.Attributes["name"].Value;

				XmlNode realResourceNode = xmlDoc.DocumentElement.SelectSingleNode(String.Format("Resources/pair[@name={0}]", XPathLiteral(resourceName)));
				if(realResourceNode != null)
				{
					string newResourceName = GetResourceName(xmlDoc, resourceName, false);
					if(newResourceName != resourceName)
					{
						resourceNode.Attributes["name"].Value = newResourceName;
						renamedResourceTable.Add(resourceName, newResourceName);
					}
				}
			}

			// Fix all the style mappings to the styles reference new resource names
			XmlNodeList styleMappingNodes = styleNode.SelectNodes("xsi:cascadingstyles/xsi:style/xsi:pair", xmlnsmgr);
			foreach(XmlNode mappingNode in styleMappingNodes)
			{
				if(renamedResourceTable.ContainsKey(mappingNode.Attributes["value"].Value))
				{
					mappingNode.Attributes["value"].Value = renamedResourceTable[mappingNode.Attributes["value"].Value].ToString();
				}
			}
		}

		/// <summary>
		/// Drops each pair from the document's Resources whose name also appears in
		/// Style/Resources. Both sections must exist.
		/// </summary>
		public static void RemoveRedundantStyles(XmlDocument xmlDoc)
		{
			XmlNode resourcesNode = xmlDoc.DocumentElement.SelectSingleNode("Resources");
			XmlNode styleResourcesNode = xmlDoc.DocumentElement.SelectSingleNode("Style/Resources");

			ArrayList redundantNodes = new ArrayList();
			XmlNode styleResourceNode;
			foreach(XmlNode resourceNode in resourcesNode.ChildNodes)
			{
				 styleResourceNode = styleResourcesNode.SelectSingleNode(String.Format("pair[@name={0}]", XPathLiteral(resourceNode.Attributes["name"].Value)));
				if(styleResourceNode != null)
				{
					redundantNodes.Add(resourceNode);
				}
			}

			// Nodes are removed in a second pass because removing from the live ChildNodes list
			// during the first loop would skip entries.
			foreach(XmlNode redundantNode in redundantNodes)
			{
				resourcesNode.RemoveChild(redundantNode);
			}
		}

		/// <summary>
		/// Writes a standalone style file. It starts from the template embedded in the entry
		/// assembly, copies in the current cascading styles, sets the style labels from the first
		/// content node's properties, and adds every resource those values or the default style
		/// refer to.
		/// </summary>
		public static void ExportStyle(XmlDocument sourceDoc, XmlNamespaceManager xmlnsmgr, string styleFileName)
		{	
			XmlDocument exportDoc = new XmlDocument();
			exportDoc.Load(Constants.ProgramAssembly.GetManifestResourceStream(Constants.styleTemplateResourceName));
			// The import is a deep copy, so the label changes below affect only the exported file,
			// not sourceDoc.
			XmlNode cascadingStyles = exportDoc.ImportNode(sourceDoc.DocumentElement.SelectSingleNode("Style").SelectSingleNode("xsi:cascadingstyles", xmlnsmgr), true);
			exportDoc.DocumentElement.AppendChild(cascadingStyles);

			// Fix up style label references to real objects
			string xpath = "Structure/Node/Nodes/Node";
			XmlNode curNode = sourceDoc.DocumentElement.SelectSingleNode(xpath);
			XmlNode exportResourcesNode = exportDoc.DocumentElement.SelectSingleNode("Resources");
			// Only properties set directly on the first content node are read; its descendants are
			// not visited.
			foreach (XmlNode propertyNode in curNode.SelectSingleNode("Properties").ChildNodes)
			{
				string propName = propertyNode.Attributes["Name"].Value;
				DataRow[] propRows = DataAccess.dsNodeSystem.Properties.Select(String.Format("PropertyName = '{0}'", propName));
				if(propRows.Length > 0)
				{
					DataRow propRow = propRows[0];
				
					// Only properties with a MappingStylePath take part. That path is an XPath
					// relative to cascadingstyles, evaluated with xmlnsmgr.
					if (propRow["MappingStylePath"] != System.DBNull.Value)
					{
						XmlNode styleLabelNode = cascadingStyles.SelectSingleNode(propRow["MappingStylePath"].ToString(), xmlnsmgr);
						string propValue = propertyNode.Attributes["value"].Value;
						styleLabelNode.Attributes["value"].Value = propValue;
				
						// For ControlTypeID 16, the property value is a resource name, so the
						// matching pair must go into the export as well.
						if (int.Parse(propRow["ControlTypeID"].ToString()) == 16)
						{
							// The leading // searches the whole source document, so the first pair
							// in document order with that name is taken, even if it sits in
							// Style/Resources.
							XmlNode realResNode = sourceDoc.DocumentElement.SelectSingleNode("Resources").SelectSingleNode(String.Format("//pair[@name={0}]", XPathLiteral(propValue)));
							
							// Need to make sure that the resource is being maintained
							// in the style resources as well as the source document resources
							string pathToStyleResources = String.Format("pair[@name={0}]", XPathLiteral(realResNode.Attributes["name"].Value));
							
							// A pair is added only when no pair of that name is already in the
							// export, so one resource used by several labels is written once.
							XmlNode currentStyleResourceNode = exportResourcesNode.SelectSingleNode(pathToStyleResources);
							if(currentStyleResourceNode == null)
							{
								// The resource doesn't currently exist in the target style resources
								exportResourcesNode.AppendChild(exportDoc.ImportNode(realResNode, true));
							}
						}
					}
				}
			}

			// Fix up all resources that the style is already referring to
			XmlNodeList styleResourceNodes = sourceDoc.DocumentElement.SelectSingleNode("Style/Resources").ChildNodes;
			// Second pass: a style resource is exported only if a pair in the style with id
			// "default" uses its name as a value.
			foreach(XmlNode styleResourceNode in styleResourceNodes)
			{
				string pathToStyleMapping = String.Format("xsi:style[@id='{0}']/xsi:pair[@value={1}]", "default", XPathLiteral(styleResourceNode.Attributes["name"].Value));
				string pathToStyleResources = String.Format("pair[@name={0}]", XPathLiteral(styleResourceNode.Attributes["name"].Value));
				
				XmlNode realStyleMappingNode = cascadingStyles.SelectSingleNode(pathToStyleMapping, xmlnsmgr);
				if(realStyleMappingNode != null)
				{
					// It's being used by the source file.
					// Need to copy them to target style resources, if they do not already exist
					XmlNode currentStyleResourceNode = exportResourcesNode.SelectSingleNode(pathToStyleResources);
					if(currentStyleResourceNode == null)
					{
						// The resource doesn't currently exist in the target style resources
						exportResourcesNode.AppendChild(exportDoc.ImportNode(styleResourceNode, true));
					}
				}
			}

			// Save overwrites any existing file at styleFileName.
			exportDoc.Save(styleFileName);
		}

		#endregion // Style Methods

		#region XML Loading

		/// <summary>
		/// Expects the tree node's Tag to hold the XmlNode that LoadNodes stored there.
		/// </summary>
		public static DataRow GetUsableRow(TreeNode curNode)
		{
			XmlNode curXmlNode = (XmlNode)curNode.Tag;
			return GetUsableRow(curXmlNode);
		}

		/// <summary>
		/// Gets the schema row for the node, following InheritParent upward, and sorts its allowed
		/// properties by the Inheritable flag. Passing true asks whether any property is
		/// non-inheritable, and false asks whether any is inheritable. A node type with no
		/// NodeProperties rows returns false either way.
		/// </summary>
		public static bool HasProperties(TreeNode curNode, bool checkIndividualProperties)
		{
			XmlNode curXmlNode = (XmlNode)curNode.Tag;
			string nodeName    = curXmlNode.Attributes["Type"].Value;
			DataRow currentRow = GetUsableRow(curXmlNode);
			DataRow[] propertyRows = DataAccess.dsNodeSystem.NodeProperties.Select("NodeID = " + currentRow["NodeID"]);
			
			bool hasIndividual = false;
			bool hasInheritable = false;

			DataRow propertyRow;
			foreach(DataRow row in propertyRows)
			{
				propertyRow = DataAccess.dsNodeSystem.Properties.Rows.Find(row["PropertyID"]);
				if((bool)propertyRow["Inheritable"])
				{
					hasInheritable = true;
				}
				else
				{
					hasIndividual = true;
				}
			}

			if(checkIndividualProperties)
			{
				return hasIndividual;
			}
			else
			{
				return hasInheritable;
			}
		}

		/// <summary>
		/// Finds the Nodes row whose NodeName equals the Type attribute; a missing row makes [0]
		/// throw. If that row has InheritParent set, it climbs through the Nodes container to the
		/// enclosing Node and repeats. So a node of type X that inherits, placed under a Y node,
		/// returns Y's row.
		/// </summary>
		public static DataRow GetUsableRow(XmlNode xmlNode)
		{
			string nodeName = xmlNode.Attributes["Type"].Value;

			DataRow nodeRow = DataAccess.dsNodeSystem.Nodes.Select(String.Format("NodeName = '{0}'", nodeName))[0];
			if((bool)nodeRow["InheritParent"])
			{
				// ParentNode.ParentNode skips the Nodes wrapper element to reach the owning Node.
				return GetUsableRow(xmlNode.ParentNode.ParentNode);
			}
			
			return nodeRow;
		}

		/// <summary>
		/// Nothing is added to xmlDoc here; the instruction is returned for the caller to place.
		/// </summary>
		public static XmlProcessingInstruction CreateXmlHeaderDirective(XmlDocument xmlDoc)
		{
			XmlProcessingInstruction xmlPi = xmlDoc.CreateProcessingInstruction("xml", null);
			XmlAttribute versionAttr = xmlDoc.CreateAttribute("version");
			versionAttr.Value = "1.0";
			XmlAttribute encodingAttr = xmlDoc.CreateAttribute("encoding");
			encodingAttr.Value = "UTF-8";
			XmlAttribute standAloneAttr = xmlDoc.CreateAttribute("standalone");
			standAloneAttr.Value = "no";

			xmlPi.Attributes.Append(versionAttr);
			xmlPi.Attributes.Append(encodingAttr);
			xmlPi.Attributes.Append(standAloneAttr);

			return xmlPi;
		}

		/// <summary>
		/// Shows the document in the tree starting at the first data node under the root
		/// Structure/Node, not at the root itself, and fills in every descendant recursively.
		/// </summary>
		public static void LoadNodesFromXmlDocument(TreeView tbTarget, XmlDocument xmlDoc)
		{
			XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
			TreeNode tNode = new TreeNode();
			tNode.Text = GetNodeName(xmlNode);

			DataRow nodeRow = DataAccess.dsNodeSystem.Nodes.Select(String.Format("NodeName = '{0}'", xmlNode.Attributes["Type"].Value))[0];
			// htNodeIcons is keyed by NodeID. A type with no entry keeps the tree's default image.
			object iconIndex = Constants.htNodeIcons[nodeRow["NodeID"]];
			if (iconIndex != null)
			{
				int index = int.Parse(iconIndex.ToString());
				tNode.ImageIndex = tNode.SelectedImageIndex = index;
			}

			// The Tag is what ties a tree node back to its XML element, and GetUsableRow and
			// HasProperties rely on it.
			tNode.Tag = xmlNode;

			tbTarget.Nodes.Add(tNode);

			foreach(XmlNode childNode in xmlNode.SelectSingleNode("Nodes").ChildNodes)
			{
				LoadNodes(tNode, childNode);
			}
		}

		public static void LoadNodes(TreeNode parentTreeNode, XmlNode childXmlNode)
		{
			LoadNodes(parentTreeNode, childXmlNode, -1);
		}

		/// <summary>
		/// An absIdx of -1 appends the child; any other value inserts it at that position among the
		/// parent's children. Only this top-level child uses the index; its descendants are always
		/// appended in XML order.
		/// </summary>
		public static void LoadNodes(TreeNode parentTreeNode, XmlNode childXmlNode, int absIdx)
		{
			TreeNode childTreeNode = new TreeNode();
			childTreeNode.Text = GetNodeName(childXmlNode);

			// The node's Type must match a NodeName row, or [0] throws.
			DataRow nodeRow = DataAccess.dsNodeSystem.Nodes.Select(String.Format("NodeName = '{0}'", childXmlNode.Attributes["Type"].Value))[0];
			object iconIndex = Constants.htNodeIcons[nodeRow["NodeID"]];
			if (iconIndex != null)
			{
				int index = int.Parse(iconIndex.ToString());
				childTreeNode.ImageIndex = childTreeNode.SelectedImageIndex = index;
			}

			childTreeNode.Tag = childXmlNode;

			if(absIdx == -1)
			{
				parentTreeNode.Nodes.Add(childTreeNode);
			}
			else
			{
				parentTreeNode.Nodes.Insert(absIdx, childTreeNode);
			}

			foreach(XmlNode node in childXmlNode.SelectSingleNode("Nodes").ChildNodes)
			{
				LoadNodes(childTreeNode, node);
			}
		}

		/// <summary>
		/// Gives the document a new random number N in the range 0 to int.MaxValue - 1. The root
		/// Structure/Node gets id "N", its first data node gets "N-1", and Settings/UniqueID gets
		/// N. For example, 48213 gives "48213" and "48213-1". Settings/NextID is left as it is.
		/// </summary>
		public static void SetUniqueID(XmlDocument xmlDoc)
		{
			Random rndGen = new Random();
			int uniqueID = rndGen.Next(int.MaxValue);
			
			XmlNode rootNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node");
			rootNode.Attributes["id"].Value = uniqueID.ToString();

			XmlNode rootDataNode = rootNode.SelectSingleNode("Nodes/Node");
			rootDataNode.Attributes["id"].Value = uniqueID.ToString() + "-1";

			xmlDoc.DocumentElement.SelectSingleNode("Settings/UniqueID").InnerText = uniqueID.ToString();
		}

		/// <summary>
		/// Hands out the next ID and advances the counter. For example, with UniqueID 48213 and
		/// NextID 7, it returns "48213-7" and stores 8. NextID text that is not an integer throws
		/// FormatException.
		/// </summary>
		public static string GetNewID(XmlDocument xmlDoc)
		{
			XmlNode nextIDNode = xmlDoc.DocumentElement.SelectSingleNode("Settings/NextID");
			int nextID = int.Parse(nextIDNode.InnerText);
			nextIDNode.InnerText = (nextID + 1).ToString();

			return xmlDoc.DocumentElement.SelectSingleNode("Settings/UniqueID").InnerText + "-" + nextID.ToString();
		}

		/// <summary>
		/// Brings the References of sourceDoc in line with a subtree node pasted into destDoc.
		/// Lookups search destDoc, so node should already be attached there. The return value lists
		/// the nodes left in sourceDoc that lost a property because of a cut.
		/// </summary>
		public static ArrayList UpdateReferences(XmlDocument sourceDoc, XmlDocument destDoc, XmlNode node, bool recreateIds, bool usingDifferentAssessments, bool isCut)
		{
			Hashtable idTable = new Hashtable();
			// idTable always maps old IDs to current ones; without recreation it is an identity
			// map, so later lookups work the same in both modes.
			if(recreateIds)
			{
				AssignNewIds(destDoc, node, idTable);
			}
			else
			{
				GetAllIds(destDoc, node, idTable);
			}

			// Note: importedRefNode and refNode are the same, unless recreatedIds is true
			XmlNode importedRefNode;
			object referencerNewID = null;
			object referencedNewID = null;

			XmlNode refsNode = sourceDoc.DocumentElement.SelectSingleNode("References");
			ArrayList newRefNodes = new ArrayList();

			ArrayList preservedRefs = new ArrayList();
			ArrayList preservedRefNodes = new ArrayList();

			foreach(XmlNode refNode in refsNode.ChildNodes)
			{
				// The IDs at this point will always have the old IDs
				string cachedReferencerID = refNode.Attributes[Constants.referencerID].Value;
				string cachedReferencedID = refNode.Attributes[Constants.referencedID].Value;
				// These flags say whether each end of the reference lies inside the copied
				// subtree.
				bool isReferencer = idTable.ContainsKey(cachedReferencerID);
				bool isReferenced = idTable.ContainsKey(cachedReferencedID);

				// With new IDs, the reference is copied so the one in sourceDoc keeps the old IDs.
				// ImportNode is used across documents and Clone within one. Without new IDs, the
				// source element itself is edited.
				if(recreateIds)
				{
					if(sourceDoc != destDoc)
					{
						importedRefNode = destDoc.ImportNode(refNode, true);
					}
					else
					{
						importedRefNode = refNode.Clone();
					}
				}
				else
				{
					importedRefNode = refNode;
				}
				
				if(isReferencer || isReferenced)
				{
					// At this point, the referencer's and the referenced node's IDs will be changed.
					if(recreateIds)
					{
						// Only ends inside the subtree are remapped. For example, with idTable
						// {"A-5":"B-12"} and a reference from, the referencer becomes
						// B-12, A-9 is kept, and referencedNewID stays null.
						referencerNewID = idTable[importedRefNode.Attributes[Constants.referencerID].Value];
						if(referencerNewID != null)
						{
							importedRefNode.Attributes[Constants.referencerID].Value = referencerNewID.ToString();
						}

						referencedNewID = idTable[importedRefNode.Attributes[Constants.referencedID].Value];
						if(referencedNewID != null)
						{
							importedRefNode.Attributes[Constants.referencedID].Value = referencedNewID.ToString();
						}
					}
					else
					{
						// Without recreation, the referenced ID is taken as is, so the property
						// body below is always refreshed.
						referencedNewID = importedRefNode.Attributes[Constants.referencedID].Value;
					}
					
					if(referencedNewID != null)
					{
						// If the reference is between assessments, the updating must be done when the 
						// assessments are saved. Otherwise, we can update the content now.
						DynamicContentType contentType = (DynamicContentType)Enum.Parse(typeof(DynamicContentType), importedRefNode.Attributes[Constants.contentType].Value, true);
						// The leading // makes both searches cover all of destDoc. referencedNode
						// may be null and is still passed on.
						XmlNode referencerNode = destDoc.DocumentElement.SelectSingleNode("Structure").SelectSingleNode(String.Format("//Node[@id = '{0}']/Properties/Property[@Name = '{1}']", importedRefNode.Attributes[Constants.referencerID].Value, importedRefNode.Attributes[Constants.propertyName].Value));
						XmlNode referencedNode = destDoc.DocumentElement.SelectSingleNode("Structure").SelectSingleNode(String.Format("//Node[@id = '{0}']", importedRefNode.Attributes[Constants.referencedID].Value));
						if(referencerNode != null)
						{
							importedRefNode.Attributes[Constants.currentChainID].Value = DynamicContent.UpdatePropertyBody(referencerNode, referencedNode, contentType, importedRefNode.Attributes[Constants.currentChainID].Value);
						}
					}

					// Within one assessment, a copied reference is queued for destDoc only when
					// IDs were recreated. Across assessments it is queued further down, and only
					// when both ends were copied.
					if(recreateIds && !usingDifferentAssessments)
					{
						newRefNodes.Add(importedRefNode);
					}
				}
				
				if(usingDifferentAssessments || isCut)
				{
					// If the reference is between two nodes in the copy,
					// the destination references collection will pick it up once it has been saved.
					// Otherwise, for a node using dynamic content, or holding Feedback or Score
					// expressions and whose referenced object was not copied,
					// we have to remove the expression from the referencer.
					if(isReferencer || isReferenced)
					{
						XmlNode actualReferencerNode = null;
						if(idTable[cachedReferencerID] != null)
						{
							string newReferencerID = idTable[cachedReferencerID].ToString();
							// The copied end is found by its new ID, either as node itself or as a
							// descendant under its Nodes list. It stays null when that end was
							// outside the copy.
							actualReferencerNode = node.Attributes["id"].Value == newReferencerID ? node : node.SelectSingleNode(String.Format("Nodes//Node[@id = '{0}']", newReferencerID));
						}
						XmlNode actualReferencedNode = null;
						if(idTable[cachedReferencedID] != null)
						{
							string newReferencedID = idTable[cachedReferencedID].ToString();
							actualReferencedNode = node.Attributes["id"].Value == newReferencedID ? node : node.SelectSingleNode(String.Format("Nodes//Node[@id = '{0}']", newReferencedID));
						}
						DynamicContentType contentType = (DynamicContentType)Enum.Parse(typeof(DynamicContentType), importedRefNode.Attributes[Constants.contentType].Value);
						if(actualReferencerNode != null && actualReferencedNode != null)
						{
							if(usingDifferentAssessments)
							{
								newRefNodes.Add(importedRefNode);
							}
						}
						else if(usingDifferentAssessments || contentType == DynamicContentType.LocalScores || contentType == DynamicContentType.LocalFeedbacks)
						{
							// The property to remove is in destDoc when the referencer was copied.
							// When the referencer stayed behind in a cut, it is in sourceDoc. In
							// any other case nothing is removed.
							XmlDocument originalDoc = null;
							if(actualReferencerNode != null)
							{
								originalDoc = destDoc;
							}
							else if(isCut)
							{
								originalDoc = sourceDoc;
							}
							// In destDoc across assessments the referencer already has its new ID,
							// so that is the one searched for; otherwise the old ID still applies.
							string originalNodeID = (originalDoc == destDoc && usingDifferentAssessments) ? idTable[cachedReferencerID].ToString() : cachedReferencerID;
							if(originalDoc != null)
							{
								XmlNode originalReferencerNode = originalDoc.DocumentElement.SelectSingleNode("Structure").SelectSingleNode(String.Format("//Node[@id = '{0}']", originalNodeID));
								if(originalReferencerNode != null)
								{
									XmlNode originalExpressionNode = originalReferencerNode.SelectSingleNode(String.Format("Properties/Property[@Name = '{0}']", importedRefNode.Attributes[Constants.propertyName].Value));
									// remove the 'bad' feedback or expression
									if(originalExpressionNode != null)
									{
										originalExpressionNode.ParentNode.RemoveChild(originalExpressionNode);
									}
									
									// When the property is removed in sourceDoc, the reference is
									// also dropped from sourceDoc, and the affected node is
									// returned to the caller.
									if(originalDoc == sourceDoc)
									{
										preservedRefs.Add(refNode);
										preservedRefNodes.Add(originalReferencerNode);
									}
								}
							}
						}
					}
				}
			}

			// New references are attached only after the loop. When sourceDoc and destDoc are the
			// same, appending during the loop would add to the very list being iterated.
			foreach(XmlNode refNode in newRefNodes)
			{
				destDoc.DocumentElement.SelectSingleNode("References").AppendChild(refNode);
			}

			// Removal is also deferred, because removing entries from refsNode.ChildNodes while
			// iterating it would skip some.
			foreach(XmlNode refNode in preservedRefs)
			{
				sourceDoc.DocumentElement.SelectSingleNode("References").RemoveChild(refNode);
			}

			return preservedRefNodes;
		}

		/// <summary>
		/// Starts a fresh name map, so each resource is copied at most once per call.
		/// </summary>
		public static void CopyRequiredResources(XmlDocument sourceDoc, XmlDocument destDoc, XmlNode node)
		{
			CopyRequiredResources(sourceDoc, destDoc, node, new Hashtable());
		}

		/// <summary>
		/// Walks node and all its descendants. Any property whose ControlTypeID is 16 or 38 holds a
		/// resource name, and that resource is copied into destDoc. nameMapping is shared across
		/// the recursion, mapping each source name to the name used in destDoc.
		/// </summary>
		public static void CopyRequiredResources(XmlDocument sourceDoc, XmlDocument destDoc, XmlNode node, Hashtable nameMapping)
		{
			DataRow[] propRows;
			foreach(XmlNode propertyNode in node.SelectSingleNode("Properties").ChildNodes)
			{
				propRows = DataAccess.dsNodeSystem.Properties.Select(String.Format("PropertyName = '{0}'", propertyNode.Attributes["Name"].Value));
				if(propRows != null && propRows.Length > 0)
				{
					if(propRows[0]["ControlTypeID"].ToString() == "16" || propRows[0]["ControlTypeID"].ToString() == "38")
					{
						CopyRequiredResource(sourceDoc, destDoc, node, propertyNode, propertyNode.Attributes["value"].Value, nameMapping);
					}
				}
			}

			foreach(XmlNode childNode in node.SelectSingleNode("Nodes").ChildNodes)
			{
				CopyRequiredResources(sourceDoc, destDoc, childNode, nameMapping);
			}
		}

		public static void CopyRequiredResource(XmlDocument sourceDoc, XmlDocument destDoc, XmlNode node, XmlNode property, string resourceName, Hashtable nameMapping)
		{
			// A name already in nameMapping was copied earlier in this walk, so only the property
			// is pointed at the name it got.
			if(nameMapping[resourceName] != null)
			{
				// It's already been copied over
				property.Attributes["value"].Value = nameMapping[resourceName].ToString();
				return;
			}

			// find in from either the assessment section, or if not there, the style section
			XmlNode realResNode = sourceDoc.DocumentElement.SelectSingleNode(String.Format("Resources/pair[@name={0}]", XPathLiteral(resourceName)));
			if(realResNode == null)
			{
				realResNode = sourceDoc.DocumentElement.SelectSingleNode(String.Format("Style/Resources/pair[@name={0}]", XPathLiteral(resourceName)));
			}

			// searchStyles is true, so a clash with either destDoc's Resources or its
			// Style/Resources forces a new name. That means destDoc must have a Style element. For
			// example, if "img.png" is taken, the result is "img-001.png".
			string newResourceName = GetResourceName(destDoc, resourceName, true);
			XmlNode realResNodeImported = destDoc.ImportNode(realResNode, true);
			if(resourceName != newResourceName)
			{
				realResNodeImported.Attributes["name"].Value = newResourceName;
			}

			nameMapping.Add(resourceName, newResourceName);

			destDoc.DocumentElement.SelectSingleNode("Resources").AppendChild(realResNodeImported);
			// The property in the copied subtree is pointed at whatever name the pair got in
			// destDoc.
			property.Attributes["value"].Value = newResourceName;
		}

		/// <summary>
		/// Assigns fresh IDs from xmlDoc's counter, depth first with each parent before its
		/// children. Old-to-new pairs go into idTable when it is not null. A repeated old ID makes
		/// Hashtable.Add throw.
		/// </summary>
		public static void AssignNewIds(XmlDocument xmlDoc, XmlNode node, Hashtable idTable)
		{
			string oldID = node.Attributes["id"].Value;
			node.Attributes["id"].Value = GetNewID(xmlDoc);
			if(idTable != null)
			{
				idTable.Add(oldID, node.Attributes["id"].Value);
			}

			// ChildNodes[0] is expected to be the Nodes wrapper, which CreateNewNode puts first.
			foreach(XmlNode childNode in node.ChildNodes[0].ChildNodes)
			{
				AssignNewIds(xmlDoc, childNode, idTable);
			}
		}

		/// <summary>
		/// Records every ID in the subtree as mapping to itself, so UpdateReferences can handle the
		/// no-renumbering case like the renumbering one.
		/// </summary>
		public static void GetAllIds(XmlDocument xmlDoc, XmlNode node, Hashtable idTable)
		{
			idTable.Add(node.Attributes["id"].Value, node.Attributes["id"].Value);

			foreach(XmlNode childNode in node.ChildNodes[0].ChildNodes)
			{
				GetAllIds(xmlDoc, childNode, idTable);
			}
		}

		/// <summary>
		/// Removes all the references for node curXmlNode and its children
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="curXmlNode"></param>
		public static void RemoveReferences(XmlDocument xmlDoc, XmlNode curXmlNode)
		{
			// Selects every Reference in which this node is either the referencer or the
			// referenced end.
			XmlNodeList refs = xmlDoc.DocumentElement.SelectNodes(String.Format("References/Reference[@{0}='{2}' or @{1}='{2}']", Constants.referencerID, Constants.referencedID, curXmlNode.Attributes["id"].Value));
			string referencerID;
			XmlNode referencerNode;
			XmlNode expressionNode;
			foreach(XmlNode refNode in refs)
			{
				referencerID = refNode.Attributes[Constants.referencerID].Value;
				// The referencer may be anywhere in the document. Its property named in the
				// reference is deleted along with the reference.
				referencerNode = xmlDoc.DocumentElement.SelectSingleNode(String.Format("//Node[@id = '{0}']", referencerID));
				expressionNode = referencerNode.SelectSingleNode(String.Format("Properties/Property[@Name = '{0}']", refNode.Attributes[Constants.propertyName].Value));
					
				if(expressionNode != null)
				{
					referencerNode.SelectSingleNode("Properties").RemoveChild(expressionNode);
				}
				
				xmlDoc.DocumentElement.SelectSingleNode("References").RemoveChild(refNode);
			}

			foreach(XmlNode childNode in curXmlNode.ChildNodes[0].ChildNodes)
			{
				RemoveReferences(xmlDoc, childNode);
			}
		}

		#endregion // XML Loading

		#region Node Family Validation

		/// <summary>
		/// A maxNodeCount of zero or less means no limit. For example, with a limit of 3, two
		/// existing children of that type give true and three give false.
		/// </summary>
		public static bool CanAddChildNode(XmlNode parentNode, string nodeType, int maxNodeCount)
		{
			if(maxNodeCount > 0)
			{
				int currentCount = NodeShared.GetCount(parentNode, nodeType);

				if(currentCount >= maxNodeCount)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Counts only direct children of that Type in the Nodes list, not deeper descendants.
		/// </summary>
		public static int GetCount(XmlNode parentNode, string nodeType)
		{
			XmlNodeList relativeNodes = parentNode.SelectNodes(String.Format("Nodes/Node[@Type = '{0}']", nodeType));
			return relativeNodes.Count;
		}

		/// <summary>
		/// Decides whether sourceNode may become a child of destNode. The NodeFamilies table must
		/// allow the destination's usable type as a parent of the source NID, and the current count
		/// must stay under MaxNodeCount plus tolerance. For example, MaxNodeCount 2 with tolerance
		/// 1 allows up to 3 existing siblings before this returns false.
		/// </summary>
		public static bool CanAddChildNode(XmlNode sourceNode, XmlNode destNode, int tolerance)
		{
			DataRow destRow = NodeShared.GetUsableRow(destNode);
			string strType = sourceNode.Attributes["Type"].Value;

            // For a source type with InheritParent set, every descendant must also be allowed
            // directly under the destination type.
            DataRow dr = DataAccess.dsNodeSystem.Nodes.Rows.Find(sourceNode.Attributes["NID"].Value);
            if (Boolean.Parse(dr["InheritParent"].ToString()))
            {
                bool allowed = CheckAllSiblings(sourceNode, destRow);
                
                if (!allowed) return allowed;
            }

			// No NodeFamilies row for the pair means the placement is not allowed at all.
			DataRow[] nodeFamilyRows = DataAccess.dsNodeSystem.NodeFamilies.Select(String.Format("ParentNodeID = {0} and ChildNodeID = {1}", destRow["NodeID"].ToString(), sourceNode.Attributes["NID"].Value));
			if (nodeFamilyRows.Length < 1)
			{
				// unexpected combination
				return false;
			}

			int intMaxNodeCount = int.Parse(nodeFamilyRows[0]["MaxNodeCount"].ToString());
			return NodeShared.CanAddChildNode(destNode, strType, intMaxNodeCount+tolerance);
		}

        /// <summary>
        /// Checks every descendant of sourceNode against parentRow in NodeFamilies and returns
        /// false at the first one not allowed. It does not descend below children whose NID is 8 or
        /// 10.
        /// </summary>
        public static bool CheckAllSiblings(XmlNode sourceNode, DataRow parentRow)
        {
            foreach(XmlNode n in sourceNode.ChildNodes[0].ChildNodes)
            {
                DataRow[] nodeFamilyRows = DataAccess.dsNodeSystem.NodeFamilies.Select(String.Format("ParentNodeID = {0} and ChildNodeID = {1}", parentRow["NodeID"].ToString(), n.Attributes["NID"].Value));
                if (nodeFamilyRows.Length < 1)
                {
                    return false;
                }
                if (n.Attributes["NID"].Value != "8" && n.Attributes["NID"].Value != "10" && !CheckAllSiblings(n, parentRow))
                    return false;

            }
            return true;
        }

		/// <summary>
		/// Returns curNode when its NID is below 3 or equals nid. Otherwise it climbs two levels at
		/// a time, through each Nodes container, until it reaches an ancestor whose NID equals nid.
		/// </summary>
		public static XmlNode GetParentNode(XmlNode curNode, string nid)
		{
			if(int.Parse(curNode.Attributes["NID"].Value) < 3)
			{
				// The root node
				return curNode;
			}
			else if(curNode.Attributes["NID"].Value == nid)
			{
				// We're already at the node we're searching for
				return curNode;
			}
			else
			{
				// Search for the parent node while traversing up the tree
				XmlNode parentNode = curNode;
				while(parentNode != null)
				{
					// Get the node's "container"
					parentNode = parentNode.ParentNode.ParentNode;

					if(parentNode.Attributes["NID"].Value == nid)
					{
						break;
					}
				}

				return parentNode;
			}
		}

		/// <summary>
		/// Returns the ancestor sitting directly below the node whose NID is "1". For example, from
		/// B in root(1) &gt; A &gt; B, the result is A. A node with NID "1" returns itself.
		/// </summary>
		public static XmlNode GetMostParentNode(XmlNode curNode)
		{
			// A null node, or one with no grandparent, is returned unchanged.
			if(curNode == null || curNode.ParentNode.ParentNode == null)
			{
				return curNode;
			}

			XmlNode returnNode = curNode;
			XmlNode parentNode = curNode;
			while(parentNode.Attributes["NID"].Value != "1")	// parent node
			{
				returnNode = parentNode;
				parentNode = parentNode.ParentNode.ParentNode;	// must go through node container
			}
			return returnNode;
		}
		#endregion // Node Family Validation

		#region Global Name Util

		public static string GetNodeName(XmlNode xmlNode)
		{
			return GetNodeName(xmlNode, true);
		}

		/// <summary>
		/// Uses the name from Utilities when there is one. With includeDynamicContent it appends
		/// Constants.textDel and the dynamic-content default name, unless that name is empty. When
		/// Utilities has no name, it falls back to the raw Type attribute.
		/// </summary>
		public static string GetNodeName(XmlNode xmlNode, bool includeDynamicContent)
		{
			string nodeName = Utilities.GetNodeName(xmlNode);
			if (nodeName != null)
			{
				if (includeDynamicContent)
				{
					string extraTxt = DynamicContent.GetDefaultName(xmlNode, null, null);
					return nodeName + (extraTxt.Length > 0 ? Constants.textDel + extraTxt : "");
				}
				else
				{
					return nodeName;
				}
			}
			else
			{
				return xmlNode.Attributes["Type"].Value;
			}
		}

		/// <summary>
		/// Looks up the name by NodeID through Utilities and falls back to the NodeName column.
		/// </summary>
		public static string GetNodeName(DataRow nodeRow)
		{
			string nodeName = Utilities.GetNodeName(nodeRow["NodeID"].ToString());
			if (nodeName != null)
			{
				return nodeName;
			}
			else
			{
				return nodeRow["NodeName"].ToString();
			}
		}

		#endregion // Global Name Util

		#region Resources

		/// <summary>
		/// The property value is taken as a resource name and looked up in Resources, then in
		/// Style/Resources. Here path is the full target file path, not a folder.
		/// </summary>
		public static void ExtractResourceFromProperty(XmlNode propertyNode, string path)
		{
			XmlDocument xmlDoc = propertyNode.OwnerDocument;
			XmlNode resNode = xmlDoc.DocumentElement.SelectSingleNode("Resources").SelectSingleNode(String.Format("pair[@name={0}]", XPathLiteral(propertyNode.Attributes["value"].Value)));
			if (resNode == null)
			{
				// If not found in eXe, then try the Style
				resNode = xmlDoc.DocumentElement.SelectSingleNode("Style/Resources").SelectSingleNode(String.Format("pair[@name={0}]", XPathLiteral(propertyNode.Attributes["value"].Value)));
			}
			
			ExtractResource(resNode, path);
		}

		/// <summary>
		/// Here path is a folder prefix joined directly to the name, so it needs a trailing
		/// separator. For example, "out\" plus "a.swf" gives "out\a.swf". Null or empty names write
		/// nothing.
		/// </summary>
		public static void ExtractResource(string fileName, XmlDocument xmlDoc, string path)
		{
			if(fileName == null || fileName.Length < 1)
			{
				return;
			}

			// Resource names are plain file names; anything carrying a folder or drive part is not written
			if(Path.GetFileName(fileName) != fileName || fileName == "." || fileName == "..")
			{
				return;
			}

			XmlNode resNode = xmlDoc.DocumentElement.SelectSingleNode("Resources").SelectSingleNode(String.Format("pair[@name={0}]", XPathLiteral(fileName)));
			if(resNode == null)
			{
				// Search in the style section
				resNode = xmlDoc.DocumentElement.SelectSingleNode("Style/Resources").SelectSingleNode(String.Format("pair[@name={0}]", XPathLiteral(fileName)));
			}
			
			ExtractResource(resNode, path + fileName);
		}

		/// <summary>
		/// Decodes the resource's base64 and writes the bytes to path, creating the file or
		/// truncating an existing one.
		/// </summary>
		public static void ExtractResource(XmlNode resNode, string path)
		{
			//Get the Base64 string value
			string value = resNode.Attributes["value"].Value;

			//Convert the Base64 string into a byte stream
			byte[] baValue = Convert.FromBase64String(value);

			// Create the file stream to the specified location
			System.IO.Stream st = System.IO.File.Open(path, FileMode.Create, FileAccess.Write);

			//Use a binary writer to write the byte[] to the file.
			BinaryWriter br = new BinaryWriter(st);
			br.Write(baValue);

			//Commit the writes and tidy up
			st.Close();
			br.Close();
		}

		/// <summary>
		/// Writes the media files used by Flash, Audio and Video nodes into path. Nodes whose
		/// property row 337 evaluates to true are skipped. For the rest, the resource name comes
		/// from the property row mapped to their type.
		/// </summary>
		public static void ExtractNonEmbededResources(XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, string path)
		{
			XmlNode styleNode = xmlDoc.DocumentElement.SelectSingleNode("Style");

			string[] typeNames = new string[]{"FlashNode", "AudioNode", "VideoNode"};
			int[] contentNodeIDs = new int[]{123, 274, 279};
			Hashtable propMap = new Hashtable();
			propMap.Add(typeNames[0], contentNodeIDs[0]);
			propMap.Add(typeNames[1], contentNodeIDs[1]);	
			propMap.Add(typeNames[2], contentNodeIDs[2]);
			
			// The leading // makes this search cover every Node in the document, not only those
			// under the first data node.
			XmlNodeList nodes = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node").SelectNodes(String.Format("//Node[@Type='{0}' or @Type='{1}' or @Type='{2}']", typeNames[0], typeNames[1], typeNames[2]));
			foreach(XmlNode node in nodes)
			{
				if(node.Attributes["Type"].Value == typeNames[0] || node.Attributes["Type"].Value == typeNames[2] || node.Attributes["Type"].Value == typeNames[1])
				{
					DataRow linkRow = DataAccess.dsNodeSystem.Properties.Rows.Find(337);
					string strLinked = PropertyShared.GetValue(node, styleNode, linkRow, xmlnsmgr, null, false);
					// bool.Parse accepts only "true" or "false" in any case, and any other value
					// throws.
					if (bool.Parse(strLinked))
					{
						// Don't extract linked resources
						continue;
					}
				}

				DataRow propRow = DataAccess.dsNodeSystem.Properties.Rows.Find(propMap[node.Attributes["Type"].Value]);
				string resourceName = PropertyShared.GetValue(node, styleNode, propRow, xmlnsmgr, null, false);
				// A node whose resource name resolves empty is skipped by ExtractResource, and
				// nothing is written.
				ExtractResource(resourceName, xmlDoc, path);
			}
		}

		/// <summary>
		/// Returns fileName unchanged if it is free. Otherwise it inserts "-NNN" before the last
		/// dot and counts up until a name is free. For example, if "photo.jpg" and "photo-001.jpg"
		/// are taken, the result is "photo-002.jpg". A taken name with no dot gets the number at
		/// its end.
		/// </summary>
		public static string GetResourceName(XmlDocument xmlDoc, string fileName, bool searchStyles)
		{
			if(!NodeShared.IsReservedName(xmlDoc, fileName, searchStyles))
			{
				return fileName;
			}
			
			int resourceNameCounter = 1;
			string rootFileName = fileName.LastIndexOf(".") < 0 ? fileName : fileName.Substring(0, fileName.LastIndexOf("."));
			string extension = fileName.LastIndexOf(".") < 0 ? "" : fileName.Substring(fileName.LastIndexOf("."));

			string newName;
			do
			{
				newName = rootFileName + "-" + NodeShared.GetStringFromNumber(resourceNameCounter, 3) + extension;
				resourceNameCounter++;
			}while(NodeShared.IsReservedName(xmlDoc, newName, searchStyles));

			return newName;
		}

		/// <summary>
		/// Left-pads with zeros up to digitCount and never truncates. For example, (7, 3) gives
		/// "007" and (1234, 3) gives "1234".
		/// </summary>
		private static string GetStringFromNumber(int number, int digitCount)
		{
			string retVal = number.ToString();

			for(; retVal.Length < digitCount; retVal = retVal.Insert(0, "0"));

			return retVal;
		}

		/// <summary>
		/// The text as one XPath string literal, whatever quotes it holds. For example, it's.png
		/// gives concat('', 'it', "'", 's.png').
		/// </summary>
		internal static string XPathLiteral(string text)
		{
			return "concat('', '" + text.Replace("'", "', \"'\", '") + "')";
		}

		/// <summary>
		/// True when a pair with this name exists in Resources, or in Style/Resources when
		/// searchStyles is set. The style check needs a Style element to be present.
		/// </summary>
		public static bool IsReservedName(XmlDocument xmlDoc, string name, bool searchStyles)
		{
			bool existsLocally = (xmlDoc.DocumentElement.SelectSingleNode("Resources").SelectSingleNode(String.Format("pair[@name={0}]", XPathLiteral(name))) != null);
			bool existsInStyle = false;
			
			if(searchStyles)
			{
				existsInStyle = (xmlDoc.DocumentElement.SelectSingleNode("Style").SelectSingleNode(String.Format("Resources/pair[@name={0}]", XPathLiteral(name))) != null);
			}

			if(existsLocally || existsInStyle)
			{
				return true;
			}

			return false;
		}

		#endregion // Resources

		#region Properties

		/// <summary>
		/// Seeds a new node with default values. For every non-inheritable property allowed for its
		/// NID, each child property in PropertyFamilies that has a non-empty InitialValue is added
		/// as a Property element. Existing properties are not checked, so calling this twice adds
		/// duplicates.
		/// </summary>
		public static void AddIndividualPropertiesInitialValues(XmlNode xmlNode)
		{
			DataRow[] validPropRows = DataAccess.dsNodeSystem.NodeProperties.Select(String.Format("NodeID = {0}", xmlNode.Attributes["NID"].Value));
			DataRow validPropRow;
			DataRow subPropRow;
			DataRow[] propFamilyRows;
			
			foreach(DataRow row in validPropRows)
			{
				validPropRow = DataAccess.dsNodeSystem.Properties.Rows.Find(row["PropertyID"]);

				if(!(bool)validPropRow["Inheritable"])
				{
					propFamilyRows = DataAccess.dsNodeSystem.PropertyFamilies.Select(String.Format("ParentPropertyID = {0}", row["PropertyID"].ToString()));
					foreach(DataRow pfRow in propFamilyRows)
					{
						subPropRow = DataAccess.dsNodeSystem.Properties.Rows.Find(pfRow["ChildPropertyID"]);
						if(subPropRow["InitialValue"] != System.DBNull.Value && subPropRow["InitialValue"].ToString().Length > 0
							&& xmlNode.SelectSingleNode(String.Format("Properties/Property[@Name='{0}']", subPropRow["PropertyName"])) == null)
						{
							XmlNode newPropNode = PropertyShared.CreatePropertyNode(xmlNode.OwnerDocument, subPropRow["PropertyName"].ToString());
							newPropNode.Attributes["value"].Value = subPropRow["InitialValue"].ToString();
							xmlNode.SelectSingleNode("Properties").AppendChild(newPropNode);
						}
					}
				}
			}
		}
		#endregion // Properties
	}
}
