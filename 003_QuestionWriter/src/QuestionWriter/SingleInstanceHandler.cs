/*
 * Tells Main whether another copy of the program already runs for this user. The first copy opens
 * a lock file in the temporary folder, named after the main form's type and the user, and keeps a
 * lock on its first byte until the process ends; a later copy fails to take that lock. The lock is
 * a record lock of the operating system, so it works across processes under Mono as well, where
 * named mutexes and share modes do not reach other processes.
 */
using System;
using System.IO;

namespace QuestionWriter
{
	/// <summary>
	/// Detects a running instance through a lock file held for the life of the process.
	/// </summary>
	public class SingleInstanceHandler
	{
		/// <summary>
		/// Kept open so the lock lasts as long as this process.
		/// </summary>
		private static FileStream lockFile = null;

		private SingleInstanceHandler(){}

		/// <summary>
		/// Returns true only when another process holds the lock. Never throws: a failure to make
		/// or open the lock file counts as no other instance.
		/// </summary>
		/// <param name="mainFormType">type whose full name names the lock file</param>
		public static bool IsInstanceAlreadyRunning(Type mainFormType)
		{
			if(lockFile != null)
				return false;
			FileStream stream = null;
			try
			{
				string path = Path.Combine(Path.GetTempPath(), mainFormType.FullName + "." + Environment.UserName + ".lock");
				stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			}
			catch
			{
				return false;
			}
			try
			{
				stream.Lock(0, 1);
				lockFile = stream;
				return false;
			}
			catch(IOException)
			{
				stream.Close();
				return true;
			}
			catch
			{
				stream.Close();
				return false;
			}
		}
	}
}
