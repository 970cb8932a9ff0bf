/*
 * Holds one application-wide tooltip with fixed delays and sets the width of a given tooltip
 * through a Win32 message. It also looks up localized node and property texts and help strings in
 * the node-system tables for the current language.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.Data;
using System.Reflection;

using Shared.DAL;
using Shared.Xml;

namespace Shared.Globalization
{
	public class Utilities
	{
		#region Private Datamembers

		private static ToolTip globalToolTip;

		#endregion

		#region DllImports

		[DllImport("user32.dll")]
		private static extern Int32 SendMessage(IntPtr hwnd, UInt32 msg, Int32 wParam, Int32 lParam);

		#endregion

		#region Constructors

		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		private Utilities()
		{
		}

		static Utilities()
		{
			// Delays are in milliseconds: 300 before showing, 1000 between tips and 15000 before
			// hiding.
			globalToolTip = new ToolTip();
			globalToolTip.InitialDelay = 300;
			globalToolTip.ReshowDelay = 1000;
			globalToolTip.AutoPopDelay = 15000;
		}

		#endregion

		#region Public Methods

		public static void InitializeToolTip(ToolTip toolTip, int width)
		{
			// The native tooltip window and user32 exist on Windows only; elsewhere the default
			// width stays.
			if(Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;
			// ToolTip does not expose its window handle publicly, so the handle is read through
			// reflection.
			Object o = typeof(ToolTip).InvokeMember("Handle",
				BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
				null, toolTip, null);

			IntPtr tipWindow = (IntPtr)o;
			// The width is sent as lParam of message 0x418 to the native tooltip window.
			SendMessage(tipWindow, 0x418, 0, width);
		}

		#endregion

		#region Public Properties

		public static ToolTip GlobalToolTip
		{
			get { return globalToolTip; }
		}

		#endregion

		#region Private Methods

		public static string GetNodeName(XmlNode xmlNode)
		{
			// The node's NID attribute serves as the key into the node language table.
			return GetNodeName(xmlNode.Attributes["NID"].Value);
		}

		public static string GetNodeName(string key)
		{
			return GetData("NLID", key, DataAccess.dsNodeSystem.NodeLanguages, "Text");
		}

		public static string GetPropertyName(string key)
		{
			return GetData("PLID", key, DataAccess.dsNodeSystem.PropertyLanguages, "Text");
		}

		public static string GetNodeHelp(XmlNode xmlNode)
		{
			return GetNodeHelp(xmlNode.Attributes["NID"].Value);
		}

		public static string GetNodeHelp(string key)
		{
			return GetData("NLID", key, DataAccess.dsNodeSystem.NodeLanguages, "Help");
		}

		public static string GetPropertyHelp(string key)
		{
			return GetData("PLID", key, DataAccess.dsNodeSystem.PropertyLanguages, "Help");
		}

		private static string GetData(string keyColumnName, string key, DataTable dtTable, string dataColumn)
		{
			// The key goes into the filter as is, so it must be a literal that DataTable.Select
			// accepts; e.g. key "7" with a current language id of 1 gives "LanguageID = 1 and NLID
			// = 7". Only the first matching row is used, and null is returned when no row matches.
			DataRow[] drs = dtTable.Select(String.Format("LanguageID = {0} and {1} = {2}", Constants.currentLanguageID.ToString(), keyColumnName, key));
			if (drs.Length > 0)
			{
				return drs[0][dataColumn].ToString();
			}

			return null;
		}

		#endregion
	}
}
