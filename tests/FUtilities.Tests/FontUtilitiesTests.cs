using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using FUtilities;
using Xunit;

// DejaVu Sans: 2048 units to the em, cell ascent 1901, descent 483. At 2048 pixels a unit is a pixel.
public class FontDescriptionTests
{
	[Fact]
	public void DescribesFontFromItsMetricsWithOneGlyphPerCharacter()
	{
		FontUtilities fu = new FontUtilities();
		Font font = new Font("DejaVu Sans", 24);	// 32 pixels to the em

		string xml = fu.GetXMLForFont(7, font, 1, new ArrayList { 'b', 'A' }, false, false);

		Assert.StartsWith("<edit-font id=\"7\" flags=\"unicode 32offsets widechars\" name=\"ELTEFENdejavu sans\" ascent=\"30\" descent=\"8\" leading=\"8\" >", xml);
		Assert.Equal(new[] { "65", "98" }, Regex.Matches(xml, "<glyph code=\"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
		Assert.EndsWith("</edit-font>", xml);
		Assert.Equal(2048, fu.GetEmSize("DejaVu Sans"));
	}
}

public class OutlineRules
{
	static readonly Font big = new Font("DejaVu Sans", 2048, GraphicsUnit.Pixel);

	// '_' lies below the baseline and left of the origin (x -20 to 1044, y -483 to -340): scaled by
	// 0.3 its points are negative fixed-point values with fractions.
	[Fact]
	public void ScaleGoesThroughFixedPointBothWays()
	{
		Assert.Equal("<glyph code=\"95\" advance=\"319.25\">\n<move x=\"313.2\" y=\"102\"/>\n<line dx=\"0\" dy=\"42.9\"/>\n"
			+ "<line dx=\"-319.2\" dy=\"0\"/>\n<line dx=\"0\" dy=\"-42.9\"/>\n<line dx=\"319.2\" dy=\"0\"/>\n</glyph>\n",
			new FontUtilities().GetGlyphOutlineDetails(big, '_', 0.3f, false, false));
	}

	// The pen, followed through the move and the relative curve steps, passes the on-curve points
	// of the counter of 'o', among them the ones a spline implies between two control points.
	[Fact]
	public void StepsFollowTheOutline()
	{
		string xml = new FontUtilities().GetGlyphOutlineDetails(big, 'o', 1, false, false);
		List<string> pen = new List<string>();
		double x = 0, y = 0;
		foreach (Match m in Regex.Matches(xml, "<(move|line|curve) (.*?)/>"))
		{
			double[] v = Regex.Matches(m.Groups[2].Value, "\"(.*?)\"").Cast<Match>().Select(a => double.Parse(a.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
			if (m.Groups[1].Value == "move") { x = y = 0; }
			x += v[0] + (v.Length > 2 ? v[2] : 0);
			y += v[1] + (v.Length > 2 ? v[3] : 0);
			pen.Add(Math.Round(x, 2) + "," + Math.Round(y, 2));
		}
		Assert.Equal(new[] { "627,-991", "393,-875.5", "307,-559", "392.5,-242.5", "627,-127", "860,-243", "946,-559", "860,-874.5", "627,-991", "627,-991" },
			pen.Take(10));
	}
}
