/*
 * Reads a whole file into a byte array, opening it read-only, for callers that need a file's
 * contents in memory.
 */
using System;
using System.Xml;
using System.IO;

namespace Shared
{
	/// <summary>
	/// Summary description for FileEditor.
	/// </summary>
	public class FileEditor
	{
		public FileEditor()
		{
		}
		
		/// <summary>
		/// Add Resource - An important consideration is that the resources folder is created 
		/// when the document resources are copied.
		/// </summary>
		/// <param name="fileName">Name of the added file</param>
		public void		AddResource(string fileName)
		{
            
		}
		/// <summary>
		/// Replace resource.
		/// </summary>
		/// <param name="targetNode">Target Node</param>
		/// <param name="fileName">File Name</param>
		public void		ReplaceResource(XmlNode targetNode, string fileName)
		{
            
		}
		
		/// <summary>
		/// Get Byte Stream of a filename
		/// </summary>
		/// <param name="fileName">File of the filename</param>
		/// <returns></returns>
		public static byte[] GetByteStream(string fileName)
		{
			FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(fs);
			// The buffer is sized from the stream length at open time and filled by one ReadByte
			// call per byte, so a file of n bytes takes n calls; a missing file makes the
			// FileStream constructor throw.
			byte[] bt = new byte[fs.Length];
			
			for(int i = 0; i < fs.Length; i++)
			{
				bt[i] = br.ReadByte();
			}
  
			fs.Close();
			return bt;
		}
	}
}
