/*
 * Shows a file-valued property as a button, optionally with a file-name label or an image or Flash
 * preview. Clicking the button opens a modal dialog that hosts a ComplexFileControl, loaded from
 * the owner window's current XML node. On OK, the chosen name goes to PopulateControl, which reads
 * the view type from the Tag row's AlternateArguments and calls Preview. Preview resolves the name
 * under the startup folder; if no file is there, it decodes the matching base64 resource pair,
 * writes it out and records the name in Constants.tempFiles. SetSize then fills the window's
 * SizeControl with the file's default dimensions and saves it.
 */
using System;
using System.Data;
using System.Drawing;
using System.Resources;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;

using Shared.DAL;
using Shared.BaseForms;
using Shared;

namespace Shared.Controls
{
	public class SimpleFileControl : UserControl, IPropertyChild
	{
		/// <summary>
		/// Initialize applies these to the Flash player, and Preview applies them to each new
		/// PictureBox.
		/// </summary>
		protected Size previewSize								= new Size( 192, 192 );
		protected Point previewLocation							= new Point( 0, 0 );

		private System.ComponentModel.Container components		= null;
		protected string fileName								= "";
		/// <summary>
		/// Holds the PictureBox that Preview added last to Controls, or null after a Flash or MP3
		/// preview; Preview removes the last control whenever this is non-null.
		/// </summary>
		protected PictureBox objPreview							= null;
		private string lastFile									= "";
		protected System.Windows.Forms.Button btnDefaultAction;
		protected AxShockwaveFlashObjects.AxShockwaveFlash shock;
		protected System.Windows.Forms.Label lblTitle;
		protected ViewType viewType;
		protected Bitmap image									=null;
		protected string propertyName;
		/// <summary>
		/// True when the last Preview wrote the file from resources; the bitmap is then built from
		/// the decoded bytes.
		/// </summary>
		private bool createdByMe								= false;
		private bool lastCreatedByMe							= false;

		public string PropertyName
		{
			set{ propertyName = value; }
			get { return propertyName; }
		}

		public SimpleFileControl()
		{
			InitializeComponent();
		}

		public string FileName
		{
			set{ fileName = value; }
			get { return fileName; }
		}
		
		public object PreviewControl
		{
			get { return objPreview; }
		}

		public Button TakeDefaultAction
		{
			get { return this.btnDefaultAction; }
		}
		
		/// <summary>
		/// The Flash player and the bitmap are disposed whatever the value of disposing.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( shock != null )
				shock.Dispose();

