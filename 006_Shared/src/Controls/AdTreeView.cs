/*
 * Tree view that can mirror its whole layout right to left through the WS_EX_LAYOUTRTL extended
 * window style.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Shared.Controls
{
	[System.Drawing.ToolboxBitmap(typeof(TreeView))]
	public class AdTreeView : TreeView
	{
		const int WS_EX_LAYOUTRTL = 0x400000;

		private bool RTL = false ;
		public bool Mirrored
		{
			get{	return RTL;}
			set
			{
				if (RTL != value)
				{
					RTL = value;
					OnRightToLeftChanged(EventArgs.Empty);
				}
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// CreateParams is read when the window handle is created, so mirroring applies to
				// handles created after Mirrored is set.
				if (Mirrored)
					cp.ExStyle |= WS_EX_LAYOUTRTL;
				return cp;
			}
		}

		public AdTreeView() : base()
		{ }
	}
}
