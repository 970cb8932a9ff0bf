/*
 * Contract for the panel that edits the properties of one selected XML node. CurXmlNode is the
 * node whose Properties children are read and written, and CurDataRow is its metadata row, whose
 * Inheritable column decides whether missing elements get created. StyleNode and
 * StylesNamespaceManager supply cascading styles for lookups. Document is marked changed after
 * edits, and when a default property changes it is cast to the structure tree view.
 */
using System.Data;
using System.Windows.Forms;
using System.Xml;

using Shared.Dynamics;
using Shared.Controls;

namespace Shared
{
	/// <summary>
	/// Interface for PropertiesWindow
	/// </summary>
	public interface IPropertiesWindow
	{
		/// <summary>
		/// Initializes a property window
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="xmlnsmgrStyles"></param>
		/// <param name="document"></param>
		/// <param name="showIndividualPropertiesOnly"></param>
		/// <param name="showTreeView"></param>
		void Initialize(XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgrStyles, IDocument document, bool showIndividualPropertiesOnly, bool showTreeView);

		/// <summary>
		/// Gets the current Xml Node
		/// </summary>
		XmlNode CurXmlNode
		{
			get;
		}

		/// <summary>
		/// Gets the current Data Row
		/// </summary>
		DataRow CurDataRow
		{
			get;
		}

		/// <summary>
		/// Gets or sets the Structure Node Collection
		/// </summary>
		XmlNode StructureNode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the Resources Node Collection
		/// </summary>
		XmlNode ResourcesNode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the Styles Node Collection
		/// </summary>
		XmlNode StyleNode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the XmlNamespaceManager of Styles
		/// </summary>
		XmlNamespaceManager StylesNamespaceManager
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or set IDocument
		/// </summary>
		IDocument Document
		{
			get;
			set;
		}
	}
}
