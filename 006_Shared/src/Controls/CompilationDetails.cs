/*
 * The body of the compile status window: a list of the compiler's progress lines over a Cancel
 * button. SendMessage is called from the compile thread, so it passes the line to the thread that
 * made the control. Cancel aborts the compile thread, clears Constants.currentlyCompiling
 * and closes the form that hosts this control; CanAbort enables the button.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class CompilationDetails : System.Windows.Forms.UserControl, ICompilationStatusHandler
	{
		private System.Windows.Forms.ListBox lstMessages;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnCancel;
		private Thread compilerThread;
		private bool canAbort;
		private Thread uiThread = Thread.CurrentThread;
		private SynchronizationContext uiContext;

		public CompilationDetails()
		{
			InitializeComponent();
			uiContext = SynchronizationContext.Current;
		}

		#region Component Designer generated code
		/// <summary>
		/// The list fills the control above a 32-pixel strip holding the Cancel button at its
		/// right.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstMessages = new System.Windows.Forms.ListBox();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstMessages
			// 
			this.lstMessages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstMessages.IntegralHeight = false;
			this.lstMessages.Name = "lstMessages";
			this.lstMessages.TabIndex = 0;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(400, 32);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.Location = new System.Drawing.Point(320, 5);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// CompilationDetails
			// 
			this.Controls.Add(this.lstMessages);
			this.Controls.Add(this.pnlButtons);
			this.Name = "CompilationDetails";
			this.Size = new System.Drawing.Size(400, 142);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region ICompilationStatusHandler Members

		public Thread CompilerThread
		{
			get {return compilerThread;}
			set {compilerThread = value;}
		}

		public bool CanAbort
		{
			get {return canAbort;}
			set {canAbort = value; btnCancel.Enabled = value;}
		}

		/// <summary>
		/// Appends the line and scrolls to it; from another thread the line is queued to the thread
		/// that made the control, whether or not the list has its handle yet.
		/// </summary>
		public void SendMessage(string message)
		{
			if (Thread.CurrentThread != uiThread)
			{
				uiContext.Post(delegate { SendMessage(message); }, null);
				return;
			}
			lstMessages.Items.Add(message);
			lstMessages.TopIndex = lstMessages.Items.Count - 1;
		}

		/// <summary>
		/// Shows the hosting form modally.
		/// </summary>
		public void ShowDialog(Form parent)
		{
			Form form = FindForm();
			if (form != null)
			{
				form.ShowDialog(parent);
			}
		}

		public void Reset()
		{
			lstMessages.Items.Clear();
		}

		/// <summary>
		/// Does nothing unless CanAbort is set.
		/// </summary>
		public void CancelCompile()
		{
			if (!canAbort)
			{
				return;
			}
			if (compilerThread != null && compilerThread.IsAlive)
			{
				compilerThread.Abort();
			}
			Constants.currentlyCompiling = false;
			Form form = FindForm();
			if (form != null)
			{
				form.Close();
			}
		}

		/// <summary>
		/// A thread cannot be started twice, so a restart only clears the list for the next run.
		/// </summary>
		public void RestartCompile()
		{
			Reset();
		}

		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			CancelCompile();
		}
	}
}
