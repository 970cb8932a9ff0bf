/*
 * Gives the whole program its texts: messages through MessageManager, menu captions through
 * MenusManager, and error wording for the two error reports, each read from a string resource of
 * this assembly (Generics/SharedText, Generics/Menus, Generics/SharedExceptions) in the current UI
 * culture. A key missing from a resource is returned as it is, so a format call never gets null.
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace Shared.Miscellenous
{
	public static class Messages
	{
		private static ResourceManager rmMessages;
		private static ResourceManager rmExceptions;
		private static ResourceManager rmMenus;

		/// <summary>
		/// Set by Main before a fatal error is reported, so the report says the program ends.
		/// </summary>
		public static bool exitOnException = false;

		public static bool IsInitialized
		{
			get { return rmMessages != null; }
		}

		public static void InitializeMessages(string messagesBaseName, string exceptionsBaseName, string menusBaseName)
		{
			rmMessages = new ResourceManager(messagesBaseName, typeof(Messages).Assembly);
			rmExceptions = new ResourceManager(exceptionsBaseName, typeof(Messages).Assembly);
			rmMenus = new ResourceManager(menusBaseName, typeof(Messages).Assembly);
		}

		public static void Finalize()
		{
			foreach(ResourceManager rm in new ResourceManager[]{rmMessages, rmExceptions, rmMenus})
				if(rm != null)
					rm.ReleaseAllResources();
			rmMessages = rmExceptions = rmMenus = null;
		}

		private static string GetString(ResourceManager rm, string key)
		{
			string text = rm == null ? null : rm.GetString(key);
			return text == null ? key : text;
		}

		/// <summary>
		/// Reports an exception that a caller caught; it does not throw again.
		/// </summary>
		public static void ThrowGeneralError(Exception e)
		{
			string text = string.Format(GetString(rmExceptions, exitOnException ? "FatalError" : "GeneralError"), e.Message);
			MessageBox.Show(text, GetString(rmExceptions, "GeneralErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Reports that the Flash player could not be created or could not load a movie.
		/// </summary>
		public static void ThrowFlashPlayerError(Exception e)
		{
			string text = string.Format(GetString(rmExceptions, "FlashPlayerError"), e.Message);
			MessageBox.Show(text, GetString(rmExceptions, "FlashPlayerErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static DialogResult Show(string messageKey, string captionKey, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(MessageManager.GetString(messageKey), MessageManager.GetString(captionKey), buttons, icon);
		}

		public static class MessageManager
		{
			public static string GetString(string key)
			{
				return Messages.GetString(rmMessages, key);
			}

			public static void ThrowGeneralError(Exception e)
			{
				Messages.ThrowGeneralError(e);
			}
		}

		public static class MenusManager
		{
			public static string GetString(string key)
			{
				return Messages.GetString(rmMenus, key);
			}
		}
	}
}
