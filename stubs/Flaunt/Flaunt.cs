/*
 * Stands in for the Flaunt SWF compiler, which built the quiz movies from the exported XML. No
 * compiler for these movies is at hand, so writeSWF writes a valid SWF that renders nothing: one
 * empty frame and a Metadata tag carrying the export XML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using com.prividex.compatibility;

public class Flaunt
{
	private const int StageWidth = 550;
	private const int StageHeight = 400;

	/// <summary>
	/// How long writeSWF works after reading the XML, as a real compile takes time; 0 unless a
	/// test needs a compile still running.
	/// </summary>
	public static int CompileMilliseconds = 0;

	/// <summary>
	/// The stand-in needs no set-up.
	/// </summary>
	public static void init()
	{
	}

	/// <summary>
	/// Returns a new publisher that appends each message to statusFile.
	/// </summary>
	public static StatusMessageEventPublisher getStatusStream(string statusFile)
	{
		return new StatusMessageEventPublisher(statusFile);
	}

	/// <summary>
	/// Reads exportFolder + "export.xml" and writes the movie at swfPath. Returns false, after
	/// reporting why, when the XML is missing or not well formed.
	/// </summary>
	public static bool writeSWF(string exportFolder, string swfPath, string compilerTempDir, StatusMessageEventPublisher status, string compile, string responseMechanism, string academic)
	{
		string exportFile = exportFolder + "export.xml";
		status.Publish("Reading " + exportFile);
		if (!File.Exists(exportFile))
		{
			status.Publish("Missing " + exportFile);
			return false;
		}
		string text = File.ReadAllText(exportFile);
		System.Threading.Thread.Sleep(CompileMilliseconds);
		XmlDocument document = new XmlDocument();
		try
		{
			document.LoadXml(text);
		}
		catch (XmlException e)
		{
			status.Publish("Not well formed: " + e.Message);
			return false;
		}
		status.Publish(String.Format("Read {0} elements under {1}; mechanism {2}, compile {3}, academic {4}",
			document.GetElementsByTagName("*").Count, document.DocumentElement.Name, responseMechanism, compile, academic));

		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write(Encoding.ASCII.GetBytes("FWS"));
		writer.Write((byte)6);
		writer.Write((uint)0); // file length, filled in below
		writer.Write(Rect(StageWidth * 20, StageHeight * 20));
		writer.Write((ushort)(12 << 8)); // 12 frames a second, as 8.8 fixed point
		writer.Write((ushort)1);
		byte[] metadata = Encoding.UTF8.GetBytes(text + "\0");
		writer.Write((ushort)(77 << 6 | 0x3f)); // Metadata, long tag header
		writer.Write((uint)metadata.Length);
		writer.Write(metadata);
		writer.Write((ushort)(1 << 6)); // ShowFrame
		writer.Write((ushort)0); // End
		writer.Seek(4, SeekOrigin.Begin);
		writer.Write((uint)stream.Length);
		File.WriteAllBytes(swfPath, stream.ToArray());
		status.Publish("Wrote " + swfPath);
		return true;
	}

	/// <summary>
	/// A SWF RECT from (0, 0) to (width, height) in twips: 5 bits giving the field size, then
	/// Xmin, Xmax, Ymin and Ymax in 16 signed bits each.
	/// </summary>
	private static byte[] Rect(int width, int height)
	{
		int[] values = { 16, 0, width, 0, height };
		byte[] rect = new byte[9];
		int bit = 0;
		for (int v = 0; v < values.Length; v++)
			for (int i = (v == 0 ? 5 : 16) - 1; i >= 0; i--, bit++)
				if ((values[v] >> i & 1) != 0)
					rect[bit / 8] |= (byte)(0x80 >> bit % 8);
		return rect;
	}
}
