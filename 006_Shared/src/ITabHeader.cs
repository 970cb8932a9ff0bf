/*
 * Exposes a settable tree node as a header's parent node.
 */
using System.Resources;
using System.Windows.Forms;

namespace Shared
{
	/// <summary>
	/// Summary description for Interface.
	/// </summary>
	public interface ITabHeader
	{
		TreeNode ParentNode
		{
			get;
			set;
		}
	}
}
