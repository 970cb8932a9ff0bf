using System.Windows.Forms;
using System.Xml;

namespace Shared
{
	/// <summary>
	/// Interface for Preview
	/// </summary>
	public interface IPagePreview
	{
		/// <summary>
		/// Outputs a page preview in swf format, given the page node and compilation status
		/// </summary>
		/// <param name="document"></param>
		/// <param name="pageNode"></param>
		/// <param name="reloadIfNotFound"></param>
		/// <param name="compilationStatus"></param>
		/// <param name="deleteTemp"></param>
		void Preview(IDocument document, XmlNode pageNode, bool reloadIfNotFound, ICompilationStatusHandler compilationStatus, bool deleteTemp);
	}
}
