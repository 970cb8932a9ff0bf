#region Using Directives
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Shared;
using Shared.BaseForms;
using Shared.Miscellenous;
#endregion Using Directives

namespace QuestionWriter
{
	/// <summary>
	/// Summary description for About.
	/// </summary>
	public class About : BaseForm
  {
    #region Private Fields
    private System.Windows.Forms.Label lblLicense;
    private System.Windows.Forms.Label lblDevelopmentTeam;
    private System.Windows.Forms.TextBox txtVersionInfo;
    private System.Windows.Forms.Label lblProductInformation;
    private System.Windows.Forms.Button bnOk;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    #endregion Private Fields
    
    #region Constructor

    public About()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
      // InitializeComponent sets Text to a fixed caption, and this line runs after it, so this
      // title is the one that shows.
      this.Text = Constants.productName;

      lblProductInformation.Text = Constants.productName + "\r\n\r\nCopyright © 2003-2006 Contoso Learning Ltd.\r\n";
      // The box is read-only and does not wrap, so each version stays on its own line and can
      // still be selected and copied.
      txtVersionInfo.Text = String.Format("Question Writer Assembly Version:  {0}\r\nFlaunt Assembly Version:  {1}", Constants.qwVersion, Constants.flauntVersion);
               
      // Puts the caret at the start with nothing selected, so the version text does not open
      // highlighted.
      txtVersionInfo.SelectionStart = 0;
      txtVersionInfo.SelectionLength = 0;
      lblLicense.Text = "This product is licensed under the terms of the End-User\nLicense Agreement to:\n" + Utilities.GetStringLicenseInfo();
      lblDevelopmentTeam.Text = "Credits:\n\nSolution Architect:  John Smith.\nProduct Designer:  Jane Doe.\nQuality Assurance:  Dr. Alex Carter.\nSoftware Engineers:  Sam Taylor,\nChris Morgan, Pat Jordan, \nLee Parker, Robin Hayes.\nDesigners:  Casey Reed, Jamie Brooks, Drew Ellis, \nTaylor Quinn, Morgan Blake.\n\nPortions of the user interface components are built using \nMagic Library (http://www.dotnetmagic.com/). \nMacromedia® Flash® Enabled.";
    }
    #endregion Constructor

    #region Methods

    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
			// components stays null unless the designer adds container-owned components, so the
			// check avoids disposing nothing.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
    #endregion Dispose
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(About));
      this.txtVersionInfo = new System.Windows.Forms.TextBox();
      this.lblLicense = new System.Windows.Forms.Label();
      this.lblDevelopmentTeam = new System.Windows.Forms.Label();
      this.lblProductInformation = new System.Windows.Forms.Label();
      this.bnOk = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // txtVersionInfo
      // 
      this.txtVersionInfo.AutoSize = false;
      this.txtVersionInfo.BackColor = System.Drawing.Color.White;
      this.txtVersionInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.txtVersionInfo.Cursor = System.Windows.Forms.Cursors.IBeam;
      this.txtVersionInfo.Location = new System.Drawing.Point(114, 56);
      this.txtVersionInfo.Multiline = true;
      this.txtVersionInfo.Name = "txtVersionInfo";
      this.txtVersionInfo.ReadOnly = true;
      this.txtVersionInfo.Size = new System.Drawing.Size(448, 32);
      this.txtVersionInfo.TabIndex = 1;
      this.txtVersionInfo.Text = "";
      this.txtVersionInfo.WordWrap = false;
      // 
      // lblLicense
      // 
      this.lblLicense.BackColor = System.Drawing.Color.Transparent;
      this.lblLicense.Location = new System.Drawing.Point(112, 96);
      this.lblLicense.Name = "lblLicense";
      this.lblLicense.Size = new System.Drawing.Size(448, 96);
      this.lblLicense.TabIndex = 2;
      // 
      // lblDevelopmentTeam
      // 
      this.lblDevelopmentTeam.BackColor = System.Drawing.Color.Transparent;
      this.lblDevelopmentTeam.Location = new System.Drawing.Point(112, 200);
      this.lblDevelopmentTeam.Name = "lblDevelopmentTeam";
      this.lblDevelopmentTeam.Size = new System.Drawing.Size(448, 176);
      this.lblDevelopmentTeam.TabIndex = 3;
      // 
      // lblProductInformation
      // 
      this.lblProductInformation.BackColor = System.Drawing.Color.Transparent;
      this.lblProductInformation.Location = new System.Drawing.Point(112, 8);
      this.lblProductInformation.Name = "lblProductInformation";
      this.lblProductInformation.Size = new System.Drawing.Size(448, 40);
      this.lblProductInformation.TabIndex = 0;
      // 
      // bnOk
      // 
      this.bnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.bnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
      this.bnOk.Location = new System.Drawing.Point(348, 360);
      this.bnOk.Name = "bnOk";
      this.bnOk.TabIndex = 0;
      this.bnOk.Text = "&Ok";
      this.bnOk.Click += new System.EventHandler(this.bnOk_Click);
      // 
      // About
      // 
      this.AcceptButton = this.bnOk;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.BackgroundImage = (System.Drawing.Image)resources.GetObject("$this.BackgroundImage");
      this.ClientSize = new System.Drawing.Size(438, 392);
      this.Controls.Add(this.bnOk);
      this.Controls.Add(this.lblProductInformation);
      this.Controls.Add(this.lblDevelopmentTeam);
      this.Controls.Add(this.lblLicense);
      this.Controls.Add(this.txtVersionInfo);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "About";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "About Question Writer";
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.ResumeLayout(false);

    }
    #endregion
    
    #region Event Handlers

    /// <summary>
    /// Runs from the Click handler wired in InitializeComponent, and also on Enter, because the
    /// form's AcceptButton is bnOk.
    /// </summary>
    private void bnOk_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }
    #endregion Event Handlers
    #endregion Methods
    }
}
