/*
 * Adds to the base window a link back to the properties window that owns it, exposed as
 * OwnerPropertiesWindow for IPropertyForm; the link stays null until a caller sets it. Its own
 * components container is separate from the base form's and is disposed before the base Dispose
 * runs.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Shared.BaseForms
{
	/// <summary>
	/// Summary description for ChildPropertyBaseForm.
	/// </summary>
	public class ChildPropertyBaseForm : BaseForm,IPropertyForm
	{
		private System.ComponentModel.IContainer components = null;
		private IPropertiesWindow propWindow;

		public IPropertiesWindow OwnerPropertiesWindow
		{
			get { return propWindow; }
			set { propWindow = value; }
		}
		public ChildPropertyBaseForm()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
