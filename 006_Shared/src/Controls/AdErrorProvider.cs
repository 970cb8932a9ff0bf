/*
 * Error provider with no behaviour beyond the Windows Forms ErrorProvider it extends.
 */
using System.Windows.Forms;

namespace Shared.Controls
{
	public class AdErrorProvider : ErrorProvider
	{
		public AdErrorProvider()
		{ }
	}
}
