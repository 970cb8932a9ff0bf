/*
 * A panel that hosts a Flash player and shows one quiz page. The public Preview stores a cache
 * file name derived from the document path, the node id and the file creation time. It then either
 * compiles a trimmed copy of the document into that file, with the private Preview as the
 * completion callback, or calls the private Preview directly. The private Preview loads the skin
 * and then the cached movie, if it exists. GetPreviewDocument and DeleteRestNodes trim a clone so
 * that only the previewed node, its ancestors and the background nodes remain.
 */
using System ;
using System.Collections ;
using System.Windows.Forms ;
using System.Xml ;
using System.IO ;
using Shared ;
using Shared.DAL ;
using Shared.Miscellenous;

namespace Shared.Controls
{
	/// <summary>
	/// Summary description for PagePreviewControl.
	/// </summary>
	public class PagePreviewControl : System.Windows.Forms.Panel, IPagePreview
	{
		private FlashPlayer shock ;
		/// <summary>
		/// Set by the public Preview and read by the private one, so a compile callback loads
		/// whatever name was stored last.
		/// </summary>
		private string swfFileName ;
		private ICompilationStatusHandler compilationStatusHandler ;

		#region "Constructor: PagePreviewControl"
		/// <summary>
		/// Constructor.
		/// </summary>
		public PagePreviewControl()
		{
			// Errors while creating the ActiveX player are reported through ThrowFlashPlayerError
			// rather than thrown.
			try
			{
				InitializeComponent();
				
				shock.Dock = DockStyle.Fill ;
				this.Controls.Add( shock ) ;

			}
			catch ( System.Exception ex )
			{
				Miscellenous.Messages.ThrowFlashPlayerError ( ex ) ;
			}
		}
		#endregion

