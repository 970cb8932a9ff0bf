/*
 * Shows the product name and version in a borderless window in the middle of the screen while
 * start-up finishes. Main shows it with ShowDialog, so it closes itself when its timer fires; a
 * click closes it sooner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Shared;

namespace QuestionWriter
{
	/// <summary>
	/// Start-up window that closes itself after a short time.
	/// </summary>
	public class SplashScreen : Form
	{
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Timer timer;
		private System.ComponentModel.IContainer components;

		public SplashScreen()
		{
			InitializeComponent();
			lblProduct.Text = Constants.productName + "\r\n\r\nVersion " + Constants.qwVersion;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblProduct = new System.Windows.Forms.Label();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblProduct.Click += new System.EventHandler(this.CloseSplash);
			// 
			// timer
			// 
			this.timer.Interval = 2000;
			this.timer.Tick += new System.EventHandler(this.CloseSplash);
			// 
			// SplashScreen
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(400, 200);
			this.Controls.Add(this.lblProduct);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			timer.Start();
		}

		private void CloseSplash(object sender, EventArgs e)
		{
			timer.Stop();
			Close();
		}
	}
}
