/*
 * Writes each export into a folder next to the quiz file and fills it. The QTI, QTI 2 and QML
 * paths run QtiBuilder into that folder; the two QTI paths then extract the resources that media
 * nodes refer to. The HTML and SCORM paths first collect numbered values with getReplacementList.
 * They then copy every template file while replacing {0}, {1} and so on through
 * CopyFileMakingReplacements, and hand the document to XanderExporter to compile the Flash movie.
 * Initialize must run first because it creates the target folder. All quiz values are read through
 * PropertyShared.GetValue, using rows of DataAccess.dsNodeSystem.Properties that are found by
 * numeric key.
 */
using System;
using System.Collections;
using System.IO  ;
using System.Text;
using System.Windows.Forms ;
using System.Xml;
using System.Data;
using Shared ;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using Shared.DAL;

namespace Export
{
	/// <summary>
	/// Holds only static members; the private constructor prevents instances.
	/// </summary>
	public class Exporting
	{
		private Exporting()
		{
		}
		#region "Method: Initialize"
		/// <summary>
		/// Method creates the directory into which the export is to be done.
		/// </summary>
		/// <param name="qwfPath">Qwf path.</param>
		/// <param name="ext">Export type.</param>
		public static string Initialize(string qwfPath, string ext)
		{
			// Splits the path at its last backslash. For example, "C:\q\test.qwf" gives lastIndex
			// 4, destinationDir "C:\q\" and fileName Substring(5, 13-4-5) = "test", so the result
			// is "C:\q\test - QTIExport\".
			int lastIndex = qwfPath.LastIndexOf("\\") ;
			string destinationDir = qwfPath.Substring(0, lastIndex+1) ;
			// The length drops the last four characters, so the path must end in a dot and a
			// three-letter extension.
			string fileName = qwfPath.Substring(lastIndex + 1, qwfPath.Length - lastIndex - 5) ;
			string directoryPath = destinationDir+fileName + ext + "\\" ;
			// CreateDirectory succeeds when the folder already exists, so earlier files in it
			// remain and may be overwritten.
			Directory.CreateDirectory(directoryPath) ;
			return directoryPath ;
		}
		#endregion "Method: Initialize"

		#region "Method: ExportToQti"
		/// <summary>
		/// Method is used to perform the export to QTI.
		/// </summary>
		/// <param name="qwfPath">Qwf path.</param>
		/// <param name="xmlDoc">Xml document.</param>
		/// <param name="xmlnsmgr">Xml namespace manager.</param>
		public static void ExportToQti(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr)
		{
			string directoryPath = Exporting.Initialize(qwfPath, " - QTIExport");

			// The QTI markup always goes to document.xml at the root of the export folder.
			QtiBuilder qbuild = new QtiBuilder(xmlDoc, xmlnsmgr, directoryPath + "document.xml", BuildType.QtiExport, null);
			qbuild.Build(BuildType.QtiExport);

			XmlNode styleNode = xmlDoc.DocumentElement.SelectSingleNode("Style");

			// These are parallel arrays: each media Type string is paired with the
			// properties-table key at the same index, and the Hashtable maps Type to key.
			int[] fileIDs = {123, 274, 279, 118};
			string[] mediaNodes = {"FlashNode", "AudioNode", "VideoNode", "ImageNode"};
			Hashtable fileAssociation = new Hashtable();
			fileAssociation.Add(mediaNodes[0], fileIDs[0]);
			fileAssociation.Add(mediaNodes[1], fileIDs[1]);
			fileAssociation.Add(mediaNodes[2], fileIDs[2]);
			fileAssociation.Add(mediaNodes[3], fileIDs[3]);

			XmlNode nodeArea = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
			// Because the expression starts with //, it searches the whole document and not only
			// the nodes beneath nodeArea.
			XmlNodeList nodeList = nodeArea.SelectNodes(String.Format("//Node[@Type='{0}' or @Type='{1}' or @Type='{2}' or @Type='{3}']", mediaNodes[0], mediaNodes[1], mediaNodes[2], mediaNodes[3]));

			foreach (XmlNode assessNode in nodeList)
			{
				// The XPath selects only the four Types in the map, so every lookup here finds a
				// key.
				DataRow row = DataAccess.dsNodeSystem.Properties.Rows.Find(fileAssociation[assessNode.Attributes["Type"].Value]);
				string value = PropertyShared.GetValue(assessNode, styleNode, row, xmlnsmgr, null, false);
				// Each media value is handed to NodeShared.ExtractResource together with the
				// export folder.
				NodeShared.ExtractResource(value, xmlDoc, directoryPath);
			}
		}
		#endregion "Method: ExportToQti"

