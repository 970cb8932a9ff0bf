/*
 * Defines the status window contract for a background compilation. It holds the compiler thread
 * and whether that thread may be aborted, and it collects appended progress messages. It can be
 * shown modelessly or as a dialog over a parent form, hidden, reset, and used to cancel or restart
 * compiling.
 */
using System.Resources;
using System.Windows.Forms;
using System.Threading;

namespace Shared
{
	public interface ICompilationStatusHandler
	{
		/// <summary>
		/// Gets or sets the compiler thread
		/// </summary>
		Thread CompilerThread
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets if you can abort the compiler
		/// </summary>
		bool CanAbort
		{
			get;
			set;
		}

		/// <summary>
		/// Sends the message as string and appends the message
		/// </summary>
		/// <param name="message"></param>
		void SendMessage(string message);

		/// <summary>
		/// Shows the text as a form
		/// </summary>
		void Show();

		/// <summary>
		/// Shows the form in a dialog
		/// </summary>
		/// <param name="parent"></param>
		void ShowDialog(Form parent);

		/// <summary>
		/// Hides the form
		/// </summary>
		void Hide();

		/// <summary>
		/// Resets 
		/// </summary>
		void Reset();

		/// <summary>
		/// Cancels the compile process
		/// </summary>
		void CancelCompile();

		/// <summary>
		/// Restarts the compile process
		/// </summary>
		void RestartCompile();
	}
}
