/*
 * Lists media kinds for previews; nonzero values are distinct powers of two.
 */
using System.Resources;
using System.Windows.Forms;


namespace Shared
{
	#region PreviewType
	/// <summary>
	/// PreviewType enum
	/// </summary>
	public enum PreviewType
	{
		None=0,
		Image=1,
		Flash=2,
		Audio=4,
		Video=8,
		ImageNFlash=Image | Flash,
		Unkhown=None
	}
	#endregion
}