		#region "Method: ExportToQti2"
		/// <summary>
		/// Method is used to perform the export to QTI2.
		/// </summary>
		/// <param name="qwfPath">Qwf path.</param>
		/// <param name="xmlDoc">Xml document.</param>
		/// <param name="xmlnsmgr">Xml namespace manager.</param>
		public static void ExportToQti2(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr)
		{
			// This differs from ExportToQti only in the folder suffix and in the build type given
			// to QtiBuilder.
			string directoryPath = Exporting.Initialize(qwfPath, " - QTI2Export");

			QtiBuilder qbuild = new QtiBuilder(xmlDoc, xmlnsmgr, directoryPath + "document.xml", BuildType.Qti2Export, null);
			qbuild.Build(BuildType.Qti2Export);

			XmlNode styleNode = xmlDoc.DocumentElement.SelectSingleNode("Style");

			int[] fileIDs = {123, 274, 279, 118};
			string[] mediaNodes = {"FlashNode", "AudioNode", "VideoNode", "ImageNode"};
			Hashtable fileAssociation = new Hashtable();
			fileAssociation.Add(mediaNodes[0], fileIDs[0]);
			fileAssociation.Add(mediaNodes[1], fileIDs[1]);
			fileAssociation.Add(mediaNodes[2], fileIDs[2]);
			fileAssociation.Add(mediaNodes[3], fileIDs[3]);

			XmlNode nodeArea = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
			XmlNodeList nodeList = nodeArea.SelectNodes(String.Format("//Node[@Type='{0}' or @Type='{1}' or @Type='{2}' or @Type='{3}']", mediaNodes[0], mediaNodes[1], mediaNodes[2], mediaNodes[3]));

			foreach (XmlNode assessNode in nodeList)
			{
				DataRow row = DataAccess.dsNodeSystem.Properties.Rows.Find(fileAssociation[assessNode.Attributes["Type"].Value]);
				string value = PropertyShared.GetValue(assessNode, styleNode, row, xmlnsmgr, null, false);
				NodeShared.ExtractResource(value, xmlDoc, directoryPath);
			}
		}
		#endregion "Method: ExportToQti2"
		
		#region "Method: getReplacementList"
		/// <summary>
		/// Method gets the replacement list.
		/// </summary>
		/// <param name="xmlDoc">Xml document.</param>
		/// <param name="xmlnsmgr">Xml namespace manager.</param>
		/// <param name="dirName">Directory name.</param>
		/// <param name="flashFileName">Flash file name.</param>
		/// <returns>ArrayList of replacements.</returns>
		public static ArrayList getReplacementList(XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, string dirName, string flashFileName)
		{
			ArrayList replacementList = new ArrayList();

			// The first node under the structure root is treated as the assessment; all of its
			// values are resolved against the document's Style block.
			XmlNode assessNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
			XmlNode styleNode = xmlDoc.DocumentElement.SelectSingleNode("Style");

			/***************** Title *************************/
			DataRow row = DataAccess.dsNodeSystem.Properties.Rows.Find(25);
			// Item 0 of the list, which fills placeholder {0} in the templates.
			string title = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, styleNode, 25, false, ";", 0);

			replacementList.Add(title);

