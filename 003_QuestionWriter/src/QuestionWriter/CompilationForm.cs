/*
 * Hosts a CompilationDetails control that fills the window, and passes every
 * ICompilationStatusHandler call on to it, so the form keeps no build state of its own. A caller
 * sets CompilerThread and CanAbort, then calls ShowDialog, which blocks in a modal loop until the
 * form closes. Messages, reset, cancel and restart go straight to the inner control. Hide closes
 * the form rather than hiding it, and that is what ends the modal loop.
 */
#region Using Directives

using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Shared;
using Shared.Controls;
using Shared.BaseForms;
#endregion

namespace QuestionWriter
{
	/// <summary>
	/// Summary description for CompilationForm.
	/// </summary>
	public class CompilationForm : BaseForm, ICompilationStatusHandler
	{
		private CompilationDetails compilationDetails;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The context of the thread that made the form, where Hide closes it.
		/// </summary>
		private SynchronizationContext uiContext;

		public CompilationForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			uiContext = SynchronizationContext.Current;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.compilationDetails = new Shared.Controls.CompilationDetails();
            this.SuspendLayout();
            // 
            // compilationDetails
            // 
            this.compilationDetails.CanAbort = true;
            this.compilationDetails.CompilerThread = null;
            this.compilationDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.compilationDetails.Location = new System.Drawing.Point(0, 0);
            this.compilationDetails.Name = "compilationDetails";
            this.compilationDetails.Size = new System.Drawing.Size(400, 142);
            this.compilationDetails.TabIndex = 0;
            // 
            // CompilationForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(400, 142);
            this.Controls.Add(this.compilationDetails);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "CompilationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.Text = "Compiling. Please Wait.";
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Returns the inner control as the interface, so callers can report to it without going
        /// through the form.
        /// </summary>
        public ICompilationStatusHandler CompilationDetails {
            get { return compilationDetails; }
        }

		#region ICompileStatus Members
		public void SendMessage(string message) {
            compilationDetails.SendMessage(message);
		}

		public void Reset() {
			compilationDetails.Reset();
		}
        
        /// <summary>
        /// Shows the inner control before entering the modal loop, because base.ShowDialog does not
        /// return until the form closes. A null parent gives a modal window with no owner.
        /// </summary>
        public void ShowDialog(Form parent) {
            compilationDetails.Show();
            if(parent!=null)
                base.ShowDialog(parent);
            else
                base.ShowDialog();
        }
        
        public System.Threading.Thread CompilerThread {
            get {
                return compilationDetails.CompilerThread;
            }
            set {
                compilationDetails.CompilerThread = value;
            }
        }
		
        public bool CanAbort {
            get {
                return compilationDetails.CanAbort;
            }
            set {
                compilationDetails.CanAbort = value;
            }
        }

		public void CancelCompile() {
			compilationDetails.CancelCompile();
		}

        public void RestartCompile()
        {
            compilationDetails.RestartCompile();
        }

        /// <summary>
        /// This explicit implementation opens the form without blocking, while ShowDialog opens it
        /// modally.
        /// </summary>
        void ICompilationStatusHandler.Show()
        {
            Show();
        }
        
        /// <summary>
        /// Because this member uses new, callers that hold the form through a Control or Form
        /// reference get the base Hide, which only hides the window and leaves it open.
        /// </summary>
        public new void Hide() {
            // The compile thread calls this, possibly before ShowDialog has made the window, and
            // a form closed without its window is disposed; on the form's own thread the close
            // comes once the modal loop runs.
            uiContext.Post(delegate { Close(); }, null);
        }
      #endregion
    }
}
