/*
 * Prints the XML font description of a few characters: FontExample [family] [characters],
 * by default "DejaVu Sans" and "Ab!".
 */
using System;
using System.Collections;
using System.Drawing;
using FUtilities;

class Program
{
	static void Main(string[] args)
	{
		Font font = new Font(args.Length > 0 ? args[0] : "DejaVu Sans", 24);
		ArrayList chars = new ArrayList((args.Length > 1 ? args[1] : "Ab!").ToCharArray());
		Console.WriteLine(new FontUtilities().GetXMLForFont(1, font, 1, chars, false, false));
	}
}
