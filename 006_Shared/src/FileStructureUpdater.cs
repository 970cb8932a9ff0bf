/*
 * Brings a loaded project's XML up to the current layout in three passes, chosen by a flags value.
 * One pass rewrites score chain IDs in references and in the properties that hold them. One swaps
 * fonts that are not installed for fonts the user picks. One deletes references whose two nodes
 * are not both found. RequiresUpdate reports whether the score marker under the settings node is
 * missing, and UpdateScoreReference adds that marker, so callers check first because a second run
 * would append the score name again. The font pass shares one hashtable across all checks, so each
 * missing font is asked about only once.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

using Shared.DAL;
using Shared.Dynamics;
using Shared.Controls;

namespace Shared
{
	public class FileStructureUpdater
	{
		private IDocument doc;
		private StructureUpdateType updateType;

		public FileStructureUpdater(IDocument doc, StructureUpdateType updateType)
		{
			this.doc = doc;
			this.updateType = updateType;
		}

		/// <summary>
		/// Checks only the score-reference marker, not fonts or references.
		/// </summary>
		public bool RequiresUpdate()
		{
			XmlNode node =  doc.XmlDocument.DocumentElement.SelectSingleNode(
							string.Format("{0}/{1}/{2}", 
							Constants.settingsNodeName, 
							Constants.structureUpdatesNodeName,
							Constants.scoreRefNodeName));

			return node == null;
		}

		public bool UpdateFileStructure(StructureUpdateType updateType)
		{
			this.updateType = updateType;
			return UpdateFileStructure();
		}

		/// <summary>
		/// Only the exact All value runs every pass, in order, stopping at the first that returns
		/// false. Any other combination runs only the first matching flag in the order
		/// ScoreReference, Font, References, so Font|References runs just the font pass. With no
		/// flag set, nothing runs and the result is true.
		/// </summary>
		public bool UpdateFileStructure()
		{
			if(updateType == StructureUpdateType.All)
				return(UpdateScoreReference() && AddFontElement() && CheckReferences());
			else if((updateType & StructureUpdateType.ScoreReference) == StructureUpdateType.ScoreReference)
				return UpdateScoreReference();
			else if((updateType & StructureUpdateType.Font) == StructureUpdateType.Font)
				return AddFontElement();
			else if((updateType & StructureUpdateType.References) == StructureUpdateType.References)
				return CheckReferences();

			return true;
		}
        
		private bool CheckReferences()
		{
			XmlNode references = doc.XmlDocument.DocumentElement.SelectSingleNode(
									"References");
			
			ArrayList referencesList = new ArrayList();

			string referencerid, referencedid;
			XmlNodeList list;

			foreach(XmlNode node in references.ChildNodes)
			{
				referencerid = node.Attributes[Constants.referencerID].Value;
				referencedid = node.Attributes[Constants.referencedID].Value;
				// An XPath starting with // searches from the document root, not just below the
				// Structure node.
				list = doc.XmlDocument.DocumentElement.SelectSingleNode(
					"Structure").SelectNodes(
					string.Format("//Node[@id = '{0}' or @id = '{1}']", referencerid, referencedid));				

				// Exactly two matches are required. A reference to itself finds one node, and a
				// repeated id can find three, so both count as broken and are removed.
				if(list.Count != 2)
					referencesList.Add(node);
			}

			// Nodes are removed after the loop because removing them while enumerating ChildNodes
			// would upset the iteration. The method returns false whenever anything was removed.
			if(referencesList.Count > 0)
			{
				foreach(XmlNode refnode in referencesList)
				{
					refnode.ParentNode.RemoveChild(refnode);
				}

				return false;
			}
			return true;
		}

		private bool UpdateScoreReference()
		{
			//This function should only be called once (before the revsion to the file structure is saved)
			XmlNodeList refList = doc.XmlDocument.DocumentElement.SelectNodes(
										string.Format("References/Reference[@{0}='{1}' or @{0}='{2}']", 
										Constants.contentType, 
										DynamicContentType.ScoresWithAggregation, 
										DynamicContentType.ScoresOnly));
			
			string currScoreChainID;
			string newScoreChainID;
			XmlNode refProp, refedNode;

			foreach(XmlNode reference in refList)
			{
				refProp = doc.XmlDocument.DocumentElement.SelectSingleNode(
									"Structure").SelectSingleNode(
									string.Format("//Node[@id = '{0}']/Properties/Property[@Name = '{1}']", 
									reference.Attributes[Constants.referencerID].Value,
									reference.Attributes[Constants.propertyName].Value));

				refedNode = doc.XmlDocument.DocumentElement.SelectSingleNode(
					"Structure").SelectSingleNode(
					string.Format("//Node[@id = '{0}']",
					reference.Attributes[Constants.referencedID].Value));

				// The new chain ID is the old ID with the referenced node's score name appended.
				// Every occurrence of the old ID in the property value is replaced, so a value
				// holding it twice changes twice. A reference whose referenced node is gone is left
				// for the references pass to remove.
				if(refProp != null && refedNode != null)
				{
					currScoreChainID = reference.Attributes[Constants.currentChainID].Value;
					newScoreChainID = currScoreChainID + DynamicContent.GetScoreName("", refedNode.Attributes["id"].Value);

					reference.Attributes[Constants.currentChainID].Value = newScoreChainID;
					refProp.Attributes["value"].Value = refProp.Attributes["value"].Value.Replace(
						currScoreChainID, 
						newScoreChainID);
				}
			}

			//Insert structure updates if node doesn't exist

			if(doc.XmlDocument.DocumentElement.SelectSingleNode(string.Format("{0}/{1}", 
				 Constants.settingsNodeName, 
				 Constants.structureUpdatesNodeName)) == null)
			{
				// The container has to exist before the marker is appended to it below.
				doc.XmlDocument.DocumentElement.SelectSingleNode(Constants.settingsNodeName).AppendChild(
					doc.XmlDocument.CreateElement(Constants.structureUpdatesNodeName));
			}

			if(doc.XmlDocument.DocumentElement.SelectSingleNode(string.Format("{0}/{1}/{2}", 
				Constants.settingsNodeName, 
				Constants.structureUpdatesNodeName,
				Constants.scoreRefNodeName)) == null)
			{
				XmlNode scoreRefNode = doc.XmlDocument.CreateElement(Constants.scoreRefNodeName);
				scoreRefNode.InnerText = "true";

				doc.XmlDocument.DocumentElement.SelectSingleNode(string.Format("{0}/{1}", 
					Constants.settingsNodeName
					, Constants.structureUpdatesNodeName)).AppendChild(scoreRefNode);
				
			}

			// Set even when no references matched, because the marker itself changes the document.
			doc.HasChanges = true;
			
			return true;
		}

		private bool AddFontElement()
		{
			Hashtable htFontMapping = new Hashtable();

			XmlNode styleNode = doc.XmlDocument.DocumentElement.SelectSingleNode("Style");
			XmlNodeList typefaceList  = styleNode.SelectNodes("xsi:cascadingstyles/xsi:style/xsi:pair", 
				doc.StylesNamespaceManager);
									
			string pathToFind;
			DataRow[] entries;
			XmlNodeList nodeList;
			DataRow[] dataRows;

			foreach(XmlNode node in typefaceList)
			{
				// Single quotes are doubled so the path stays one string literal in the
				// DataTable.Select filter.
				pathToFind = string.Format(Constants.propertyXPath, 
					"default",
					node.Attributes["name"].Value).Replace("'", "''");
										
				entries = DataAccess.dsNodeSystem.Properties.Select(
					string.Format("MappingStylePath = '{0}'",pathToFind));

				// Only style pairs whose mapped property has ControlTypeID "8" are treated as
				// fonts. A cancelled replacement stops the whole pass, but replacements already
				// written stay in the document.
				if((entries != null && entries.Length > 0 && entries[0]["ControlTypeID"].ToString() == "8") &&
					!CheckFont(node, htFontMapping))
				{
					return false;
				}
			}

			nodeList = doc.XmlDocument.DocumentElement.SelectSingleNode(
				"Structure").SelectNodes("//Property");

			// This second scan applies the same font check to properties in the structure, matched
			// by property name.
			foreach(XmlNode node in nodeList)
			{
				dataRows = DataAccess.dsNodeSystem.Properties.Select(
					string.Format("PropertyName = '{0}'",
					node.Attributes["Name"].Value.Replace("'", "''")));

				if((dataRows != null && dataRows.Length > 0 && dataRows[0]["ControlTypeID"].ToString() == "8")
					&& !CheckFont(node, htFontMapping))
				{
					return false; 
				}
			}

			return true;
		}

		private bool CheckFont(XmlNode node, Hashtable htFontMapping)
		{
			string fontName = node.Attributes["value"].Value;
			
			// Installed fonts are never added to the map, so they are checked again each time they
			// appear.
			if(htFontMapping[fontName] == null)
			{
				//Check if the font in the project is available on the computer

				try{
					// The FontFamily constructor throws ArgumentException when no installed family
					// has this name; under Mono it gives the nearest installed family instead.
					using(FontFamily goodFont = new FontFamily(fontName))
						if(string.Compare(goodFont.Name, fontName, true) == 0)
							return true;
				}catch(ArgumentException)
				{
					/*If font not available, ask the user for a replacement. A common
					 * scenario is when a wanted font is not locally installed*/
				}

				MessageBox.Show("A required font: " + fontName + " was not available. " +
								"Please choose a replacement font.", 
								"Font Not Available", MessageBoxButtons.OK, MessageBoxIcon.Information);
				
				FontForm fontForm = new FontForm();

				if(fontForm.ShowDialog() == DialogResult.OK)
				{
					string mappedFontName = fontForm.FontFamilyName;

					// The choice is recorded so later nodes with the same font take the else
					// branch without asking again.
					htFontMapping.Add(fontName, mappedFontName);
					node.Attributes["value"].Value = mappedFontName;
				}
				else
				{
					// Cancelling the dialog leaves this node unchanged and makes AddFontElement
					// return false.
					return false;
				}
			}
			else
			{
				node.Attributes["value"].Value = htFontMapping[fontName].ToString();
			}

			return true;
		}
    }
}
