/*
 * A plain CheckBox subclass that adds no behaviour of its own.
 */
using System.Windows.Forms;
using System.Resources;

using Shared;
namespace Shared.Controls 
{
	public class AdCheckBox : CheckBox
	{
		public AdCheckBox()
		{
		}
	}
}
