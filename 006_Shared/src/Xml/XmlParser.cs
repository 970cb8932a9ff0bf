/*
 * Loads an XML file, or wraps a given document, and keeps a current node, headNode, that every
 * query runs against. The string constructor picks headNode from a slash-separated path of element
 * names, or takes the root element when that path is null. MoveToChild and MoveToParent move
 * headNode afterwards. Queries read text values of headNode's children into Hashtables keyed by
 * element name, or search downward for the node that holds the settings.
 */
using System;
using System.Xml;
using System.Collections;

namespace Shared.Xml
{
	public class XmlParser
	{
		string fileName;
		string[] parentNodes;
		
		private System.Xml.XmlDocument xmlDoc;
		private System.Xml.XmlNode	   headNode;

		public XmlParser(System.Xml.XmlDocument xmlDoc)
		{
			this.xmlDoc = xmlDoc;
			headNode = xmlDoc.DocumentElement;
		}

        public XmlParser(string fileName, string headNodeName)
		{
			this.fileName = fileName;
			xmlDoc = new System.Xml.XmlDocument();
			// With no resolver, Load fetches no external DTDs or entities the file refers to.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(fileName);

            if (headNodeName != null)
            {
                // For "A/B", headNode becomes the document's A element, then its B child through
                // MoveToChild.
                parentNodes = headNodeName.Split(new Char[]{'/'});
            }
            else
            {
                headNode = xmlDoc.DocumentElement;
                return;
            }

            if (parentNodes.Length > 1)
            {
                headNode = xmlDoc.SelectSingleNode(parentNodes[0]);
                for (int n = 1; n < parentNodes.Length;n++)
                {
                    MoveToChild(parentNodes[n]);
                }
            }
            else
                if (parentNodes.Length == 1)
            {
                headNode = xmlDoc.SelectSingleNode(parentNodes[0]);
            }
            else
            {
				headNode = xmlDoc.ChildNodes[0];
			}
        }

		public System.Xml.XmlNode HeadNode
		{
			get { return headNode; }
			set { headNode = value; }
		}

		public System.Xml.XmlDocument XmlDoc
		{
			get { return xmlDoc; }
			set { xmlDoc = value; }
		}

		/// <summary>
		/// Gets named node
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public XmlNode GetNode(string xpath)
		{
			XmlNode node = headNode.SelectSingleNode(xpath);
			return node;
		}

		public XmlNode SearchForNode(string xpath)
		{
			return null;
		}

		public XmlNode SearchForNodeContaining(string xpath, out string fullPath)
		{
			XmlNode fn = headNode;
			fullPath = headNode.Name + "/";
			// Follows only the first child element at each level, passing over comments; when a
			// node has no child element, null is returned.
			while(fn != null && fn.SelectSingleNode(xpath) == null)
			{
				fn = fn.SelectSingleNode("*");
				if (fn == null)
					return null;
				fullPath += fn.Name + "/";
			}

			// Strips the found node's name and its slashes from the trail; for "Settings/Host/"
			// and Host this leaves "Settings".
			fullPath = fullPath.Replace("/" + fn.Name + "/","");
			return fn.ParentNode ;
		}

		/// <summary>
		/// Gets the value of the named note within the '/text()' node
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public string GetValue(string xpath)
		{
			XmlNode node = headNode.SelectSingleNode(xpath);
			// With no match, node is null and reading Value throws NullReferenceException.
			return node.Value;

		}

		/// <summary>
		/// Gets all nodes beneath head node and within the of the each named note within the '/text()' subnodes
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public Hashtable GetAllTags(string xpath)
		{
			Hashtable tags = new Hashtable();
			foreach(XmlNode node in headNode.ChildNodes)
			{
				// Keys are the children's element names, so two children with the same name make
				// Add throw ArgumentException; children without a match are left out.
				if(node.SelectSingleNode(xpath) != null)
				tags.Add(node.Name,node.SelectSingleNode(xpath).Value);
			}

			return tags;
		}

		/// <summary>
		/// Gets value stored within headNode's child tags, using /text() as suffix
		/// </summary>
		/// <returns></returns>
		public Hashtable GetAllTags()
		{
			Hashtable tags = new Hashtable();
			foreach(XmlNode node in headNode.ChildNodes)
			{
				// Looks the name up from headNode, which finds the first child with that name,
				// then stores its text. Comments and other non-element children are passed over.
				if(node.NodeType == XmlNodeType.Element && headNode.SelectSingleNode(node.Name + "/text()") != null)
					tags.Add(node.Name,headNode.SelectSingleNode(node.Name + "/text()").Value);
			}

			return tags;
		}

		public void MoveToParent()
		{
			headNode = headNode.ParentNode;
		}

		public void MoveToChild(string xpath)
		{
			// headNode becomes null when nothing matches, and later queries on it then throw.
			headNode = headNode.SelectSingleNode(xpath);
		}
	}
}
