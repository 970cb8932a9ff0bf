/*
 * Declares an empty user control whose only setup is creating the components container, which
 * Dispose releases when disposing is true.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using AxShockwaveFlashObjects;

namespace Shared.Controls
{
	/// <summary>
	/// Summary description for CurrentDocuments.
	/// </summary>
	public class CurrentDocuments : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CurrentDocuments()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose call, not when the control is
			// finalized.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// CurrentDocuments
			// 
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		}
}