			/************** Background color ****************/
			row = DataAccess.dsNodeSystem.Properties.Rows.Find(230);
			// Placeholder {1}. Unlike most lookups here, this passes true as the last GetValue
			// argument.
			string bgColor = PropertyShared.GetValue( assessNode, styleNode, row, xmlnsmgr, null, true ) ;

			replacementList.Add(bgColor);

			/**************  Width and Height ************************/
			string width = "100%", height = "100%";
			bool fixedSize = true;

			// fixedSize is true only when property 411 reads "false" in any letter case; only
			// then are width and height read from rows 33 and 32, otherwise both stay "100%".
			fixedSize = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, styleNode, 411, false, ";", 0).ToLower().Equals("false");
			if (fixedSize)
			{
				row = DataAccess.dsNodeSystem.Properties.Rows.Find(33);
				width = PropertyShared.GetValue( assessNode, styleNode, row, xmlnsmgr, null, true ) ;

				row = DataAccess.dsNodeSystem.Properties.Rows.Find(32);
				height = PropertyShared.GetValue( assessNode, styleNode, row, xmlnsmgr, null, true ) ;
			}

			// Placeholders {2} and {3}.
			replacementList.Add(width);
			replacementList.Add(height);

			/******** Name, description and email id of the author *******/
			row = DataAccess.dsNodeSystem.Properties.Rows.Find(329);
			// Placeholders {4}, {5} and {6}; the author and the description are escaped, but the
			// email at {5} is not.
			string author =  PropertyShared.GetValue( assessNode, styleNode, row, xmlnsmgr, null, false ) ;
			author = QtiBuilder.EscapeString(author);
			replacementList.Add(author);

			row = DataAccess.dsNodeSystem.Properties.Rows.Find(326);
			string authorEmail = PropertyShared.GetValue( assessNode, styleNode, row, xmlnsmgr, null, false ) ;
			replacementList.Add(authorEmail);

			row = DataAccess.dsNodeSystem.Properties.Rows.Find(328);
			string desc = PropertyShared.GetValue( assessNode, styleNode, row, xmlnsmgr, null, false ) ;
			desc = QtiBuilder.EscapeString(desc);
			replacementList.Add(desc);

			/**************** Keywords ***********************/
			row = DataAccess.dsNodeSystem.Properties.Rows.Find(327);
			string keywords =  PropertyShared.GetValue( assessNode, styleNode, row, xmlnsmgr, null, false ) ;

