/*
 * The 16.16 fixed-point helpers of FontUtilities: FIXED values as GDI's MAT2 and outline points
 * use them, with val the signed integer part and fract the fraction in 1/65536.
 */
using System;

namespace FUtilities
{
	public partial class FontUtilities
	{
		/// <summary>
		/// val 2 with fract 0x8000 gives 2.5; val -2 with fract 0x8000 gives -1.5.
		/// </summary>
		private double DoubleFromFixed(FIXED f)
		{
			return f.val + f.fract / 65536.0;
		}

		private FIXED FixedFromDouble(double d)
		{
			int v = (int)Math.Round(d * 65536);
			FIXED f = new FIXED();
			f.val = (short)(v >> 16);
			f.fract = (ushort)(v & 0xFFFF);
			return f;
		}

		/// <summary>
		/// The on-curve point implied between two quadratic spline control points.
		/// </summary>
		private FIXED GetMiddlePoint(FIXED a, FIXED b)
		{
			return FixedFromDouble((DoubleFromFixed(a) + DoubleFromFixed(b)) / 2);
		}
	}
}
