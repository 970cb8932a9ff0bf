/*
 * Supplies the sizable window that the other forms derive from. The constructor builds a
 * components container that owns a timer and a tooltip, sets a 762 by 522 client area, loads the
 * icon from the form's resources and centres the window on its parent. Dispose releases that
 * container only when disposing is true, then hands off to the base form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace Shared.BaseForms
{
	/// <summary>
	/// Base form from which all my other forms will derive
	/// </summary>
	public class BaseForm:System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		public static ResourceManager rmMainToolBar;
		public static System.Resources.ResXResourceReader resxImageReader;
		protected System.Windows.Forms.Control[] controlsToCheck;
		protected System.Windows.Forms.Control[] controlsToCase;
		/// <summary>
		/// Ticks every 2500 ms once enabled; nothing in this class starts it.
		/// </summary>
		protected System.Windows.Forms.Timer timer;
		protected System.Windows.Forms.ToolTip toolTip;
		protected bool isCasing=true;
		protected bool isChecking=true;
		
		/// <summary>
		/// Form Constructor
		/// </summary>
		public BaseForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BaseForm));
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			// 
			// timer
			// 
			this.timer.Interval = 2500;
			// 
			// BaseForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(762, 522);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "BaseForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "BaseForm";
		}
		#endregion
	}
}
