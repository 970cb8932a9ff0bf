/*
 * Describes an open authoring document: its XML content, the namespace manager for style XPath
 * that uses the xsi prefix, its header tree, its file path, its unsaved-changes flag and its
 * compilation status handler. Initialize supplies the path and the page previewer. Property
 * editors set HasChanges to true after writing into the XML.
 */
using System.Resources;
using System.Windows.Forms;
using System.Xml;

namespace Shared
{
	/// <summary>
	/// IDocument interface
	/// </summary>
	public interface IDocument
	{
		/// <summary>
		/// Initializes IDocument with its file path and PagePreview
		/// </summary>
		/// <param name="path"></param>
		/// <param name="pagePreview"></param>
		void Initialize(string path, IPagePreview pagePreview);

		/// <summary>
		/// Gets or sets the Xml Document
		/// </summary>
		XmlDocument XmlDocument
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the XmlNamespaceManager used for accessing xpath that contains xsi moniker 
		/// </summary>
		XmlNamespaceManager StylesNamespaceManager
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the HeaderTreeView
		/// </summary>
		ITabHeader HeaderTreeView
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the changed status
		/// </summary>
		bool HasChanges
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the file path of the document
		/// </summary>
		string FilePath
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the ICompilationStatusHandler
		/// </summary>
		ICompilationStatusHandler CompilationStatusHandler
		{
			get;
			set;
		}
	}
}
