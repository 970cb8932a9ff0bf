/*
 * Stands in for the status channel of the Flaunt SWF compiler: each message is appended to the
 * status file and raised at once, on the caller's thread.
 */
using System;
using System.IO;

namespace com.prividex.compatibility
{
	public delegate void StatusMessageDelegate(string message);

	public class StatusMessageEventPublisher
	{
		private string statusFile;

		public event StatusMessageDelegate StatusMessage;

		internal StatusMessageEventPublisher(string statusFile)
		{
			this.statusFile = statusFile;
		}

		public void Publish(string message)
		{
			File.AppendAllText(statusFile, DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
			if (StatusMessage != null)
				StatusMessage(message);
		}
	}
}
