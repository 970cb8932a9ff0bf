/*
 * Lays out a node tree filling the view beside a right-docked properties pane that a collapsible
 * splitter can hide.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Shared.Controls
{
	public class StandardView : System.Windows.Forms.UserControl
	{
		private NodeTreeView tvNodes;
		private PanelPropertiesWindow tvProperties;
		private CollapsibleSplitter collapsibleSplitter1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public StandardView()
		{
			InitializeComponent();
			// Links the tree to the properties pane's header tree view; this must follow
			// InitializeComponent, which sets the link to null.
			this.tvNodes.CurrentHeaderTreeView = tvProperties.HeaderTreeView;			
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
			this.tvProperties = new PanelPropertiesWindow();
			this.collapsibleSplitter1 = new CollapsibleSplitter();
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
			this.tvNodes.Size = new System.Drawing.Size(832, 512);
			this.tvNodes.TabIndex = 0;

			// 
			// tvProperties
			// 
			this.tvProperties.AutoScroll = true;
			this.tvProperties.Dock = System.Windows.Forms.DockStyle.Right;
			this.tvProperties.Location = new System.Drawing.Point(192, 0);
			this.tvProperties.Name = "tvProperties";
			this.tvProperties.Size = new System.Drawing.Size(640, 512);
			this.tvProperties.TabIndex = 2;
			// 
			// collapsibleSplitter1
			// 
			this.collapsibleSplitter1.AnimationDelay = 20;
			this.collapsibleSplitter1.AnimationStep = 20;
			this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
			this.collapsibleSplitter1.ControlToHide = this.tvProperties;
			this.collapsibleSplitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.collapsibleSplitter1.ExpandParentForm = false;
			this.collapsibleSplitter1.Location = new System.Drawing.Point(184, 0);
			this.collapsibleSplitter1.Name = "collapsibleSplitter1";
			this.collapsibleSplitter1.Size = new System.Drawing.Size(8, 512);
			this.collapsibleSplitter1.TabIndex = 3;
			this.collapsibleSplitter1.TabStop = false;
			this.collapsibleSplitter1.UseAnimations = false;
			this.collapsibleSplitter1.VisualStyle = VisualStyles.Mozilla;
			// 
			// StandardView
			// 
			this.Controls.Add(this.tvNodes);
			this.Controls.Add(this.collapsibleSplitter1);
			this.Controls.Add(this.tvProperties);
			this.Name = "StandardView";
			this.Size = new System.Drawing.Size(832, 512);			
			this.ResumeLayout(false);

		}
		#endregion	
	
	}
}