			//adding the assessment keywords
			string[] sArray = keywords.Split(new char[] {'&'});
			string template = "<keyword><langstring>{0}</langstring></keyword>";
			StringBuilder sb = new StringBuilder();
			// Keywords are stored as '&'-separated URL-encoded pieces, and empty pieces are
			// skipped. For example, "math&&algebra" gives two keyword elements, followed by the
			// three fixed ones.
			foreach (string s in sArray)
			{
				if (s.Length > 0)
					sb.AppendFormat(template, QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.UrlDecode(s)));
			}
			
			//now always making the keywords Assessment, Test, and Quiz
			sb.Append("<keyword><langstring>Quiz</langstring></keyword>");
			sb.Append("<keyword><langstring>Test</langstring></keyword>");
			sb.Append("<keyword><langstring>Assessment</langstring></keyword>");
			// Placeholder {7}.
			keywords = sb.ToString();

			replacementList.Add(keywords);

			/***************** Resource *************************/
			ArrayList al = new ArrayList(Directory.GetFiles(dirName));
			template = "<file href=\"{0}\"/>";
			// The builder is reused for the resource list, so it must be cleared of the keyword
			// markup first.
			sb.Remove(0, sb.Length);

			foreach (string path in al)
			{
				// Each file in the template folder is listed by its bare name, in the order
				// Directory.GetFiles returns them.
				sb.AppendFormat(template, Path.GetFileName(path));
			}

			// The skin is always exported.
			// So, if it was not included in the HTML file list earlier,
			// include it now.
			if (!al.Contains(dirName + "qwsco.swf"))
			{
				// GetFiles returns full paths, so a skin that is already present is matched only
				// when dirName ends with a backslash.
				sb.AppendFormat(template, "qwsco.swf");
			}

			string fileResource = sb.ToString();

			// Placeholder {8}.
			replacementList.Add(fileResource);

			/************** Swf file name ****************/
			replacementList.Add(flashFileName);

			// Placeholders {9} and {10}: the movie name as the caller passed it, followed by a
			// fixed string.
			replacementList.Add("6,0,47,0");

			string flashid = "";
			// Placeholders {11} and {12}.
			flashid = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, styleNode, 330, false, ";", 0);
			replacementList.Add(flashid);

			string email = "";
			email = getEscapedValueForAssessmentStatic(assessNode, xmlnsmgr, styleNode, 331, false, ";", 0);
			replacementList.Add(email);

			// The index of each item is its placeholder number, so reordering the Add calls
			// changes the output of every template.
			return replacementList;
		}
		#endregion "Method: getReplacementList"

		#region "Method: CopyFileMakingReplacements"
		/// <summary>
		/// Method copies files making replacement.
		/// </summary>
		/// <param name="sourceFile">Source file.</param>
		/// <param name="destinationFile">Destination file.</param>
		/// <param name="replacements">Replacements.</param>
		public static void CopyFileMakingReplacements(string sourceFile, string destinationFile, ArrayList replacements)
		{
			// The whole template is read as text.
			StreamReader sr = new StreamReader(sourceFile);
			string file = sr.ReadToEnd();
			sr.Close();

			for (int i = 0; i < replacements.Count; i++)
			{
				// Each "{i}" is replaced literally. "{1}" does not match inside "{10}" because the
				// closing brace must follow directly.
				file = file.Replace("{" + i + "}", (string)replacements[i]);
			}

			// StreamWriter overwrites any existing destination file.
			StreamWriter sw = new StreamWriter(destinationFile);
			sw.Write(file);
			sw.Close();
		}
		#endregion "Method: CopyFileMakingReplacements"

		#region "Method: PublishToHTML"
		/// <summary>
		/// Method publishes the QWF to HTML.
		/// </summary>
		/// <param name="qwfPath">Qwf path.</param>
		/// <param name="xmlDoc">Xml document.</param>
		/// <param name="xmlnsmgr">Xml namespace manager.</param>
		/// <param name="compilationStatus">Compilation status handler.</param>
		/// <param name="callback">Callback on completion.</param>
		public static void PublishToHTML(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, ICompilationStatusHandler compilationStatus, CompilationCompleteCallback callback)
		{
			// For example, "quiz.qwf" becomes "quiz.swf", which is then escaped.
			string swfFile = System.IO.Path.GetFileName(qwfPath);
			swfFile = swfFile.Substring(0, swfFile.LastIndexOf(".") + 1) + "swf";
			swfFile = QtiBuilder.EscapeString(swfFile);

			// The resource list is built from the HTML template folder, which holds the same files
			// copied below.
			ArrayList arList = Exporting.getReplacementList(xmlDoc, xmlnsmgr, Constants.strPath + "Publishing\\HTML\\", swfFile);
			ArrayList al = new ArrayList(Directory.GetFiles(Constants.strPath + "Publishing\\HTML\\"));

			string directoryPath = Exporting.Initialize(qwfPath, " - HtmlExport");
			foreach (string s in al)
			{
				// Taking the last segment after a backslash leaves the bare file name.
				string[] splitStr = s.Split("\\".ToCharArray(), 500);
				string fileName = splitStr[splitStr.Length - 1];
				Exporting.CopyFileMakingReplacements(Constants.strPath + "Publishing\\HTML\\" + fileName, directoryPath + fileName, arList);
			}

			// A quiz whose path ends in debug.qwf or debug.qwz passes false as the exporter's last
			// argument; every other quiz passes true.
			bool stripXmlIds = !qwfPath.EndsWith("debug.qwf") && !qwfPath.EndsWith("debug.qwz");
			// The movie is compiled from a work folder under the application directory into the
			// export folder, and progress goes to compilationStatus and callback.
			XanderExporter cc = new XanderExporter(xmlDoc, xmlnsmgr, Application.StartupPath + "\\TempExport", directoryPath + swfFile, compilationStatus, callback, "html", stripXmlIds);
			cc.Export(BuildType.FlashCompiler);
		}
		#endregion "Method: PublishToHTML"

		#region "Method: getEscapedValueForAssessmentStatic"
		/// <summary>
		/// Method gets the escaped value for assessment static.
		/// </summary>
		/// <param name="assessNode">Assessment node.</param>
		/// <param name="xmlnsmgr">Xml namespace manager.</param>
		/// <param name="styleNode">Style node.</param>
		/// <param name="idNumber">Id number.</param>
		/// <param name="isStyle">Whether is style is to be considered.</param>
		/// <param name="delimiter">Delimiter.</param>
		/// <param name="theIndex">Index of the array.</param>
		/// <returns>The escaped value.</returns>
		public static string getEscapedValueForAssessmentStatic(XmlNode assessNode, XmlNamespaceManager xmlnsmgr, XmlNode styleNode, int idNumber, bool isStyle, string delimiter, int theIndex)
		{
			// The value is read without style-only lookup; the isStyle parameter is not used.
			DataRow row = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
			string value = PropertyShared.GetValue( assessNode, styleNode, row, xmlnsmgr, null, false ) ;
			// The piece at theIndex is extracted from the delimiter-separated value and then
			// escaped, so callers receive markup-safe text.
			value = QtiBuilder.EscapeString(Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex));
			return value;
		}
		#endregion "Method: getEscapedValueForAssessmentStatic"

		#region "Method: PublishToSCORM"
		/// <summary>
		/// Method publishes the QWF to SCORM.
		/// </summary>
		/// <param name="qwfPath">Qwf path.</param>
		/// <param name="xmlDoc">Xml document.</param>
		/// <param name="xmlnsmgr">Xml namespace manager.</param>
		/// <param name="compilationStatus">Compilation status handler.</param>
		/// <param name="fileNameAddendum">File name addendum.</param>
		/// <param name="directoryName">Directory name.</param>
		/// <param name="callback">Callback on completion.</param>
		public static void PublishToSCORM(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, ICompilationStatusHandler compilationStatus, string fileNameAddendum, string directoryName, CompilationCompleteCallback callback)
		{
			// fileNameAddendum names the export folder, and directoryName names the template
			// subfolder under Constants.strPath, including its trailing separator.
			string directoryPath = Exporting.Initialize(qwfPath, fileNameAddendum);

			// SCORM output always uses the movie name qwsco.swf, given as a full path.
			string swfFile = directoryPath + "qwsco.swf";

			ArrayList arList = Exporting.getReplacementList(xmlDoc, xmlnsmgr, Constants.strPath + directoryName, swfFile);
			ArrayList al = new ArrayList(Directory.GetFiles(Constants.strPath + directoryName));

			foreach (string s in al)
			{
				string[] splitStr = s.Split("\\".ToCharArray(), 500);
				string fileName = splitStr[splitStr.Length - 1];
				Exporting.CopyFileMakingReplacements(Constants.strPath + directoryName + fileName, directoryPath + fileName, arList);
			}

			bool stripXmlIds = !qwfPath.EndsWith("debug.qwf") && !qwfPath.EndsWith("debug.qwz");
			// The compiled movie is written straight to the full qwsco.swf path inside the export
			// folder.
			XanderExporter cc = new XanderExporter(xmlDoc, xmlnsmgr, Application.StartupPath + "\\TempExport", swfFile, compilationStatus, callback, "scorm", stripXmlIds);
			cc.Export(BuildType.FlashCompiler);
		}
		#endregion "Method: PublishToSCORM"

		#region "Method: Compress"
		/// <summary>
		/// Method compress the directories into zip file.
		/// </summary>
		/// <param name="sourceDir">Source directory.</param>
		/// <param name="zipFileName">Zip file name.</param>
		public static void Compress(string sourceDir, string zipFileName)
		{
			// Only the top-level files are added, and subfolders are not descended into.
			string[] fileNames = Directory.GetFiles(sourceDir);
			Crc32 crc = new Crc32();
			// SetLevel takes a value from 0 to 9, and 6 is a medium trade-off between size and
			// speed.
			ZipOutputStream s = new ZipOutputStream(File.Create(zipFileName));

			s.SetLevel(6);
			
			foreach (string file in fileNames)
			{
				// Each file is read wholly into memory so that its CRC can be computed before the
				// entry is written.
				FileStream fs = File.OpenRead(file);
			
				byte[] buffer = new byte[fs.Length];
				fs.Read(buffer, 0, buffer.Length);
				// Entry names are bare file names, so the archive is flat.
				ZipEntry entry = new ZipEntry(file.Substring(file.LastIndexOf("\\") + 1));
				entry.DateTime = DateTime.Now;
			
				// set Size and the crc, because the information
				// about the size and crc should be stored in the header
				// if it is not set it is automatically written in the footer.
				// (in this case size == crc == -1 in the header)
				// Some ZIP programs have problems with zip files that don't store
				// the size and crc in the header.
				entry.Size = fs.Length;
				fs.Close();
			
				crc.Reset();
				crc.Update(buffer);
			
				// The CRC covers exactly the bytes that are written below.
				entry.Crc = crc.Value;
            
				// The size and CRC must be set before PutNextEntry so that they go into the local
				// header.
				s.PutNextEntry(entry);
			
				s.Write(buffer, 0, buffer.Length);   
			}

			// Finish writes the central directory, and Close then releases the underlying file.
			s.Finish();
			s.Close();
		}
		#endregion "Method: Compress"

		#region "Method: PublishToQMPerception"
		/// <summary>
		/// Method publishes the QWF to QM Perception.
		/// </summary>
		/// <param name="qwfPath">Qwf path.</param>
		/// <param name="xmlDoc">Xml document.</param>
		/// <param name="xmlnsmgr">Xml namespace manager.</param>
		/// <param name="compilationStatus">Compilation status handler.</param>
		/// <param name="callback">Callback on completion.</param>
		public static void PublishToQMPerception(string qwfPath, XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, ICompilationStatusHandler compilationStatus, CompilationCompleteCallback callback)
		{
			string directoryPath = Exporting.Initialize(qwfPath, " - QMPerceptionExport");
			
			string encodedQmlFile = System.IO.Path.GetFileName(qwfPath);
			// For example, "quiz.qwf" gives "quiz", so the files become quiz.qml and quiz.swf in
			// the export folder.
			encodedQmlFile = encodedQmlFile.Substring(0, encodedQmlFile.LastIndexOf("."));
			encodedQmlFile = QtiBuilder.EscapeString(encodedQmlFile);
			QtiBuilder qmlBuilder = new QtiBuilder(xmlDoc, xmlnsmgr, directoryPath + encodedQmlFile + ".qml", BuildType.QMLExport, null);
			qmlBuilder.Build(BuildType.QMLExport);

			bool stripXmlIds = !qwfPath.EndsWith("debug.qwf") && !qwfPath.EndsWith("debug.qwz");
			// The movie is compiled next to the .qml file and shares its base name.
			XanderExporter cc = new XanderExporter(xmlDoc, xmlnsmgr, Application.StartupPath + "\\TempExport", directoryPath + encodedQmlFile + ".swf", compilationStatus, callback, "questionmark", stripXmlIds);
			cc.Export(BuildType.FlashCompiler);
		}
		#endregion "Method: PublishToQMPerception"
	}
}
