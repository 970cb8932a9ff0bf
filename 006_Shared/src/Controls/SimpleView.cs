/*
 * Wraps a NodeTreeView that fills the control and hands it out through the NodeTreeView property,
 * so callers load and handle the tree themselves; the control adds no behaviour of its own.
 */
using System.Drawing;
using System.Windows.Forms;
using Shared;
using Shared.DAL;	

namespace Shared.Controls
{
	/// <summary>
	/// Summary description for SimpleView.
	/// </summary>
	public class SimpleView : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		NodeTreeView tvNodes;
		private System.ComponentModel.Container components = null;

		public SimpleView()
		{
			/// Required for NodeTreeView
			InitializeComponent();
		}

		/// <summary>
		/// Returns the tree created in InitializeComponent, the same instance for the control's
		/// whole life.
		/// </summary>
		public NodeTreeView NodeTreeView
		{
			get { return tvNodes; }
		}

		/// <summary> 
		/// Clean up any resources being used.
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tvNodes = new NodeTreeView();
			this.SuspendLayout();
			// 
			// tvNodes
			// 
			this.tvNodes.CurrentHeaderTreeView = null;
			this.tvNodes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvNodes.ImageIndex = -1;
			this.tvNodes.Location = new System.Drawing.Point(0, 0);
			this.tvNodes.Mirrored = false;
			this.tvNodes.Name = "tvNodes";
			this.tvNodes.SelectedImageIndex = -1;
			this.tvNodes.Size = new System.Drawing.Size(224, 488);
			this.tvNodes.TabIndex = 1;
			// 
			// SimpleView
			// 
			this.Controls.Add(this.tvNodes);
			this.Name = "SimpleView";
			this.Size = new System.Drawing.Size(224, 488);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
