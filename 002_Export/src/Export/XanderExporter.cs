/*
 * Runs an export on a worker thread: Export stores the build type, starts DoExport and then blocks
 * on the compilation handler's dialog until that dialog closes. DoExport writes Styles.xml, the
 * embedded resources, the overridden and supplementary styles into the export folder, has a
 * QtiBuilder produce export.xml, copies non-embedded resources beside the SWF path and then
 * compiles. Compiler status messages reach the dialog through the publisher subscribed in the
 * constructor. While the work runs, the static Constants.compilerHandler and
 * Constants.currentlyCompiling values are shared with other code; the flag is set when the thread
 * starts and cleared when it has finished with the work folders. The step order matters, because
 * GenerateOverridenStyles copies the root of the styles document that ExtractStylesXmlFile built.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Data;

using System.IO;
using Shared;
using System.Threading;
using static Shared.Miscellenous.Messages;
using System.Reflection;
using Shared.Miscellenous;
using com.prividex.compatibility;

namespace Export
{
    /// <summary>
    /// Chooses how QtiBuilder builds the export document; within this class only PagePreview
    /// changes behaviour, by telling the compiler not to compile.
    /// </summary>
    public enum BuildType
    {
        FlashCompiler,
        QtiExport,
        PagePreview,
        QMLExport,
        Qti2Export,
        // The name QtiBuilder uses for the Flash build.
        XanderExport = FlashCompiler,
    };

    public class XanderExporter
    {
        /// <summary>
        /// Source document being exported; every extraction step reads from it, and it is also
        /// handed to QtiBuilder and NodeShared.
        /// </summary>
        private XmlDocument xmlDoc;
        private XmlNamespaceManager xmlnsmgr;

        /// <summary>
        /// Export folder that receives Styles.xml, the resources, the styles subfolders and
        /// export.xml; it is also passed to the compiler with a trailing backslash.
        /// </summary>
        private string path;
        private string swfPath;
        private string responseMechanism;

        /// <summary>
        /// Filled by ExtractStylesXmlFile from the source's cascadingstyles node; its root element
        /// seeds overridenDoc.
        /// </summary>
        private XmlDocument stylesDoc;
        private XmlDocument overridenDoc;

        private QtiBuilder xanderBuilder;
        private com.prividex.compatibility.StatusMessageEventPublisher statusPublisher;
        private ICompilationStatusHandler compilationHandler;

        private Thread workerThread;

        private BuildType buildType;
        private CompilationCompleteCallback callback;

        /// <summary>
        /// The context of the thread that makes the exporter. The compile thread shows its boxes
        /// and runs the callback there, since forms are used from their own thread.
        /// </summary>
        private SynchronizationContext uiContext = SynchronizationContext.Current;

        /// <summary>
        /// When true, the TempExport and CompilerTemp folders under the startup path are removed
        /// recursively, but only after a run in which nothing threw before that point.
        /// </summary>
        private bool deleteTemp;

        public XanderExporter(XmlDocument xmlDoc,
                                XmlNamespaceManager xmlnsmgr,
                                string path,
                                string swfPath,
                                ICompilationStatusHandler compilationHandler,
                                CompilationCompleteCallback callback,
                                string responseMechanism, bool deleteTemp
                                )
        {
            this.xmlDoc = xmlDoc;
            this.xmlnsmgr = xmlnsmgr;
            this.path = path;
            this.swfPath = swfPath;
            this.responseMechanism = responseMechanism;
            this.callback = callback;
            this.deleteTemp = deleteTemp;

            this.stylesDoc = new XmlDocument();
            this.overridenDoc = new XmlDocument();

            String statusFile = Application.StartupPath + "\\status.txt";
            this.statusPublisher = Flaunt.getStatusStream(statusFile);
            // Every StatusMessage raised by the publisher is relayed to the compilation handler,
            // so compiler progress appears in the dialog.
            statusPublisher.StatusMessage += new StatusMessageDelegate(statusPublisher_StatusMessage);
            this.compilationHandler = compilationHandler;
        }

        public Thread CompilerThread
        {
            get
            {
                return workerThread;
            }
        }

        public BuildType BuidType
        {
            set
            {
                buildType = value;
            }
            get
            {
                return buildType;
            }
        }



        public void Export( BuildType buildType )
        {
            this.buildType = buildType;
            // Reset is called before the worker starts, so it comes before any message from this
            // run.
            compilationHandler.Reset();

            try
            {
                // Published in a static field so other code can reach the handler while the export
                // runs; the finally block below clears it again.
                Constants.compilerHandler = compilationHandler;
                workerThread = new Thread( new ThreadStart( this.DoExport ) );
                // The handler also gets the worker thread, and the finally block clears that
                // reference through the static field.
                this.compilationHandler.CompilerThread = workerThread;
                try
                {
                    Constants.currentlyCompiling = true;
                    workerThread.Start();
                }
                catch (ThreadAbortException e)
                {
                    Messages.ThrowGeneralError(e);
                }

                this.compilationHandler.SendMessage("Make Compile Dialog Visible.");
                // ShowDialog blocks this thread until the dialog closes, while DoExport runs on
                // the worker; the worker hides the dialog after a successful compile with no
                // ignored nodes.
                compilationHandler.ShowDialog(null);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                Messages.ThrowGeneralError(e);
            }
            finally
            {
                Constants.compilerHandler.CompilerThread = null;
                Constants.compilerHandler = null;

                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
        }

        private void DoExport()
        {
            try
            {
                compilationHandler.SendMessage("Starting Compile Thread.");
                // Working folder under the startup path; it is removed again only when deleteTemp
                // is set.
                System.IO.Directory.CreateDirectory( Application.StartupPath + "\\TempExport" );

                // The builder writes export.xml into the export folder; after compiling, its
                // IgnoredNodes flag decides whether the dialog stays open.
                xanderBuilder = new QtiBuilder( xmlDoc, xmlnsmgr, path + "\\export.xml", buildType, this.compilationHandler );

                if ( !System.IO.Directory.Exists( path ) )
                {
                    System.IO.Directory.CreateDirectory( path );
                }
                // Styles.xml must be written before GenerateOverridenStyles runs, because that
                // method copies the root element of stylesDoc.
                ExtractStylesXmlFile();
                ExtractAllResources();
                System.IO.Directory.CreateDirectory( path + "\\styles" );

                // check for the background option
                xanderBuilder.CheckBackgroundNode();

                GenerateOverridenStyles();
                CopySupplementaryStyles();

                GenerateExportDocument( buildType );

                // Keeps everything up to and including the last backslash: "C:\out\test.swf" gives
                // "C:\out\". With no backslash the index is -1, so the result is empty.
                String packagePath = swfPath.Substring( 0, swfPath.LastIndexOf("\\") + 1 );
                Shared.NodeShared.ExtractNonEmbededResources( xmlDoc, xmlnsmgr, packagePath );

                Compile();

                if ( deleteTemp )
                {
                    System.IO.Directory.Delete(Application.StartupPath + "\\TempExport", true);
                    System.IO.Directory.Delete(Application.StartupPath + "\\CompilerTemp\\", true);
                }
            }
            catch (ThreadAbortException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ShowError(e);
            }
            finally
            {
                Constants.currentlyCompiling = false;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Reports an exception of the compile thread in a box and as a general error.
        /// </summary>
        private void ShowError(Exception e)
        {
            uiContext.Send(delegate { MessageBox.Show(e.ToString()); Messages.ThrowGeneralError(e); }, null);
        }

        private void Compile()
        {
            this.Compile( buildType);

            // Runs whenever the inner Compile returns, and that includes a failed compile,
            // because that method catches its own exceptions.
            if ( callback != null )
                uiContext.Send( delegate { callback(); }, null );
        }

        private void Compile( BuildType buildType )
        {
            System.IO.Directory.CreateDirectory( Application.StartupPath + "\\CompilerTemp" );
            string compilerTempDir = Application.StartupPath + "\\CompilerTemp\\";
            bool success = false;

            try
            {
                bool compile = true;
                // Passed to the compiler as the string "True" or "False"; a page preview produces
                // "False", and every other build type produces "True".
                if ( buildType == BuildType.PagePreview ) compile = false;

                int bail;

                // The loop body runs exactly once, with bail going from 0 to 1.
                for ( bail = 0; bail < 1; bail++ )
                {
                    compilationHandler.SendMessage("Call Compiler");
                    success = Flaunt.writeSWF( path + "\\"
                                                , swfPath
                                                , compilerTempDir
                                                , statusPublisher
                                                , compile.ToString()
                                                , responseMechanism
                                                , Utilities.IsAcademic().ToString()
                                      );
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                }
                // The handler must be a Form, because the cast throws otherwise; the form is the
                // owner of the error box below.
                Form form = (Form)compilationHandler;
                if ( !success)
                {
                    uiContext.Send( delegate
                    {
                        MessageBox.Show( form, Messages.MessageManager.GetString( "CompileProblem" )
                                        , Messages.MessageManager.GetString( "CompileProblemTitle" )
                                        , MessageBoxButtons.OK, MessageBoxIcon.Error
                                        );
                    }, null );
                }
            }
            catch (ThreadAbortException e)
            {
                ShowError(e);
            }
            catch (Exception e)
            {
                ShowError(e);
            }
            finally
            {
                // With ignored nodes the dialog stays open and shows a notice; otherwise it is
                // hidden only when the compiler reported success.
                if (xanderBuilder.IgnoredNodes == true)
                {
                    this.compilationHandler.SendMessage(Messages.MessageManager.GetString("NodesIgnored"));
                }
                else if (success == true)
                {
                    this.compilationHandler.Hide();
                }
            }
        }

        private void CopySupplementaryStyles()
        {
            System.IO.Directory.CreateDirectory( path + "\\styles\\Supplementary" );
            copySingleResource( Constants.supplementaryResourceName, "\\styles\\Supplementary\\styles.xml" );
        }

        private void copySingleResource( string resourceName, string resourceDestination )
        {
            // The resource is read from the program's manifest, not from this assembly's.
            Stream resStream = Constants.ProgramAssembly.GetManifestResourceStream(resourceName);
            Byte[] myByteArray = new Byte[resStream.Length];
            resStream.Read(myByteArray, 0, myByteArray.Length);
            resStream.Close();

            StreamWriter outStream = new StreamWriter(path + resourceDestination);
            // The bytes go straight to the underlying stream and bypass the writer's text
            // encoding, so the file is a byte-for-byte copy of the resource.
            outStream.BaseStream.Write(myByteArray, 0, myByteArray.Length);
            outStream.Close();
        }

        private void ExtractStylesXmlFile()
        {
            // The source's first child node is copied deep ahead of the style content, and the
            // Style/xsi:cascadingstyles element then follows it.
            stylesDoc.AppendChild( stylesDoc.ImportNode( xmlDoc.FirstChild, true ) );

            XmlNode styleNode = xmlDoc.DocumentElement.SelectSingleNode("Style/xsi:cascadingstyles", xmlnsmgr);
            XmlNode importedNode = stylesDoc.ImportNode( styleNode, true );
            stylesDoc.AppendChild( importedNode );
            stylesDoc.Save( path + "\\Styles.xml" );
        }

        private void ExtractAllResources()
        {
            // Resources under the root element and under Style go into the same export folder; the
            // root's resources are handled first and the Style resources second.
            foreach (XmlNode resNode in xmlDoc.DocumentElement.SelectSingleNode("Resources").ChildNodes)
            {
                ExtractResource( resNode );
            }
            foreach (XmlNode resNode in xmlDoc.DocumentElement.SelectSingleNode("Style/Resources").ChildNodes)
            {
                ExtractResource(resNode);
            }
        }

        private void ExtractResource( XmlNode resNode )
        {
            string resourcePath = path + "\\" + resNode.Attributes["name"].Value;
            // GetFullPath resolves ".." segments before the prefix test. With path "C:\exp", a
            // name "..\a.png" resolves to "C:\a.png", which does not start with "C:\exp\", so the
            // method throws.
            string baseDir = Path.GetFullPath( path + "\\" );
            string fullResourcePath = Path.GetFullPath( resourcePath );
            if ( !fullResourcePath.StartsWith( baseDir, StringComparison.OrdinalIgnoreCase ) )
            {
                throw new InvalidOperationException( "Resource name is outside the export folder: " + resNode.Attributes["name"].Value );
            }
            Shared.NodeShared.ExtractResource( resNode, resourcePath );
        }

        private void GenerateOverridenStyles()
        {
            // Because deep is false, the new root is a copy of the cascadingstyles element without
            // its children; AddOverridenStyle appends the style elements to it.
            XmlNode newNode = overridenDoc.ImportNode( stylesDoc.DocumentElement, false );
            overridenDoc.AppendChild( overridenDoc.ImportNode( xmlDoc.FirstChild, true ) );
            overridenDoc.AppendChild( newNode );
            AddOverridenStyle( xmlDoc.DocumentElement );
            System.IO.Directory.CreateDirectory( path + "\\styles\\" + "\\Overriden" );
            overridenDoc.Save( path + "\\styles\\Overriden\\styles.xml" );
        }

        /// <summary>
        /// Walks the whole source tree depth-first. Each node with a Properties child must carry an
        /// id attribute and yields one style element, even when none of its properties map to
        /// output.
        /// </summary>
        private void AddOverridenStyle( XmlNode node )
        {
            if ( node.SelectSingleNode("Properties") != null )
            {
                XmlAttribute idAttrib = overridenDoc.CreateAttribute( "id" );
                idAttrib.Value = node.Attributes["id"].Value;
                XmlNode onode = overridenDoc.CreateElement( "style", "http://www.prividex.com/qtistyle" );
                onode.Attributes.Append( idAttrib );

                foreach (XmlNode propNode in node.SelectSingleNode("Properties").ChildNodes)
                {
                    // Single quotes are doubled so that a property name containing one still forms
                    // a valid DataTable filter; only the first matching row is used.
                    DataRow[] rows = Shared.DAL.DataAccess.dsNodeSystem.Properties.Select( string.Format( "PropertyName = '{0}'", propNode.Attributes["Name"].Value.Replace( "'", "''" ) ) );
                    if ( rows.Length >= 1 )
                    {
                        // Properties that have neither a MappingStylePath nor an OutputName are
                        // left out.
                        if ( rows[0]["MappingStylePath"] != DBNull.Value || rows[0]["OutputName"] != DBNull.Value )
                        {
                            XmlNode onodeChild = CreateOverridenNodeFromPropertyNode( propNode, rows[0] );
                            onode.AppendChild( onodeChild );
                        }
                    }
                }
                overridenDoc.DocumentElement.AppendChild( onode );
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                AddOverridenStyle( childNode );
            }
        }

        private XmlNode CreateOverridenNodeFromPropertyNode( XmlNode propertyNode, DataRow row )
        {
            XmlElement element = overridenDoc.CreateElement( "pair", "http://www.prividex.com/qtistyle" );
            XmlAttribute nameAttrib = overridenDoc.CreateAttribute("name");
            string nameVal;
            if ( row["MappingStylePath"] != DBNull.Value )
            {
                nameVal = row["MappingStylePath"].ToString();
                // Takes the text after the first quote that follows "@name", then drops the last
                // two characters: "font[@name='size']" gives "size']" and then "size". If the path
                // has no "@name", the IndexOf call throws.
                nameVal = nameVal.Substring( nameVal.IndexOf( "'", nameVal.IndexOf( "@name" ) ) + 1 );
                nameVal = nameVal.Substring( 0, nameVal.Length - 2 );
            }
            else if ( row["OutputName"] != DBNull.Value )
            {
                nameVal = row["OutputName"].ToString();
            }
            else
            {
                throw new Exception( "Overriden Mapping Not Found for property " + propertyNode.Attributes["id"].ToString()  );
            }

            nameAttrib.Value = nameVal;

            XmlAttribute valueAttrib = overridenDoc.CreateAttribute( "value" );
            // Each property node needs a value attribute, and that value is passed through
            // GetExportValue.
            valueAttrib.Value = GetExportValue( propertyNode.Attributes["value"].Value, row );

            element.Attributes.Append( nameAttrib );
            element.Attributes.Append( valueAttrib );
            return element;
        }

        private string GetExportValue( string val, DataRow row )
        {
            // When ControlTypeID is 4, the value goes through HttpUtility.ExtractUrlEncodedValue
            // with ";" and index 0; any other type is returned unchanged.
            switch ( row["ControlTypeID"].ToString() )
            {
                case "4" :
                    return HttpUtility.ExtractUrlEncodedValue(val, ";",0);
                default :
                    return val;
            }
        }

        private void GenerateExportDocument( BuildType buildType )
        {
            // Uses the builder created in DoExport, so this call must come after that point.
            xanderBuilder.Build( buildType );
        }

        /// <summary>
        /// Static setup that initializes the compiler and stores the version of the assembly
        /// defining Flaunt in Constants.flauntVersion.
        /// </summary>
        public static void InitializeCompiler()
        {
            Flaunt.init();
            Constants.flauntVersion = Assembly.GetAssembly( typeof( Flaunt ) ).GetName().Version;
        }

        private void statusPublisher_StatusMessage( string message )
        {
            this.compilationHandler.SendMessage( message );
        }

    }


}