		#region "Method: InitializeComponent"
		/// <summary>
		/// Initializes the component.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PagePreviewControl));
			this.shock = new Shared.Controls.FlashPlayer();
			((System.ComponentModel.ISupportInitialize)(this.shock)).BeginInit();
			// 
			// shock
			// 
			this.shock.Enabled = true;
			this.shock.Location = new System.Drawing.Point(17, 17);
			this.shock.Name = "shock";
			this.shock.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("shock.OcxState")));
			this.shock.Size = new System.Drawing.Size(192, 192);
			this.shock.TabIndex = 0;
			((System.ComponentModel.ISupportInitialize)(this.shock)).EndInit();

		}
		#endregion

		#region "Method: Dispose"
		/// <summary>
		/// Method dispose.
		/// </summary>
		/// <param name="disposing">A boolean value indicating whether the object has to dispose or not.</param>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion

		#region "Property: ShockWavePlayer"
		/// <summary>
		/// Property gets the ShockWavePlayer.
		/// </summary>
		public FlashPlayer ShockWavePlayer
		{
			get
			{
				return shock ;
			}
		}
		#endregion

		#region "Method: Preview"
		/// <summary>
		/// Method for previewing a node.
		/// </summary>
		/// <param name="document">Document.</param>
		/// <param name="previewNode">Node to be previewed.</param>
		/// <param name="reloadIfNotFound">Indicates whether to reload if not found.</param>
		/// <param name="compilationStatusHandler">Compilation status handler.</param>
		/// <param name="deleteTemp">Indicates whether to delete the temp.</param>
		public void Preview ( IDocument document, XmlNode previewNode, bool reloadIfNotFound, ICompilationStatusHandler compilationStatusHandler, bool deleteTemp )
		{
			// Clearing the name first means that a null document or node leaves no stale movie for
			// a later callback.
			this.swfFileName = "" ;

			if ( previewNode != null && document != null ) 
			{
				string createTime =  "" ;

				try
				{
					// The creation time stays empty when the document has no path or the lookup
					// fails.
					createTime =  document.FilePath != null?  File.GetCreationTime ( document.FilePath ).ToString(): "" ;
				}
				catch ( Exception )
				{
				}


				// Any change to the path, the node id or the creation time gives a different hash,
				// and so a different cache file.
				this.swfFileName = Constants.cacheFolder + ( document.FilePath + previewNode.Attributes["id"].Value + createTime ).GetHashCode().ToString() ;

				// A true flag always recompiles; whether the cached file exists is checked only in
				// the private Preview.
				if ( reloadIfNotFound )
				{
					XmlDocument doc ;
					ArrayList ignoreList = new ArrayList () ;

					// NID "1" previews the whole document. For "2", "3" and values 42 to 49, the
					// listed NIDs keep their children, and all other branches are trimmed.
					if ( previewNode.Attributes["NID"].Value == "1" )
					{
						doc = document.XmlDocument ;
					}
					else
					{
						if ( previewNode.Attributes["NID"].Value == "2" )
						{
							ignoreList.AddRange ( new string[] { "2", "3", "7" } ) ;
						}
						else if ( previewNode.Attributes["NID"].Value == "3" )
						{
							ignoreList.AddRange ( new string[] { "3", "7" } ) ;
						}
						else if ( Int32.Parse ( previewNode.Attributes["NID"].Value ) > 41 && Int32.Parse ( previewNode.Attributes["NID"].Value )  < 50 )
						{
							ignoreList.AddRange ( new string[] { previewNode.Attributes["NID"].Value, "7" } ) ;
						}

						// The trim works on a clone, so the open document is not changed.
						doc = GetPreviewDocument ( document.XmlDocument, previewNode, ignoreList ) ;
					}

					// When compilation completes, the callback loads the freshly written cache
					// file.
					CompilationCompleteCallback callback = new CompilationCompleteCallback ( Preview ) ;	

					Export.XanderExporter cc = new Export.XanderExporter(doc, document.StylesNamespaceManager, Application.StartupPath + "\\TempExport", this.swfFileName, compilationStatusHandler, callback, "preview", deleteTemp);

					this.compilationStatusHandler = compilationStatusHandler ;

					// NID 3 and NIDs 42 to 49 use the page-preview build, and all others use a
					// full Flash compile; any NID that is not numeric makes Int32.Parse throw.
					if ( Int32.Parse ( previewNode.Attributes["NID"].Value ) == 3 ||  Int32.Parse ( previewNode.Attributes["NID"].Value ) > 41 && Int32.Parse ( previewNode.Attributes["NID"].Value )  < 50 )
					{
						cc.Export ( Export.BuildType.PagePreview  );
					}
					else
					{
						cc.Export ( Export.BuildType.FlashCompiler  );
					}
				}
				else
				{
					this.Preview () ;
				}
			}
		}

		/// <summary>
		/// Method for previewing a node.
		/// </summary>
		private void Preview ()
		{
			// The skin movie is always set first; the page is then loaded into level 0.
			shock.Movie = Constants.strPath + "\\Skins\\QW.swf" ;
			
			try
			{
				if ( File.Exists ( this.swfFileName ) )
				{
					shock.LoadMovie (0 , this.swfFileName );

					//if the file is a big one, play till loads
					if ( new System.IO.FileInfo ( this.swfFileName ).Length > 1000000 )
					{
						shock.Rewind () ;
						shock.Stop () ;

						if ( shock.FrameNum == 0 )
						{
							shock.Play () ;
						}
					}
				}
			}
			catch ( System.Exception ex )
			{
				Miscellenous.Messages.ThrowFlashPlayerError ( ex ) ;
			}
		}
		#endregion

		#region "Method: GetPreviewDocument"
		/// <summary>
		/// Method retreives a preview doument.
		/// </summary>
		/// <param name="originalDoc">Document from which the preview needs to be extracted.</param>
		/// <param name="previewNode">Node for which preview is to be extracted.</param>
		/// <param name="ignoreList">List of the node id to ignore.</param>
		/// <returns>XmlDocument instance.</returns>
		private XmlDocument GetPreviewDocument ( XmlDocument originalDoc,  XmlNode previewNode, ArrayList ignoreList)
		{
			// Nodes are matched by id attribute, so ids taken from the original previewNode still
			// find their copies in the clone.
			XmlDocument doc =  ( XmlDocument ) originalDoc.Clone () ;
			ArrayList arList = new ArrayList () ;
	
			//Adding all the ids of the background node
			foreach ( XmlNode tempNode in doc.DocumentElement.SelectSingleNode ("Structure").SelectNodes ( String.Format ( "//Node[@Type = '{0}']", "BackgroundNode" ) ) )
			{
				// Background nodes are always kept, wherever they are in the structure.
				arList.Add ( tempNode.Attributes["id"].Value ) ;
			}

			XmlNode tempPreviewNode = previewNode ;
			// Nodes nest as Node/Nodes/Node, so two ParentNode steps reach the parent Node; the
			// walk stops at the first ancestor without a Type attribute.
			while ( tempPreviewNode.Attributes["Type"] != null )
			{
				arList.Add ( tempPreviewNode.Attributes["id"].Value ) ;
				tempPreviewNode = tempPreviewNode.ParentNode.ParentNode ;
			}
			
			DeleteRestNodes ( doc.DocumentElement.SelectSingleNode ( @"Structure/Node" ), arList, ignoreList ) ;
			return doc ;
		}


		/// <summary>
		/// Method deletes nodes.
		/// </summary>
		/// <param name="node">Node to be deleted.</param>
		/// <param name="nodeList">List of the node.</param>
		/// <param name="ignoreList">List of the nodes to be ignored.</param>
		private void DeleteRestNodes ( XmlNode node, ArrayList nodeList, ArrayList ignoreList )
		{
			// The first child is taken as the Nodes container, and its children are trimmed in
			// place.
			XmlNode tempNode = node.ChildNodes[0] ;
			int tempCount = tempNode.ChildNodes.Count ;
			// k counts the original children, and j indexes the live list. For [A,B,C] with only B
			// kept, A is removed (j goes back to 0), B is kept, and then C is removed at j=1.
			for( int k = 0, j = 0;k < tempCount; k++, j++)
			{
				if( !nodeList.Contains(tempNode.ChildNodes[j].Attributes["id"].Value) )
				{
					tempNode.RemoveChild(tempNode.ChildNodes[j]);
					// Removing a node shifts its later siblings down, so j steps back to stay on
					// the next one.
					j--;
				}
				else
				{
					// A kept node whose NID is in ignoreList keeps all of its descendants.
					if( !ignoreList.Contains ( tempNode.ChildNodes[j].Attributes["NID"].Value ) )
					{
						DeleteRestNodes ( tempNode.ChildNodes[j], nodeList, ignoreList ) ;
					}
				}
			}
		}
		#endregion
	}
}
