/*
 * A borderless 432 by 352 form derived from BaseForm, with no controls of its own; its only owned
 * resource is the designer component container, which Dispose releases before the base form
 * disposes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Shared ;

namespace Export
{
	/// <summary>
	/// Summary description for CompileForm.
	/// </summary>
	public class CompileForm : Shared.BaseForms.BaseForm
	{

		private System.ComponentModel.Container components = null;
		
		public CompileForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )  
		{
			if( disposing )
			{
				if ( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region "Method: InitializeComponent"
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 352);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CompileForm";
			this.Text = "CompileForm";
		}
		#endregion "Method: InitializeComponent"
	}
}
