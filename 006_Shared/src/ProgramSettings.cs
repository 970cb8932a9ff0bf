/*
 * Holds the settings kept between runs in the settings file (AppSettings.set beside the
 * program): the culture, the number and list of recent files, the last folders used by the file
 * dialogs, the properties window size and the age after which cache files are deleted. Each value
 * is the text of one element under the root; the recent files are File elements of RecentFiles,
 * most recent first. ReadApplicationSettings fills the fields, SaveSettings writes them back.
 */
using System;
using System.Collections;
using System.Xml;
using Shared.Globalization;
using Shared.Xml;

namespace Shared
{
	public class ProgramSettings
	{
		public static XmlDocument settingsDocument;
		private static string settingsFilePath;

		public static ArrayList recentFiles = new ArrayList();
		public static string lastQwsPath = "";
		public static string lastQwfLoadPath = "";
		public static string lastQwfSavePath = "";
		public static string lastFlashQuestionPath = "";
		public static string lastResourcePath = "";
		public static int propertyWindowWidth;
		public static int propertyWindowHeight;
		public static TimeSpan cacheClearTimeSpan;

		public static void ReadApplicationSettings(string path)
		{
			settingsFilePath = path;
			XmlParser parser = new XmlParser(path, null);
			settingsDocument = parser.XmlDoc;
			Hashtable tags = parser.GetAllTags();

			lastQwsPath = (string)tags["LastQwsPath"] + "";
			lastQwfLoadPath = (string)tags["LastQwfLoadPath"] + "";
			lastQwfSavePath = (string)tags["LastQwfSavePath"] + "";
			lastFlashQuestionPath = (string)tags["LastFlashQuestionPath"] + "";
			lastResourcePath = (string)tags["LastResourcePath"] + "";
			propertyWindowWidth = int.Parse((string)tags["PropertyWindowWidth"]);
			propertyWindowHeight = int.Parse((string)tags["PropertyWindowHeight"]);
			cacheClearTimeSpan = TimeSpan.FromDays(double.Parse((string)tags["CacheClearDays"], System.Globalization.CultureInfo.InvariantCulture));

			recentFiles = new ArrayList();
			foreach(XmlNode file in settingsDocument.DocumentElement.SelectNodes("RecentFiles/File"))
				recentFiles.Add(file.InnerText);

			new GlobalizationInitializer(parser);
			if(GlobalizationInitializer.CurrentCulture != null)
				Constants.currentCulture = GlobalizationInitializer.CurrentCulture;
		}

		public static void SaveSettings()
		{
			SetValue("LastQwsPath", lastQwsPath);
			SetValue("LastQwfLoadPath", lastQwfLoadPath);
			SetValue("LastQwfSavePath", lastQwfSavePath);
			SetValue("LastFlashQuestionPath", lastFlashQuestionPath);
			SetValue("LastResourcePath", lastResourcePath);
			SetValue("PropertyWindowWidth", propertyWindowWidth.ToString());
			SetValue("PropertyWindowHeight", propertyWindowHeight.ToString());

			XmlNode files = settingsDocument.DocumentElement.SelectSingleNode("RecentFiles");
			files.RemoveAll();
			foreach(object file in recentFiles)
				files.AppendChild(settingsDocument.CreateElement("File")).InnerText = file.ToString();

			settingsDocument.Save(settingsFilePath);
		}

		private static void SetValue(string name, string value)
		{
			settingsDocument.DocumentElement.SelectSingleNode(name).InnerText = value;
		}
	}
}
