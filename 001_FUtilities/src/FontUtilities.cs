/*
 * Turns characters of a System.Drawing font into an XML font description, using GDI text metrics
 * and native TrueType outlines. Every GDI query follows the same sequence: get an HDC from a 1x1
 * bitmap's Graphics, select a handle from ToHfont, call the API, restore the previous font, delete
 * the handle and release the HDC. GetXMLForFont writes a header from TEXTMETRIC, then calls
 * GetGlyphOutlineDetails for each sorted code. That method walks the outline buffer and emits an
 * absolute move followed by relative line and curve steps. The pen position and the carried
 * rounding error live in instance fields that the outline helpers share and that are reset for
 * each glyph.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using System.IO;
using System.Collections;
using System.Globalization;
using System.Text;

namespace FUtilities
{
	public partial class FontUtilities
	{
		/// <summary>
		/// Shared by all instances. The constructor sets "." as the decimal separator and removes
		/// the group separator, so numbers print the same under any culture.
		/// </summary>
		public static NumberFormatInfo nfi = new NumberFormatInfo();

		/// <summary>
		/// Point size that GetEmSize uses when it builds a Font from a family.
		/// </summary>
		public static int defSize = 512;
		/// <summary>
		/// When false, Round, RoundUp, RoundAsDouble, RoundX and RoundY return their input
		/// unchanged.
		/// </summary>
		public static bool applyRounding = true;
		public static bool useEmSquareSize = true;
		/// <summary>
		/// When false, outlines use the identity matrix and GetXMLForFont forces scale to 1.
		/// </summary>
		public static bool applyScaling = true;

		/// <summary>
		/// Remainder left by the last RoundX/RoundY call. It is added to the next coordinate, so
		/// rounding errors do not pile up along a contour. Cleared after each glyph.
		/// </summary>
		private double roundingErrorX = 0;
		private double roundingErrorY = 0;

		/// <summary>
		/// Last absolute pen position written, in rounded y-down units. Line and curve steps are
		/// written relative to it.
		/// </summary>
		private double lastX = 0, lastY = 0;

		private POINTFX pfxB;
		private POINTFX pfxC;

		[DllImport("GDI32.dll",SetLastError=true)]
		private static extern IntPtr SelectObject(
			IntPtr hdc,
			IntPtr hObj);

		[DllImport("gdi32.dll")]
		public static extern bool GetTextExtentPoint32(IntPtr hdc,
			string lpString,
			int cbString,
			out Size lpSize);

		[DllImport("gdi32.dll")]
		public static extern bool GetCharWidthFloat(IntPtr hdc,
			uint iFirstChar,
			uint iLastChar,
			[Out] float[] pxBuffer);

		[DllImport("gdi32.dll")]
		public static extern bool GetCharWidth32(IntPtr hdc,
		    uint iFirstChar,
		    uint iLastChar,
		    [Out] int[] lpBuffer);

		[DllImport("gdi32.dll")]
		private static extern bool GetCharABCWidthsFloat(
			IntPtr hdc,
			uint iFirstChar,
			uint iLastChar,
			[Out] ABCFLOAT[] lpABCF);

		[DllImport("GDI32.dll",SetLastError=true)]
		private static extern bool GetTextMetrics(
			IntPtr hdc,
			out TEXTMETRIC lptm);

		/// <summary>
		/// With cbBuffer 0 and a null buffer this returns the size the data needs. On failure it
		/// returns GDI_ERROR (0xFFFFFFFF).
		/// </summary>
		[DllImport("GDI32.dll",SetLastError=true)]
		private static extern uint GetGlyphOutlineW(
			IntPtr hdc,
			uint uChar,
			uint uFormat,
			out GLYPHMETRICS lpgm,
			uint cbBuffer,
			IntPtr lpvBuffer,
			ref MAT2 lpmat2);

		[DllImport("GDI32.dll",SetLastError=true)]
		private static extern uint GetOutlineTextMetrics(
			IntPtr hdc,
			uint cbData,
			IntPtr lpOtm);

		[DllImport("GDI32.dll",SetLastError=true)]
		private static extern bool DeleteObject(
			IntPtr hObject);



		/// <summary>
		/// Because nfi is static, every construction rewrites the same shared object.
		/// </summary>
		public FontUtilities()
		{
			nfi.NumberDecimalSeparator = ".";
			nfi.NumberGroupSeparator = "";
		}

		public GLYPHMETRICS GetGlyphMetric(Font font, char chr)
		{
			GLYPHMETRICS gM = new GLYPHMETRICS();
			// With fract left at 0, val 1 on the diagonal is 1.0 in 16.16 fixed point, so this is
			// the identity transform.
			MAT2 mat2 = new MAT2();
			mat2.eM12.val = mat2.eM21.val = 0;
			mat2.eM11.val = mat2.eM22.val = 1;


			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					IntPtr hDC = g.GetHdc();
					IntPtr hFont = font.ToHfont();
				
					IntPtr hDCPrevFont = SelectObject(hDC, hFont);

					// Format 2 is GGO_NATIVE. With no buffer, only the GLYPHMETRICS are filled in.
					GetGlyphOutlineW(
						hDC, 
						chr, 
						2, 
						out gM, 
						0, 
						System.IntPtr.Zero, 
						ref mat2);

					// The old font goes back into the DC before DeleteObject, because GDI does not
					// delete an object that is still selected into a DC.
					SelectObject(hDC, hDCPrevFont);
					DeleteObject(hFont);

					g.ReleaseHdc(hDC);
				}
			}

			return gM;
		}

		public TEXTMETRIC GetFontMeasurements(Font font)
		{
			TEXTMETRIC tM = new TEXTMETRIC();
			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					IntPtr hDC = g.GetHdc();
					IntPtr hFont = font.ToHfont();
				
					IntPtr hDCPrevFont = SelectObject(hDC, hFont);

					GetTextMetrics(
						hDC, 
						out tM);

					SelectObject(hDC, hDCPrevFont);
					DeleteObject(hFont);

					g.ReleaseHdc(hDC);
				}
			}
			return tM;
		}

		public int GetFontDetail(Font font, FontDetailsType type)
		{
			int retVal = 0;
			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					IntPtr hDC = g.GetHdc();
					IntPtr hFont = font.ToHfont();

					IntPtr hDCPrevFont = SelectObject(hDC, hFont);

					// The first call, with size 0 and a null pointer, only reports the byte size
					// of the metrics block.
					uint otmSize = GetOutlineTextMetrics(hDC, 0, System.IntPtr.Zero);

					IntPtr pOtm = Marshal.AllocCoTaskMem((int)otmSize);
					// Stores the buffer size in its first field before the second call fills the
					// block.
					Marshal.WriteInt32(pOtm, (int)otmSize);

					GetOutlineTextMetrics(hDC, otmSize, pOtm);

					SelectObject(hDC, hDCPrevFont);
					DeleteObject(hFont);

					g.ReleaseHdc(hDC);

					// The enum value is used as a byte offset into the block. The read happens
					// after the DC is released because the data sits in this method's own buffer.
					retVal = Marshal.ReadInt32(pOtm, (int)type);

					Marshal.FreeCoTaskMem(pOtm);
				}
			}

			return retVal;
		}

		public int GetEmSize(string familyName)
		{
			using (Font f = new Font(familyName, defSize))
				return GetFontDetail(f, FontDetailsType.EmSquare);
		}

		public int GetEmSize(FontFamily fontFamily)
		{
			using (Font f = new Font(fontFamily, defSize))
				return GetFontDetail(f, FontDetailsType.EmSquare);
		}

		public double GetTextSize(Font font, string text)
		{
			// Longer strings throw here. An empty string fails at text[0] with
			// IndexOutOfRangeException.
			if (text.Length > 1)
			{
				throw new ArgumentException("String text must have one character");
			}

			GLYPHMETRICS metric = GetGlyphMetric(font, text[0]);

			// Horizontal advance in device units, measured with the identity matrix.
			return metric.gmCellIncX;
		}

		public bool GlyphAvailable(Font font, char chr)
		{
			MAT2 mat2 = new MAT2();
			mat2.eM11.val = mat2.eM22.val = 1;
			mat2.eM12.val = mat2.eM21.val = 0;

			int retVal;

			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					IntPtr hDC = g.GetHdc();
					IntPtr hFont = font.ToHfont();

					IntPtr hDCPrevFont = SelectObject(hDC, hFont);


					retVal = (int)GetGlyphOutlineW(
						hDC, 
						chr, 
						2, 
						out GLYPHMETRICS gM, 
						0, 
						System.IntPtr.Zero, 
						ref mat2);

					SelectObject(hDC, hDCPrevFont);
					DeleteObject(hFont);

					g.ReleaseHdc(hDC);
				}
			}

			// GDI_ERROR becomes -1 when cast to int. Any other result, including 0 for a glyph
			// with no outline such as a space, counts as available.
			return retVal >= 0;
		}

		public string GetGlyphOutlineDetails(Font font, char chr, float scale, bool subscript, bool superscript)
		{
			StringBuilder strBuilder = new StringBuilder();

			double firstX = 0, firstY = 0;
			lastX = lastY = 0;
			// Only the move's y gets this shift. Since y is negated, +16 moves a subscript down
			// and -32 moves a superscript up.
			double subsupermod = 0;
			if (subscript)
			{
				subsupermod = 16;
			}
			else if (superscript)
			{
				subsupermod = -32;
			}

			pfxB = new POINTFX();
			pfxC = new POINTFX();
			POINTFX pfxA;

			// 2 is GGO_NATIVE: the buffer holds TTPOLYGONHEADER records, each followed by
			// TTPOLYCURVE records and their points.
			uint GGO_NATIVE = 2;

			GLYPHMETRICS gM = new GLYPHMETRICS();
			MAT2 mat2 = new MAT2();
			FIXED fScale;
			if (applyScaling)
			{
				// The scale goes on the diagonal and the off-diagonal terms stay zero, so outlines
				// shrink or grow uniformly with no rotation.
				fScale = FixedFromDouble(scale);
				mat2.eM11 = mat2.eM22 = fScale;
			} 
			else
			{
				mat2.eM11.val = mat2.eM22.val = 1;
				mat2.eM12.val = mat2.eM21.val = 0;
			}
			// The advance is measured unscaled and then multiplied. For example, gmCellIncX 600 at
			// scale 0.05 gives 30, which RoundUp writes as "30".
			double totalWidth = GetTextSize(font, chr.ToString()) * scale;

			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				IntPtr outlineBuffer = System.IntPtr.Zero;
				int outlineSize;
				try
				{
					IntPtr hDC = g.GetHdc();
					IntPtr hFont = font.ToHfont();

					IntPtr hDCPrevFont = SelectObject(hDC, hFont);

					outlineSize = (int)GetGlyphOutlineW(
						hDC, 
						chr, 
						GGO_NATIVE, 
						out gM, 
						0, 
						System.IntPtr.Zero, 
						ref mat2);

					// GDI_ERROR reads as -1 here: no bytes are asked for, and the check below ends
					// the glyph once the DC and font are released.
					outlineBuffer = Marshal.AllocHGlobal(Math.Max(outlineSize, 0));

					uint resultGlyphOutline = GetGlyphOutlineW(
						hDC, 
						chr, 
						GGO_NATIVE, 
						out gM, 
						(uint)Math.Max(outlineSize, 0),
						outlineBuffer, 
						ref mat2);

					// The DC and font are released before parsing, because the outline has already
					// been copied into outlineBuffer.
					SelectObject(hDC, hDCPrevFont);
					DeleteObject(hFont);

					g.ReleaseHdc(hDC);



					
					strBuilder.Append(string.Format("<glyph code=\"{0}\" advance=\"{1}\">\n", 
						(int)chr,
						RoundUp(totalWidth)
						));

					// On failure the glyph element is closed with no steps and without resetting
					// the rounding fields, which no outline rounding has touched yet.
					if (outlineSize < 0)
					{
						return strBuilder.Append("</glyph>").ToString();
					}

					// A glyph with no outline data (size 0) gets only its advance.
					if (resultGlyphOutline > 0)
					{

						int offset = 0;

						int polyHeaderSize = Marshal.SizeOf(typeof(TTPOLYGONHEADER));
						int polyCurveSize = Marshal.SizeOf(typeof(TTPOLYCURVE));
						int pfxSize = Marshal.SizeOf(typeof(POINTFX));

						while (offset < outlineSize)
						{
							TTPOLYGONHEADER polyGonHeader = 
								(TTPOLYGONHEADER)Marshal.PtrToStructure(new IntPtr(outlineBuffer.ToInt64() + offset), 
								typeof(TTPOLYGONHEADER));


							// Y is negated because GDI outline coordinates grow upward. The
							// contour start becomes firstX/firstY for CloseShape.
							double x = RoundX(DoubleFromFixed(polyGonHeader.pfxStart.x));
							double y = RoundY(-DoubleFromFixed(polyGonHeader.pfxStart.y));

							lastX = firstX = x; 
							lastY = firstY = y;

							strBuilder.Append(string.Format(
								"<move x=\"{0}\" y=\"{1}\"/>\n", 
								Round(x), 
								Round(y + subsupermod)
								)
								);

							// cb counts the header plus all curve records of this contour, so
							// shapeMaxOffset is where the next contour's header begins.
							int shapeMaxOffset = (int)polyGonHeader.cb + offset;
							offset += polyHeaderSize;

							while (offset < shapeMaxOffset) // one shape
							{
								TTPOLYCURVE curve = (TTPOLYCURVE)Marshal.PtrToStructure(new IntPtr(outlineBuffer.ToInt64() + offset), 
									typeof(TTPOLYCURVE));

								// The POINTFX just before this record is either the header's
								// pfxStart or the last point of the previous curve, which is where
								// this curve starts.
								pfxA = (POINTFX)Marshal.PtrToStructure(new IntPtr(outlineBuffer.ToInt64() + offset - pfxSize), 
									typeof(POINTFX));

								offset += polyCurveSize;
								POINTFX[] pfxPoints = new POINTFX[curve.cpfx];

								for (int i = 0; i < curve.cpfx; i++)
								{
									pfxPoints[i] = (POINTFX)Marshal.PtrToStructure(new IntPtr(outlineBuffer.ToInt64() + offset), 
										typeof(POINTFX));
									offset += pfxSize;
								}

								// Each point becomes a step relative to the pen. For example,
								// lastX 10 and newX 12.5 give dx 2.5.
								if (curve.wType == 1) // TT_PRIM_LINE
								{
									for (int i = 0; i < curve.cpfx; i++)
									{
										double newX = RoundX(DoubleFromFixed(pfxPoints[i].x));
										double newY = RoundY(-DoubleFromFixed(pfxPoints[i].y));

										double dx = newX - lastX;
										double dy = newY - lastY;

										lastX = newX;
										lastY = newY;

										strBuilder.Append(string.Format(
											"<line dx=\"{0}\" dy=\"{1}\"/>\n", 
											Round(dx), 
											Round(dy)));
									}
								}
								else // TT_PRIM_QSPLINE
								{
									WriteCurves(pfxPoints, pfxA, strBuilder, subsupermod);
								}
							}

							// Adds a closing line from the pen back to the contour's first point.
							CloseShape(pfxC, firstX, firstY, strBuilder, subsupermod);
						}
					}

					roundingErrorX = 0;
					roundingErrorY = 0;
				}
				finally
				{
					// FreeHGlobal of IntPtr.Zero does nothing, so this also runs cleanly if
					// allocation never happened.
					Marshal.FreeHGlobal(outlineBuffer);
				}
			}

			strBuilder.Append("</glyph>\n");

			return strBuilder.ToString();
		}

		/// <summary>
		/// In a quadratic spline record, every point but the last is an off-curve control and the
		/// last is the on-curve end. Between two controls, the on-curve point is their midpoint.
		/// For points P0, P1, P2, the first step uses P0 as control and ending at mid(P0,P1), and
		/// the second uses P1 as control and ends at P2.
		/// </summary>
		private void WriteCurves(POINTFX[] curvePoints, POINTFX ptStart, 
			StringBuilder text, double subsupermod)
		{
			POINTFX from;
			POINTFX to;

			for (int j = 0; j < curvePoints.Length; )
			{
				from = curvePoints[j++];
				if (j == curvePoints.Length - 1)
				{
					// "to" corresponds to the knot
					to = curvePoints[j++];
				}
				else
				{
					// "to" corresponds to the control count
					to = curvePoints[j];
					to.x = GetMiddlePoint(from.x, to.x);
					to.y = GetMiddlePoint(from.y, to.y);
				}

				double fromXDouble = RoundX(DoubleFromFixed(from.x));
				double fromYDouble = RoundY(-DoubleFromFixed(from.y));
				double toXDouble = RoundX(DoubleFromFixed(to.x));
				double toYDouble = RoundY(-DoubleFromFixed(to.y));

				double dx = toXDouble - fromXDouble;
				double dy = toYDouble - fromYDouble;

				// cx/cy is the control relative to the pen and dx/dy is the end relative to the
				// control. Adding both gives the end point, which becomes the new pen.
				double cx = fromXDouble - lastX;
				double cy = fromYDouble - lastY;

				lastX = toXDouble;
				lastY = toYDouble;

				text.Append(string.Format(
					"<curve cx=\"{0}\" cy=\"{1}\" dx=\"{2}\" dy=\"{3}\"/>\n", 
					Round(cx), 
					Round(cy), 
					Round(dx), 
					Round(dy)
					));
			}
		}

		/// <summary>
		/// Writes a line from the pen to the contour start. For example, lastX 40 and firstX 10
		/// give dx -30. lastX/lastY are left as they are.
		/// </summary>
		private void CloseShape(POINTFX targetPoint, double firstX, double firstY, 
			StringBuilder text, double subsupermod)
		{
			double toXDouble = RoundX(DoubleFromFixed(targetPoint.x));
			double toYDouble = RoundY(-DoubleFromFixed(targetPoint.y));

			double dx = firstX - lastX;
			double dy = firstY - lastY;

			text.Append(string.Format("<line dx=\"{0}\" dy=\"{1}\"/>\n", 
				Round(dx), 
				Round(dy)
				)
				);
		}


		/// <summary>
		/// fract is the low 16 bits of a 16.16 value, so 0x8000 or more means a fraction of at
		/// least 0.5 and rounds up. For example, val 3 with fract 0xC000 (0.75) gives 4.
		/// </summary>
		private int IntFromFixed(FIXED f)
		{
			if (f.fract >= 0x8000)
				return f.val + 1;
			return f.val;
		}

		/// <summary>
		/// Rounds to the nearest 0.05: 3.14 → 62.8 → 63 → "3.15". Math.Round sends midpoints to
		/// even, so 0.025 → 0.5 → 0 → "0".
		/// </summary>
		private string Round(double val)
		{
			if (!applyRounding) return val.ToString(nfi);

			return (System.Math.Round(val * 20)/20).ToString(nfi);
		}

		/// <summary>
		/// Always rounds up to a multiple of 0.05: 10.01 → 200.2 → 201 → "10.05".
		/// </summary>
		private string RoundUp(double val)
		{
			if (!applyRounding) return val.ToString(nfi);

			return (System.Math.Ceiling(val * 20)/20).ToString(nfi);
		}

		private double RoundAsDouble(double val) 
		{
			if (!applyRounding) return val;

			return System.Math.Round(val * 20)/20;

		}

		/// <summary>
		/// Error diffusion: 1.02 rounds to 1.0 and carries 0.02; a following 2.04 becomes 2.06,
		/// rounds to 2.05, and carries 0.01.
		/// </summary>
		private double RoundX(double oldDouble) 
		{
			if (!applyRounding) return oldDouble;
			double modDouble = oldDouble + roundingErrorX;
			double newDouble = RoundAsDouble(modDouble); 
			roundingErrorX = modDouble - newDouble;
			return newDouble;
		}

		private double RoundY(double oldDouble)
		{
			if (!applyRounding) return oldDouble;
			double modDouble = oldDouble + roundingErrorY;
			double newDouble = RoundAsDouble(modDouble); 
			roundingErrorY = modDouble - newDouble;
			return newDouble;
		}

		/// <summary>
		/// Queries ABC widths for the range 'A' to 'D' and returns the sum of the three parts of
		/// the first entry, or 0 if the call fails.
		/// </summary>
		private double GetCharWidth(Font font, char c)
		{
			bool result = false;

			ABCFLOAT[] lpABCF;

			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					IntPtr hDC = g.GetHdc();
					IntPtr hFont = font.ToHfont();
					IntPtr hDCPrevFont = SelectObject(hDC, hFont);

					lpABCF = new ABCFLOAT[4];
					result = GetCharABCWidthsFloat(
						hDC, 
						'A', 
						'D',
						lpABCF);


					SelectObject(hDC, hDCPrevFont);
					DeleteObject(hFont);

					g.ReleaseHdc(hDC);
				}
			}

			if (result)
				return lpABCF[0].abcfA + lpABCF[0].abcfB + lpABCF[0].abcfC;

			return 0;
		}

		/// <summary>
		/// TEXTMETRIC values are in device units of the font's selected size.
		/// </summary>
		public double GetGDIAscent(Font font)
		{
			TEXTMETRIC tm = GetFontMeasurements(font);
			return RoundAsDouble(tm.tmAscent);
		}

		public double GetGDIDescent(Font font)
		{
			TEXTMETRIC tm = GetFontMeasurements(font);
			return RoundAsDouble(tm.tmDescent);
		}

		public double GetGDITotalHeight(Font font)
		{
			TEXTMETRIC tm = GetFontMeasurements(font);
			return RoundAsDouble(tm.tmHeight);
		}

		public double GetGDIAverageWidth(Font font)
		{
			TEXTMETRIC tm = GetFontMeasurements(font);
			return tm.tmAveCharWidth;
		}

		/// <summary>
		/// For example, tmAscent 1800 at scale 0.0390625 gives 70.3125 → 1406.25 → 1406 → 70.3.
		/// </summary>
		public double GetXMLAscent(Font font, float scale)
		{
			TEXTMETRIC tm = GetFontMeasurements(font);
			return RoundAsDouble(tm.tmAscent * scale);
		}

		// after adapting for the scale, we are actually subtracting
		// the tmDescent again because the framwork minus the bottom descent
		public double GetXMLLeading(Font font, float scale)
		{
			TEXTMETRIC tm = GetFontMeasurements(font);
			return RoundAsDouble(tm.tmDescent * scale);
		}

		public string GetXMLForFont(int id, Font font, float scale,
			ArrayList curGlyphs, bool isSubscript, bool isSuperscript)
		{

			StringBuilder strBuilder = new StringBuilder();

			TEXTMETRIC tm = GetFontMeasurements(font);

			// if font is subscript or superscript
			string subsuper = "";
			// Subscript wins if both flags are set. The chosen text is placed in front of the font
			// name.
			if (isSubscript)
			{
				subsuper = "CQSubscript";
			}
			else if (isSuperscript)
			{
				subsuper = "CQSuperscript";
			}

			// Everything is lowercased later. The bold part carries a trailing space, so a bold
			// italic font gets "bold  italic" with two spaces.
			string strFlags = "unicode 32offsets widechars" 
				+ (font.Bold ? " bold " : "")
				+ (font.Italic ? " italic" : "");

			if (!applyScaling) scale = 1;
			// Name is the sub/superscript prefix, the fixed text, then the lowercased face name.
			// Descent and leading are both tmDescent times scale.
			strBuilder.Append(string.Format(
				"<edit-font id=\"{0}\" flags=\"{1}\" name=\"{6}ELTEFEN{2}\" ascent=\"{3}\" descent=\"{4}\" leading=\"{5}\" >\n",
				id,
				strFlags.ToLower(),
				font.Name.ToLower(),
				Round(tm.tmAscent * scale),
				Round(tm.tmDescent * scale),
				Round(tm.tmDescent * scale),
				subsuper
				)
				);

			int [] glyphCodeArray = new int[curGlyphs.Count];
			for (int i = 0; i < curGlyphs.Count; i++)
			{
				// Convert.ToInt32 accepts boxed chars or numbers, so the list may hold either. A
				// char gives its UTF-16 code.
				glyphCodeArray[i] = Convert.ToInt32(curGlyphs[i]);
			}

			// Glyphs come out in ascending code order. Duplicate codes are kept and produce
			// repeated glyph elements.
			Array.Sort(glyphCodeArray);

			foreach (int c in glyphCodeArray)
			{
				strBuilder.Append(GetGlyphOutlineDetails(font, (char)c, scale, isSubscript, isSuperscript));
			}
			

			strBuilder.Append("</edit-font>");

			return strBuilder.ToString();
		}

		public string GetXMLForFont(int id, Font font, float scale,
			ArrayList curGlyphs, string fileName)
		{
			// Creates or overwrites the file before any outline is generated. The output is always
			// neither subscript nor superscript.
			using (StreamWriter sw = new StreamWriter(fileName))
			{
				string text = GetXMLForFont(id, font, scale, curGlyphs, false, false);
				sw.Write(text);

				sw.Close();
				return text;
			}
		}
	}

	#region types and fields
	/// <summary>
	/// Layout matches the Win32 GLYPHMETRICS. gmCellIncX is the advance that GetTextSize reads.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct GLYPHMETRICS
	{
		public uint   gmBlackBoxX;
		public uint   gmBlackBoxY;
		[MarshalAs(UnmanagedType.Struct)]
		public POINT  gmptGlyphOrigin;
		public short   gmCellIncX;
		public short   gmCellIncY;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct SIZE
	{
		public int cX;
		public int cY;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct TEXTMETRIC
	{
		public int tmHeight;
		public int tmAscent;
		public int tmDescent;
		public int tmInternalLeading;
		public int tmExternalLeading;
		public int tmAveCharWidth;
		public int tmMaxCharWidth;
		public int tmWeight;
		public int tmOverhang;
		public int tmDigitizedAspectX;
		public int tmDigitizedAspectY;
		public char tmFirstChar;
		public char tmLastChar;
		public char tmDefaultChar;
		public char tmBreakChar;
		public byte tmItalic;
		public byte tmUnderlined;
		public byte tmStruckOut;
		public byte tmPitchAndFamily;
		public byte tmCharSet;
	}

	public struct OUTLINETEXTMETRIC
	{
		public uint otmSize;
		[MarshalAs(UnmanagedType.Struct)]
		public TEXTMETRIC otmTextMetrics;
		public byte otmFiller;
		[MarshalAs(UnmanagedType.Struct)]
		public PANOSE otmPanoseNumber;
		public uint otmfsSelection;
		public uint otmfsType;
		public int otmsCharSlopeRise;
		public int otmsCharSlopeRun;
		public int otmItalicAngle;
		public uint otmEMSquare;
		public int otmAscent;
		public int otmDescent;
		public uint otmLineGap;
		public uint otmsCapEmHeight;
		public uint otmsXHeight;
		[MarshalAs(UnmanagedType.Struct)]
		public RECT otmrcFontBox;
		public int otmMacAscent;
		public int otmMacDescent;
		public uint otmMacLineGap;
		public uint otmusMinimumPPEM;
		[MarshalAs(UnmanagedType.Struct)]
		public POINT otmptSubscriptSize;
		[MarshalAs(UnmanagedType.Struct)]
		public POINT otmptSubscriptOffset;
		[MarshalAs(UnmanagedType.Struct)]
		public POINT otmptSuperscriptSize;
		[MarshalAs(UnmanagedType.Struct)]
		public POINT otmptSuperscriptOffset;
		public uint otmsStrikeoutSize;
		public int otmsStrikeoutPosition;
		public int otmsUnderscoreSize;
		public int otmsUnderscorePosition;
		[MarshalAs(UnmanagedType.LPStr)]
		public string otmpFamilyName;
		[MarshalAs(UnmanagedType.LPStr)]
		public string otmpFaceName;
		[MarshalAs(UnmanagedType.LPStr)]
		public string otmpStyleName;
		[MarshalAs(UnmanagedType.LPStr)]
		public string otmpFullName;
	}

	public struct PANOSE
	{
		public byte bFamilyType;
		public byte bSerifStyle;
		public byte bWeight;
		public byte bProportion;
		public byte bContrast;
		public byte bStrokeVariation;
		public byte bArmStyle;
		public byte bLetterform;
		public byte bMidline;
		public byte bXHeight;
	}

	public struct POINT
	{
		public int x;
		public int y;
	}

	public struct POINTFX
	{
		[MarshalAs(UnmanagedType.Struct)]
		public FIXED x;

		[MarshalAs(UnmanagedType.Struct)]
		public FIXED y; 
	}
	
	/// <summary>
	/// A 16.16 fixed-point number: fract is the low word (fraction in 1/65536) and val is the
	/// signed integer part.
	/// </summary>
	public struct FIXED
	{
		public ushort fract;
		public short val;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct MAT2
	{
		[MarshalAs(UnmanagedType.Struct)]
		public FIXED eM11;
		[MarshalAs(UnmanagedType.Struct)]
		public FIXED eM12;
		[MarshalAs(UnmanagedType.Struct)]
		public FIXED eM21;
		[MarshalAs(UnmanagedType.Struct)]
		public FIXED eM22;
	}

	public struct RECT
	{
		public int left;
		public int top; 
		public int right;
		public int bottom;
	}

	public struct ABCFLOAT {
		public float		abcfA;
		public float		abcfB;
		public float		abcfC;
	}

	/// <summary>
	/// wType 1 is a line and 2 is a quadratic spline. cpfx POINTFX values follow the record
	/// directly.
	/// </summary>
	public struct TTPOLYCURVE
	{
		public ushort wType;
		public ushort cpfx;
	}

	/// <summary>
	/// cb is the byte length of the whole contour including this header. pfxStart is the contour's
	/// first point.
	/// </summary>
	public struct TTPOLYGONHEADER
	{
		public uint   cb;
		public uint   dwType;
		[MarshalAs(UnmanagedType.Struct)]
		public POINTFX pfxStart;
	}

	/// <summary>
	/// Values are byte offsets that GetFontDetail passes to Marshal.ReadInt32 on the outline text
	/// metrics block.
	/// </summary>
	public enum FontDetailsType
	{
		EmSquare = 0x5C,
		Ascent = 0x60,
		Descent = 0x64
	}
	#endregion
}
