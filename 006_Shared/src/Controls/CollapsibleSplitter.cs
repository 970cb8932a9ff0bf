/*
 * Splitter that hides ControlToHide on a click and shows it again on the next one; a drag still
 * resizes as in a plain Splitter. The animation, parent-form and visual-style settings are kept
 * for the designer only; BorderStyle3D draws the border.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class CollapsibleSplitter : Splitter
	{
		private int animationDelay;
		private int animationStep;
		private Border3DStyle borderStyle3D;
		private Control controlToHide;
		private bool expandParentForm;
		private bool useAnimations;
		private VisualStyles visualStyle;
		/// <summary>
		/// Screen position of the last mouse press; a click that ends elsewhere was a drag.
		/// </summary>
		private Point pressPosition;

		public int AnimationDelay
		{
			get {return animationDelay;}
			set {animationDelay = value;}
		}

		public int AnimationStep
		{
			get {return animationStep;}
			set {animationStep = value;}
		}

		public Border3DStyle BorderStyle3D
		{
			get {return borderStyle3D;}
			set {borderStyle3D = value; Invalidate();}
		}

		public Control ControlToHide
		{
			get {return controlToHide;}
			set {controlToHide = value;}
		}

		public bool ExpandParentForm
		{
			get {return expandParentForm;}
			set {expandParentForm = value;}
		}

		public bool UseAnimations
		{
			get {return useAnimations;}
			set {useAnimations = value;}
		}

		public VisualStyles VisualStyle
		{
			get {return visualStyle;}
			set {visualStyle = value;}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			pressPosition = Cursor.Position;
			base.OnMouseDown(e);
		}

		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick(e);
			if (controlToHide != null && Cursor.Position == pressPosition)
			{
				controlToHide.Visible = !controlToHide.Visible;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, borderStyle3D);
		}
	}
}