			if( image != null )
				image.Dispose();

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			System.Resources.ResourceManager resources = new ResourceManager(typeof(SimpleFileControl));
			this.btnDefaultAction = new System.Windows.Forms.Button();
			this.shock = new AxShockwaveFlashObjects.AxShockwaveFlash();
			this.lblTitle = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.shock)).BeginInit();
			this.SuspendLayout();
			// 
			// btnDefaultAction
			// 
			this.btnDefaultAction.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnDefaultAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.btnDefaultAction.Location = new System.Drawing.Point(125, 32);
			this.btnDefaultAction.Name = "btnDefaultAction";
			this.btnDefaultAction.Size = new System.Drawing.Size(91, 23);
			this.btnDefaultAction.TabIndex = 1;
			this.btnDefaultAction.Text = "Select File...";
			// 
			// shock
			// 
			this.shock.Enabled = true;
			this.shock.Location = new System.Drawing.Point(0, 0);
			this.shock.Name = "shock";
			this.shock.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("shock.OcxState")));
			this.shock.Size = new System.Drawing.Size(192, 192);
			this.shock.TabIndex = 3;
			this.shock.Visible = false;
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(0, 32);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(120, 23);
			this.lblTitle.TabIndex = 4;
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblTitle.Visible = false;
			// 
			// SimpleFileControl
			// 
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.btnDefaultAction);
			this.Controls.Add(this.shock);
			this.Name = "SimpleFileControl";
			this.Size = new System.Drawing.Size(224, 99);
			((System.ComponentModel.ISupportInitialize)(this.shock)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Each call attaches the click handler again. FileName view shrinks the control to the
		/// label's height with label and button at the top; None shrinks it to the button at the
		/// origin; Preview keeps the designer layout.
		/// </summary>
		public virtual void Initialize()
		{
			this.btnDefaultAction.Click +=new EventHandler(btnDefaultAction_Click);
			this.shock.Location = previewLocation;
			this.shock.Size = previewSize;

			if( viewType == ViewType.Preview )
				return;
			else if( viewType == ViewType.FileName )
			{
				this.Height = lblTitle.Height;
				this.lblTitle.Top = this.btnDefaultAction.Top = 0;
				this.lblTitle.Visible = true;
			}
			else if (this.viewType == ViewType.None)
			{
				this.Width  = this.btnDefaultAction.Width;
				this.Height = this.btnDefaultAction.Height;

				this.btnDefaultAction.Top = 0;
				this.btnDefaultAction.Left = 0;
			}			
		}

        /// <summary>
        /// An empty name yields null; otherwise the related size property is updated before the
        /// name is returned.
        /// </summary>
        public virtual string GetValueToSave()
        {
            if (fileName != null && fileName != "")
            {
                SetSize();
                return fileName;
            }
            return null;
        }

        /// <summary>
        /// If Related Property is specified then got to it and update its width and height.
        /// </summary>
        protected void SetSize()
        {
            // Tag must be a property DataRow; DBNull in RelatedProperty means there is no size to
            // update.
            if (((DataRow)Tag)["RelatedProperty"] == DBNull.Value)
                return;

            DataRow relRow = DataAccess.dsNodeSystem.Properties.Rows.Find( ((DataRow)Tag)["RelatedProperty"] );

            Control cIterator = this.Parent;

            // Assumes some ancestor implements IPropertiesWindow; the first Panel among its
            // children is the one searched for a SizeControl.
            while( !(cIterator is IPropertiesWindow) )
                cIterator = cIterator.Parent;

            Panel pnlMain = null;
            
            foreach( Control c in cIterator.Controls )
                if( c is Panel )
                {
                    pnlMain = (Panel)c;
                    break;
                }

            SizeControl sizeControl = null;

            foreach( Control c in pnlMain.Controls )
                if( c is SizeControl )
                {
                    sizeControl = (SizeControl)c;
                    break;
                }

            if( sizeControl == null )
                return;

            sizeControl.chkMaintainAspectRatio.Checked = false;
            sizeControl.chkUseDefaultDimensions.Checked = true;

            Size defaultSize = Shared.Miscellenous.Utilities.GetDefaultDimensions( fileName );
            sizeControl.txtWidth.Text = sizeControl.lblDefaultWidth.Text = defaultSize.Width.ToString();
            sizeControl.txtHeight.Text = sizeControl.lblDefaultHeight.Text = defaultSize.Height.ToString();
            // For 640 by 480 the ratio is 1.3333; a zero height leaves the ratio as it was.
            if( defaultSize.Height != 0 )
                sizeControl.txtAspectRatio.Text = Math.Round( (float)defaultSize.Width / (float)defaultSize.Height, 4 ).ToString();
            sizeControl.chkMaintainAspectRatio.Checked = true;

            PropertyShared.SaveValue( sizeControl );
        }

		protected virtual void btnDefaultAction_Click(object sender, System.EventArgs e)
		{
			// The movie is stopped and hidden while the dialog is open.
			if( shock != null )
			{
				shock.Visible = false;
				shock.Stop();
			}

			// Assumes the grandparent is the properties window, unlike Preview, which also accepts
			// an IPropertyForm parent.
			IPropertiesWindow owner = (IPropertiesWindow)this.Parent.Parent;

			ChildPropertyBaseForm dialog = new ChildPropertyBaseForm();
			dialog.FormBorderStyle = FormBorderStyle.Fixed3D;
			dialog.MaximizeBox = false;
			dialog.MinimizeBox = false;
			dialog.OwnerPropertiesWindow = owner;

			ComplexFileControl control = new ComplexFileControl();
			control.Tag = this.Tag;
			control.PropertyName = this.propertyName;
			dialog.Controls.Add( control );
			// Loads the dialog's value from the owner's current node, using the Inheritable flag
			// of the owner's current row.
			PropertyShared.LoadValue( owner.CurXmlNode, control, (DataRow)control.Tag, (bool)owner.CurDataRow["Inheritable"] );
			control.Initialize();
			dialog.ClientSize = control.Size;
			control.Dock = DockStyle.Fill;

			control.OldValue = fileName;
			dialog.StartPosition = FormStartPosition.CenterScreen;
			dialog.ControlBox = true;
			dialog.Text = "File Resources";
			dialog.AcceptButton = control.btnApply;
			dialog.CancelButton = control.btnCancel;
			DialogResult result = dialog.ShowDialog();

			if( result == DialogResult.OK)
			{
				// Only OK changes state: the picked name is previewed and the size property is
				// refreshed; Cancel leaves everything as it was.
				this.PopulateControl( control.FileName );
				this.SetSize();
			}
			dialog.Dispose();

			this.Parent.Parent.Refresh();
		}

		/// <summary>
		/// Null, DBNull or empty input refreshes the view type but keeps the previous fileName; any
		/// exception is shown in a message box.
		/// </summary>
		public virtual void PopulateControl(object val)
		{
			try
			{
				this.SetViewType();

				if( val == null || val == DBNull.Value || val.ToString().Length < 1)
					return;

				fileName = val.ToString();

				this.Preview( fileName );

			} catch(Exception ex)
			{
				MessageBox.Show( ex.Message );
			}

		}

		private void SetViewType()
		{
			string args = ((DataRow)Tag)["AlternateArguments"].ToString();
			
			if(args != null && args.Length > 0)
			{
				// Case-insensitive, so "filename" gives FileName; unknown text throws, and
				// PopulateControl reports it. Empty arguments keep the current view type.
				viewType = (ViewType)Enum.Parse( typeof( ViewType), args, true );
			}
		}

		/// <summary>
		/// The separator is appended so the prefix test matches whole folders: with startup C:\App,
		/// the name ..\x.png resolves to C:\x.png and throws, and C:\AppData never matches C:\App\.
		/// </summary>
		private static string GetPathInStartupFolder(string name)
		{
			string basePath = Path.GetFullPath( Application.StartupPath );
			if( !basePath.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				basePath += Path.DirectorySeparatorChar;

			string fullPath = Path.GetFullPath( basePath + name );
			if( !fullPath.StartsWith( basePath, StringComparison.OrdinalIgnoreCase ) )
				throw new UnauthorizedAccessException( "The file '" + name + "' is outside the application folder." );

			return fullPath;
		}

		protected void Preview(string val)
		{
			// Re-reads the view type only while it is Preview.
			if(viewType == ViewType.Preview)
				this.SetViewType();

			byte[] data	= null;

			if( viewType == ViewType.Preview)
			{				
				lastCreatedByMe	= createdByMe;
				lastFile		= val;
				// This local is the full path; the field keeps the name as given.
				string fileName	= GetPathInStartupFolder( val );
				
				if( !File.Exists( fileName ) )
				{
					IPropertiesWindow owner	= null;
					
					if( this.Parent is IPropertyForm )
						owner	= ((IPropertyForm)this.Parent).OwnerPropertiesWindow;
					else if( this.Parent.Parent is IPropertiesWindow	)
						owner	= (IPropertiesWindow)this.Parent.Parent;

					// A missing pair makes pairNode null, so the next line throws, and PopulateControl
					// reports the error.
					XmlNode pairNode = 
						owner.ResourcesNode.SelectSingleNode(
							string.Format( @"//pair[@name={0}]", NodeShared.XPathLiteral( val ) ) );

					string strData	= pairNode.Attributes["value"].Value;

					data	= Convert.FromBase64String( strData );

					// Each resource name is recorded once.
					if(!Constants.tempFiles.Contains( val ) )
						Constants.tempFiles.Add( val );

					Stream tempFile	= File.Open( fileName, FileMode.OpenOrCreate, FileAccess.Write );
					BinaryWriter bw   = new BinaryWriter( tempFile );
					
					bw.Write( data );

					tempFile.Close();
					bw.Close();

					createdByMe		= true;

				}
				else
					createdByMe		= false;

				// Relies on the previous PictureBox being the last control added; it and its
				// bitmap are released.
				if( objPreview != null )
				{
					this.Controls.RemoveAt( Controls.Count - 1 );
					objPreview.Dispose();
					image.Dispose();
				}

				// Takes the text after the last dot, lower-cased: "Clip.SWF" gives swf. A name
				// with no dot gives 0 from -1 + 1, so the whole name is used.
				string ext = val.Substring( val.LastIndexOf( "." ) + 1 );
				ext = ext.ToLower();

				if( ext == "swf" )
				{
					try
					{
						shock.Visible	= true;
						shock.Movie		= fileName;
					}
					catch( Exception ex )
					{
						Miscellenous.Messages.ThrowFlashPlayerError( ex );
					}

					objPreview = null;
				}
				else if( ext == "mp3")
				{
					// No preview; the picture removed above is no longer shown.
					objPreview = null;
				}
				else
				{					
					shock.Visible	= false;

					// A file just written is decoded from the bytes in memory; an existing file is
					// read from disk.
					if( createdByMe && data != null )
					{
						MemoryStream bytes	= new MemoryStream( data );
						image	= new Bitmap( bytes );
					}
					else
					{
						// The bitmap reads its stream for as long as it lives, so the file is read
						// into memory, which stays open, and the file itself is not held.
						Stream input = new MemoryStream( File.ReadAllBytes( fileName ) );
						image	= new Bitmap( input );
					}

					objPreview				= new PictureBox();
					PictureBox pb			= objPreview;
					pb.Size					= previewSize;
					pb.Location				= previewLocation;
					pb.SizeMode				= PictureBoxSizeMode.StretchImage;
					pb.Image				= image;
					pb.Visible				= true;

					this.Controls.Add(objPreview);
				}
			}
			// FileName view shows the name as given, not the resolved path.
			if( viewType == ViewType.FileName )
				this.lblTitle.Text		= val;
		}
	}
}
