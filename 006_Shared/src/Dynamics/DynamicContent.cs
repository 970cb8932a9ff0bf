/*
 * Routes property-editor requests to one helper object for each kind of dynamic content, and holds
 * static helpers for node names and reference records. Each DynamicContent instance creates its
 * helpers lazily through ContentCheck. Later Generate, Load and Get calls on the same instance
 * therefore reuse one helper per kind, along with any state its GenerateContent call left behind.
 * Names come from GetDefaultName, which maps a node's NID to a default property, reads that
 * property's value through PropertyShared, and reshapes it in AnalyzeName, recursing into
 * referenced nodes. Reference records are Reference children of the References element under the
 * document root, keyed by referencer ID and content type.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Xml;

using Shared.DAL;
using Shared.Miscellenous;
using static Shared.Miscellenous.Messages;

namespace Shared.Dynamics
{
    /// <summary>
    /// Holds one lazily created helper for each content kind. Questions and QuestionsWithIndex
    /// share one helper, and so do ScoresOnly and ScoresWithAggregation.
    /// </summary>
    public class DynamicContent
    {

        private ForwardPagesDynamicContent		forwardPages;
        private LocalFeedbacksDynamicContent	localFeedbacks;
        private QuestionsDynamicContent			questions;
        private ScoresDynamicContent			scoresContent;
        private OptionsDynamicContent			optionsContent;
        private LocalScoresDynamicContent		localScoresContent;

        /// <summary>
        /// Creates the helper for the requested kind on first use and keeps it from then on, so
        /// later calls get the same object and the fields it stored. Kinds that are not listed
        /// leave every field untouched.
        /// </summary>
        private void ContentCheck(DynamicContentType contentType)
        {
            switch(contentType)
            {
                case DynamicContentType.Questions:
                case DynamicContentType.QuestionsWithIndex:
                    if(questions == null)
                        questions = new QuestionsDynamicContent();
                    break;
                case DynamicContentType.LocalScores:
                    if(localScoresContent == null)
                        localScoresContent = new LocalScoresDynamicContent();
                    break;
                case DynamicContentType.ScoresWithAggregation:
                case DynamicContentType.ScoresOnly:
                    if (scoresContent == null)
                        scoresContent = new ScoresDynamicContent();
                    break;
                case DynamicContentType.LocalFeedbacks:
                    if(localFeedbacks == null)
                        localFeedbacks = new LocalFeedbacksDynamicContent();
                    break;
                case DynamicContentType.ForwardPages:
                    if(forwardPages == null)
                        forwardPages = new ForwardPagesDynamicContent();
                    break;
                case DynamicContentType.Options:
                    if(optionsContent == null)
                        optionsContent = new OptionsDynamicContent();
                    break;
                
            }
        }

		/// <summary>
		/// Generic function to fill the required combobox/treeview with
		/// dynamically updateable values
		/// </summary>
		/// <param name="propWindow">The PropertiesWindow class that this combobox belongs to</param>
		/// <param name="target">ComboBox to fill</param>
		/// <param name="type">Type of data to fill the combo/tree with</param>
		public void GenerateDynamicContent(IPropertiesWindow propWindow, Control target, DynamicContentType type)
		{
            // ContentCheck must run before the switch so that the helper used below exists.
            ContentCheck(type);
			// The assessment-wide kinds start from the first Node under Node/Nodes of the
			// structure node. The local kinds start from the properties window's current node
			// instead.
			XmlNode assessNode = propWindow.StructureNode.SelectSingleNode("Node/Nodes/Node");
			switch(type)
			{
				case DynamicContentType.Questions:
					questions.GenerateContent(
						assessNode ,propWindow, target, false);
					break;
				case DynamicContentType.QuestionsWithIndex:
					// Both question kinds go to the same helper and differ only in the final flag.
					questions.GenerateContent(assessNode, propWindow, target, true);
					break;
				
					case DynamicContentType.ScoresOnly:
				case DynamicContentType.ScoresWithAggregation:
					// Only the aggregation kind adds the sections' aggregate entries.
					scoresContent.GenerateContent(assessNode, propWindow, target, type == DynamicContentType.ScoresWithAggregation);
					break;
				case DynamicContentType.LocalScores:
					localScoresContent.GenerateContent(propWindow.CurXmlNode, propWindow, target);
					break;

				case DynamicContentType.LocalFeedbacks:
					localFeedbacks.GenerateContent(propWindow.CurXmlNode, propWindow, target);
					break;
				case DynamicContentType.ForwardPages:
					forwardPages.GenerateContent(assessNode , propWindow.CurXmlNode, target, propWindow);
					break;
				case DynamicContentType.Options:
					// Reads CurrentQuestionNode from the questions helper, which ContentCheck does
					// not create for Options. A questions kind must already have been generated on
					// this instance.
					optionsContent.GenerateContent(questions.CurrentQuestionNode, propWindow, target);
					break;
			}
		}

		/// <summary>
		/// Puts a stored property value back into the control through the matching helper. Plain
		/// Questions has no case, so for that kind the call only creates the helper.
		/// </summary>
		public void LoadDynamicContent(object val, Control target, DynamicContentType type)
		{
            ContentCheck(type);
			switch(type)
			{
				case DynamicContentType.QuestionsWithIndex:
					questions.LoadContent(val, target);
					break;
				case DynamicContentType.ScoresWithAggregation:
				case DynamicContentType.ScoresOnly:
					scoresContent.LoadContent(val, target);
					break;
				case DynamicContentType.LocalScores:
					localScoresContent.LoadContent(val, target);
					break;
				case DynamicContentType.LocalFeedbacks:
					localFeedbacks.LoadContent(val, target);
					break;
				case DynamicContentType.ForwardPages:
					forwardPages.LoadContent(val, target);
					break;
				case DynamicContentType.Options:
					optionsContent.LoadContent(val, target);
					break;
			}
		}

		/// <summary>
		/// Reads the chosen value from the control through the matching helper. The forward-page
		/// and local-feedback helpers also record a reference node while doing so. Returns null for
		/// kinds without a case, including plain Questions.
		/// </summary>
		public string GetDynamicContentvalue(DynamicContentType type, Control target, string propertyName)
		{
            ContentCheck(type);
			switch(type)
			{
				case DynamicContentType.QuestionsWithIndex:
					return questions.GetValue(target, propertyName);
				case DynamicContentType.ScoresWithAggregation:
				case DynamicContentType.ScoresOnly:
					return scoresContent.GetValue(target, propertyName);
				case DynamicContentType.LocalScores:
					return localScoresContent.GetValue(target, propertyName);
				case DynamicContentType.LocalFeedbacks:
					return localFeedbacks.GetValue(target, propertyName);
				case DynamicContentType.ForwardPages:
					return forwardPages.GetValue(target, propertyName);
				case DynamicContentType.Options:
					return optionsContent.GetValue(target, propertyName);
			}
			return null;
		}

		/// <summary>
		/// Built on first use by AnalyzeName and shared by all instances. It maps NID strings to
		/// the case numbers of its switch.
		/// </summary>
		private static Hashtable table;
		
		/// <summary>
		/// Maps a node's NID to the ID of the property row whose value is used as the node's name.
		/// Unlisted NIDs give -1. For example, NIDs 42 through 49 all map to 340.
		/// </summary>
		public static int GetDefaultProperty(int nodeID)
		{		
            int propertyID = -1;
			switch(nodeID)
			{
				case 1: propertyID = 25; break;
				case 2: propertyID = 107; break;
				case 3: propertyID = 110; break;
				case 8: propertyID = 113; break;
				case 9: propertyID = 114; break;
				case 10: propertyID = 285; break;
				case 11: propertyID = 117; break;
				case 14: propertyID = 118; break;
				case 15: propertyID = 265; break;
				case 16: propertyID = 123; break;
				case 17: propertyID = 308; break;
				case 18: propertyID = 287; break;
				case 24:propertyID = 303; break;
				case 25:propertyID = 323; break;
				case 29:propertyID = 274; break;
				case 32:propertyID = 279; break;
				case 33:propertyID = 211; break;
				case 41:propertyID = 309; break;
                case 42: propertyID = 340; break;
                case 43: propertyID = 340; break;
                case 44: propertyID = 340; break;
                case 45: propertyID = 340; break;
                case 46: propertyID = 340; break;
                case 47: propertyID = 340; break;
                case 48: propertyID = 340; break;
                case 49: propertyID = 340; break;
            }
			return propertyID;
		}

		/// <summary>
		/// For drag-drop content, returns the name of Content+ID. 
		/// This name is put in the bookmarks, scores, etc.
		/// </summary>
		public static string GetIdentName(string title , string id)
		{
			// Joins title and ID as "title #id" and URL-decodes the whole string. For example,
			// title "Q%201" with id "7" gives "Q 1 #7".
			return HttpUtility.UrlDecode(title + " #" + id);
		}

		/// <summary>
		/// Returns the name of Content+ID. This name is put in the 
		/// bookmarks, scores, etc.
		/// </summary>
		public static string GetIdent(XmlNode xmlNode , IPropertiesWindow propWindow)
		{
			// Unlike GetDefaultName, this does not check for -1 and does not pass the value
			// through AnalyzeName, so the raw property value becomes the title.
			int NID = int.Parse(xmlNode.Attributes["NID"].Value);
			int propertyID = GetDefaultProperty(NID);
			string id = xmlNode.Attributes["id"].Value;

			// Rows.Find looks up the Properties table by its primary key.
			DataRow dataRow = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(propertyID);

			string title = PropertyShared.GetValue(xmlNode , propWindow.StyleNode ,
				dataRow , propWindow.StylesNamespaceManager , null, false);

			return GetIdentName(title, id);
		}

		/// <summary>
		/// Returns string containing the title of the node, possibly
		/// with other info
		/// </summary>
		/// <param name="xmlNode">node to get the title from</param>
		/// <param name="propWindow">properties window of the node</param>
		public static string GetDefaultName(XmlNode xmlNode, IPropertiesWindow propWindow)
		{
			return GetDefaultName(xmlNode, propWindow.StyleNode,
				propWindow.StylesNamespaceManager);
		}

		/// <summary>
		/// Returns string containing the title of the node, possibly
		/// with other info
		/// </summary>
		/// <param name="xmlNode">node to get the title from</param>
		/// <param name="styleNode">style definition node of this node</param>
		/// <param name="xmlnsmgr">namespace manager of the style definition
		/// document
		/// </param>
		public static string GetDefaultName(XmlNode xmlNode, XmlNode styleNode,
			XmlNamespaceManager xmlnsmgr)
		{
			// A null node gives a null name. This lets AnalyzeName pass in the result of an ID
			// lookup that found nothing.
			if (xmlNode == null) return null;

			int NID = int.Parse(xmlNode.Attributes["NID"].Value);
			int propertyID = GetDefaultProperty(NID);

			// Node types without a default property get an empty name.
			if(propertyID == -1)
				return "";

			DataRow dataRow = DataAccess.dsNodeSystem.Properties.Rows.Find(propertyID);

			string defName = PropertyShared.GetValue(xmlNode, styleNode,
				dataRow, xmlnsmgr , null, false);

			defName = AnalyzeName(defName , xmlNode , styleNode , xmlnsmgr);

			return defName;
		}

		/// <summary>
		/// Turns a raw property value into a display name according to the node's NID. NIDs missing
		/// from the table return the text unchanged.
		/// </summary>
		private static string AnalyzeName(string strText , XmlNode xmlNode , 
			XmlNode styleNode , XmlNamespaceManager xmlnsmgr)
		{
			if(table == null)
			{
				// Keys must stay unique, because Hashtable.Add throws on a duplicate key.
				table = new Hashtable( 32 , 0.5f );
				
				table.Add("1" , 0);
				table.Add("2" , 1);
				table.Add("3" , 2);
				table.Add("42" , 3);
				table.Add("43" , 4);
				table.Add("44" , 5);
				table.Add("45" , 6);
				table.Add("46" , 7);
				table.Add("47" , 8);
				table.Add("48" , 9);
				table.Add("49" , 10);
				table.Add("41" , 11); // freeform
				table.Add("15" , 12); // setscore
				table.Add("17" , 13); // branching
				table.Add("24" , 14); // feedback behaviour
				table.Add("25" , 15); // dhtml behaviour
			}

			string NID = xmlNode.Attributes["NID"].Value;
			// The indexer returns null for a missing key. The switch maps that to -1, so the text
			// falls through unchanged.
			object tableIndex = (NID == null) ? null : table[NID];

			switch(tableIndex == null ? -1 : (int)tableIndex)
			{
				case 0:
				case 1:
				case 2:
				case 3:	// clickable,draggable,dropdown
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
					// Values of these node types are URL-decoded for display.
					strText = HttpUtility.UrlDecode(strText);
					break;

				case 11: // FreeForm
				case 12: // Setscore											
					// A trailing ";" part is removed only when it parses as a boolean. For
					// example, "Total;true" becomes "Total", while "a;b" stays "a;b" because the
					// catch restores the full text.
					int colon = strText.LastIndexOf(';');
					if(colon != -1)
					{
						string currName = strText;
						string showVNames = strText.Substring(strText.LastIndexOf(';')+1);
						
						strText = strText.Substring(0,colon);
						try
						{
							bool.Parse(showVNames);
						}
						catch
						{
							// last strtext is not a bool variable, and thus is part of the text, (without ;) so restore it
							strText = currName;
						}
					}

					// Newlines become spaces and carriage returns are removed, so the name fits on
					// one line.
					strText = strText.Replace( "\n", " ").Replace( "\r", "" );
					// Names longer than 50 characters are cut at the first space at or after index
					// 50, or at exactly 50 characters if no space follows, and then "..." is
					// appended. For example, a 70-character text with its next space at index 56
					// keeps its first 56 characters.
					if (strText.Length > 50) 
					{
						int idx = strText.IndexOf ( " ", 50 );
						if ( idx != -1 ) 
						{
							return strText.Substring ( 0, idx ) + "...";
						}
						else 
						{ 
							return strText.Substring ( 0 , 50 ) + "...";
						}
					}
					break;
				case 13: // Branching
				{
					// The value has the form ActionType-target. An empty value is returned as it
					// is.
					string branchType = strText;
					if ( strText.Length < 1 ) 
					{
						return strText;
					}

					// The text before the first "-" is parsed as an ActionType, ignoring case, and
					// the text after it becomes the target.
					Shared.Controls.ActionType at = (Shared.Controls.ActionType)System.Enum.Parse(typeof(Shared.Controls.ActionType), branchType.Substring(0, branchType.IndexOf("-")), true);
					strText = branchType.Substring(branchType.IndexOf("-") + 1);

					if ( strText.Length < 1 )
						return "";

					switch(at)
					{
						case Shared.Controls.ActionType.DisplayQuestion:
						{
							// A target starting with "I" first loses its last dot segment, and the
							// last remaining segment is then taken as the question ID. So "I1.2.3"
							// gives "2", while "1.2.3" gives "3".
							if ( strText[0] == 'I' ) 
							{
								strText = strText.Substring ( 0 , strText.LastIndexOf ( "." ) );
							}
							strText = strText.Substring ( strText.LastIndexOf(".") + 1 );
							// The ID is searched for anywhere in the document and its name is
							// built recursively. A node that is not found yields a null name after
							// the prefix.
							XmlNode dNode = xmlNode.OwnerDocument.DocumentElement.SelectSingleNode( string.Format("//Node[@id = '{0}']", strText));
							string dName = DynamicContent.GetDefaultName(dNode, styleNode, xmlnsmgr);
							return MessageManager.GetString("QuestionName") + dName;
						}
						case Shared.Controls.ActionType.DisplayScore:
						{
							// Takes the text between the last "." and the next "-". For example,
							// "1.2.Total-5" gives "Total".
							strText = strText.Substring(strText.LastIndexOf(".") + 1);
							strText = strText.Substring(0, strText.IndexOf("-"));
							return MessageManager.GetString("ScoreName") + strText;
						}
						default:
						{
							return "";
						}
					}
				}
				// Uses the same ActionType-target split as the branching case above.
				case 14: // feedback behaviour
				{
					if ( strText.Length < 1 )
					{
						return "";
					}

					Shared.Controls.ActionType at = (Shared.Controls.ActionType)System.Enum.Parse(typeof(Shared.Controls.ActionType), 
					strText.Substring(0, strText.IndexOf("-")), true);
					
					strText = strText.Substring(strText.IndexOf("-") + 1);

					if ( strText.Length < 1 )
						return "";

					switch ( at )
					{
						case Shared.Controls.ActionType.ShowFeedback:
						{
							// Here the whole target is used as the feedback node ID.
							XmlNode fbNode = xmlNode.OwnerDocument.DocumentElement.SelectSingleNode( string.Format("//Node[@id = '{0}']", strText));
							string fbName = DynamicContent.GetDefaultName(fbNode, styleNode, xmlnsmgr);
							return "Show feedback: " + fbName;
						}
						case Shared.Controls.ActionType.BranchToPage:
						{
							// Only the last dot segment of the page chain is used as the page ID.
							strText = strText.Substring ( strText.LastIndexOf(".") + 1 );
							XmlNode fbNode = xmlNode.OwnerDocument.DocumentElement.SelectSingleNode( string.Format("//Node[@id = '{0}']", strText));
							string fbName = DynamicContent.GetDefaultName(fbNode, styleNode, xmlnsmgr);
							return MessageManager.GetString("BranchTo") + fbName;
						}
						case Shared.Controls.ActionType.SetScore:
						{
							// The second ";" field holds the score node ID. For example, "x;12"
							// looks up id 12, and an empty second field gives an empty name.
							string[] split = strText.Split(';');
							if(split[1].Length < 1) 
								return "";
							
							XmlNode setScore = xmlNode.OwnerDocument.DocumentElement.SelectSingleNode( string.Format("//Node[@id = '{0}']", split[1]));
							string setScoreName = DynamicContent.GetDefaultName(setScore, styleNode, xmlnsmgr);
							return MessageManager.GetString("SetScore") + setScoreName;
						}										
						default:
						{
							return "";
						}
					}
				}
				// Skips the action type before the first "-", keeps the text up to the first ";",
				// and then picks the question ID the same way as the DisplayQuestion case.
				case 15:
					if ( strText.Length < 1 )
					{
						return "";
					}

					strText = strText.Substring(strText.IndexOf("-")+1);
					strText = strText.Split(';')[0];

					if(strText.Length < 1)
						return "";

					if(strText[0] == 'I')
						strText = strText.Substring(0, strText.LastIndexOf("."));
					
					strText = strText.Substring(strText.LastIndexOf(".") + 1);
					
					XmlNode questionNode = xmlNode.OwnerDocument.DocumentElement.SelectSingleNode( string.Format("//Node[@id = '{0}']", strText));
					string name = DynamicContent.GetDefaultName(questionNode, styleNode, xmlnsmgr);
					return MessageManager.GetString("QuestionName") + name;
			}
			// Only the decoded, shortened or unmatched texts reach this line; every other case
			// returns earlier.
			return strText;
		}

		/// <summary>
		/// When having *.*.*.* format IDs, this one converts them to displayables
		/// </summary>
		public static string GetIdentChainFromIDChain(string data, XmlDocument xmlDoc , XmlNode styleNode, 
			XmlNamespaceManager xmlns)
		{
			// Returns null for empty input, and also as soon as any ID in the chain has no
			// matching node.
			if(data == null || data.Length < 1)
				return null;

			// Each dot-separated ID is replaced by its "name #id" form, and the parts are joined
			// again with dots. A chain "3.7" thus becomes two named parts separated by one dot.
			string[] list = data.Split(new char[]{'.'});
			string[] newList = new string[list.Length];
			for(int i=0 ; i<newList.Length ; i++)
			{
				XmlNode interaction = xmlDoc.SelectSingleNode( string.Format("//Node[@id='{0}']", list[i]));
				if(interaction == null)
					return null;

				newList[i] = GetIdentName(DynamicContent.GetDefaultName(interaction , styleNode , xmlns) , list[i]);
			}

			return string.Join("." , newList);
		}

		/// <summary>
		/// Removes all the old references to the current node in properties window.
		/// </summary>
		public static void RemoveOldReferences(Control con)
		{
			// Finds the owning properties window, either through a property form parent or two
			// parent levels up.
			IPropertiesWindow propWindow = null;
			
			if(con.Parent is IPropertyForm)
				propWindow = ((IPropertyForm)con.Parent).OwnerPropertiesWindow;
			else if(con.Parent.Parent is IPropertiesWindow)
				propWindow = (IPropertiesWindow)con.Parent.Parent;

			// Removes every reference recorded for the current node, whatever its content type.
			RemoveOldReferences(propWindow.Document.XmlDocument , 
				propWindow.CurXmlNode.Attributes["id"].Value);
		}

		/// <summary>
		///  Removes all the old references to the current node in properties window.
		/// </summary>
		/// <param name="con">inside which property window is this control </param>
		/// <param name="contentType">type of referneces to remove</param>
		public static void RemoveOldReferences(Control con, DynamicContentType contentType)
		{
			// Uses the same window lookup as above, but removes only the references of the given
			// content type.
			IPropertiesWindow propWindow = null;
			
			if(con.Parent is IPropertyForm)
				propWindow = ((IPropertyForm)con.Parent).OwnerPropertiesWindow;
			else if(con.Parent.Parent is IPropertiesWindow)
				propWindow = (IPropertiesWindow)con.Parent.Parent;

			RemoveOldReferences(propWindow.Document.XmlDocument , 
				propWindow.CurXmlNode.Attributes["id"].Value , contentType);
		}

		/// <summary>
		/// Removes the Reference Node with given attributes
		/// </summary>
		/// <param name="xmlDoc">data xml document</param>
		/// <param name="referencerID">referencer ID</param>
		/// <param name="contentType">Type of the current content</param>
		public static void RemoveOldReferences(XmlDocument xmlDoc, string referencerID , DynamicContentType contentType)
		{
			// Matches Reference elements by referencer ID together with the content type's enum
			// name.
			XmlNodeList list = xmlDoc.DocumentElement.SelectNodes( 
				string.Format( "References/Reference[@{0}='{1}' and @{2}='{3}']" ,
				Constants.referencerID , referencerID ,
				Constants.contentType , contentType.ToString()
				));
			
			// Each match is detached from its parent References element.
			foreach(XmlNode node in list)
				node.ParentNode.RemoveChild(node);
		}

		/// <summary>
		/// Removes all reference nodes that have the given referencer ID
		/// </summary>
		/// <param name="xmlDoc">data xml document</param>
		/// <param name="referencerID">referencer ID</param>
		public static void RemoveOldReferences(XmlDocument xmlDoc, string referencerID)
		{
			// Matches on referencer ID alone, so references of every content type are removed.
			XmlNodeList list = xmlDoc.DocumentElement.SelectNodes( 
				string.Format( "References/Reference[@{0}='{1}']" ,
				Constants.referencerID , referencerID ));
			
			foreach(XmlNode node in list)
				node.ParentNode.RemoveChild(node);
		}

		/// <summary>
		/// Checks whether the reference node already exists with the given 
		/// attributes. If it does, it updates the node with the new
		/// attributes, else it generates a new reference node in the document
		/// </summary>
		/// <param name="xmlDoc">data xml document</param>
		/// <param name="referencerID">referencer ID</param>
		/// <param name="referencedID">referenced ID</param>
		/// <param name="contentType">type of the current reference</param>
		/// <param name="propertyName">property that has the reference</param>
		/// <param name="currentChainID">current chain ID at the moment of reference</param>
		public static void CheckReferenceNode(XmlDocument xmlDoc, string referencerID, string referencedID,
			DynamicContentType contentType , string propertyName , string currentChainID)
		{
			// At most one reference is kept for each referencer and content type. A second
			// property of the same node with the same kind overwrites that record, including its
			// property name.
			XmlNode refNode = xmlDoc.DocumentElement.SelectSingleNode(
				string.Format(
				"References/Reference[@{0}='{1}' and @{2}='{3}']" ,
				Constants.referencerID , referencerID,
				Constants.contentType , contentType.ToString()
				));
			
			// Each attribute is expected to exist already, because its Value is set directly. The
			// referencer and type values written back are the same ones matched above.
			if(refNode != null)
			{
				refNode.Attributes[Constants.referencerID].Value = referencerID;
				refNode.Attributes[Constants.referencedID].Value = referencedID;
				refNode.Attributes[Constants.contentType].Value = contentType.ToString();
				refNode.Attributes[Constants.propertyName].Value = propertyName;
				refNode.Attributes[Constants.currentChainID].Value = currentChainID;

				return;
			}

			// create new reference node
			refNode = NodeShared.CreateNewReferenceNode(
				xmlDoc , referencerID , referencedID , 
				contentType.ToString() , propertyName , currentChainID
				);

			// The new node goes under the References element of the document root, which has to
			// exist.
			xmlDoc.DocumentElement.SelectSingleNode("References").AppendChild(refNode);
		}

		/// <summary>
		/// Updates the property with the node. Changes the identification chains inside values,
		/// binding attributes. 
		/// </summary>
		/// <returns>new chainID that the node refers to at the moment of reference</returns>
		public static string UpdatePropertyBody(XmlNode propertyNode, XmlNode referencedNode, 
			DynamicContentType contentType , string oldChainID)
		{
			// Passes the work to the matching helper's static updater. The updater rewrites the
			// property's value and returns the new chain ID. Kinds not listed return null.
			switch(contentType)
			{
				case DynamicContentType.Questions:
				case DynamicContentType.QuestionsWithIndex:
					return QuestionsDynamicContent.UpdatePropertyBody(
						propertyNode, referencedNode , oldChainID);
				case DynamicContentType.LocalScores:
					return LocalScoresDynamicContent.UpdatePropertyBody(
						propertyNode, referencedNode , oldChainID);
				case DynamicContentType.ScoresWithAggregation:
				case DynamicContentType.ScoresOnly:
					return ScoresDynamicContent.UpdatePropertyBody(
						propertyNode, referencedNode , oldChainID);
				case DynamicContentType.LocalFeedbacks:
					return LocalFeedbacksDynamicContent.UpdatePropertyBody(
						propertyNode, referencedNode , oldChainID);
				case DynamicContentType.ForwardPages:
					return ForwardPagesDynamicContent.UpdatePropertyBody(
						propertyNode, referencedNode , oldChainID);
				case DynamicContentType.Options:
					return OptionsDynamicContent.UpdatePropertyBody(
						propertyNode, referencedNode , oldChainID);
			}

			return null;
		}
		/// <summary>
		/// Removes every "." from the variable name and appends "-" and the ID. For example, "a.b"
		/// with "5" gives "ab-5".
		/// </summary>
		public static string GetScoreName(string varName, string id) 
		{
			return varName.Replace(".", "") + "-" + id;
		}
    }
}
