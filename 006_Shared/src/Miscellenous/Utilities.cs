/*
 * Gathers static helpers for a forms application: reading the pixel size of an image or SWF file,
 * clearing cache and temporary files, loading icon resources into shared image lists, reading
 * license fields, rescaling forms to the screen, and encrypting or decrypting files with a
 * password-derived key. Most helpers read or fill shared fields in Constants. The icon loaders
 * therefore need the Constants paths set first. The node icon loaders also need
 * DataAccess.dsNodeSystem to hold its node table. Encrypt and Decrypt derive the key the same way,
 * so decryption needs a password that normalizes to the same eight characters.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Collections;
using System.Resources;
using System.Data;
using Shared.DAL;
using static Shared.Miscellenous.Messages;
using Shared.Miscellenous;
using System.Security.Cryptography;
using System.Text;

namespace Shared.Miscellenous
{
	/// <summary>
	/// Summary description for Utilities.
	/// </summary>
	public class Utilities
	{
		/// <summary>
		/// Font sizes grow with screen width and are computed once when the type initializes. For
		/// example, a 1024-pixel-wide screen gives about 8.25 points for the regular and bold fonts
		/// and 10 points for the third font.
		/// </summary>
		public static Font systemFont = new Font("Microsoft Sans Serif",Screen.PrimaryScreen.Bounds.Width/124.12F);
		public static Font systemFontBold = new Font("Microsoft Sans Serif",Screen.PrimaryScreen.Bounds.Width/124.12F,FontStyle.Bold);
		public static Font systemFontArabic = new Font("Microsoft Sans Serif",Screen.PrimaryScreen.Bounds.Width/102.4F);  

		/// <summary>
		/// Private so the class is used only through its static members.
		/// </summary>
		private Utilities(){}

		/// <summary>
		/// Determines the default height and width of an image
		/// </summary>
		/// <param name="fileName">file name of the image to be checked</param>
		/// <returns>Size</returns>
		public static Size GetDefaultDimensions(string fileName)
		{
			Size size=new Size();
			// A null or empty name returns a 0 x 0 size without touching the disk.
			if(fileName==null || fileName.Length<1)
				return size;
            
			
			// With no dot, LastIndexOf gives -1, so the whole name becomes the extension and the
			// bitmap branch handles it.
			string extension=fileName.Substring(fileName.LastIndexOf(".")+1);
			extension=extension.ToLower();
			
			if(extension=="swf")
			{
				FileStream stream=new FileStream(Application.StartupPath+"\\"+fileName,FileMode.Open,FileAccess.Read);
				BinaryReader reader;
				// In an SWF header a first byte of 'F' means uncompressed and any other value is
				// treated as compressed. Skipping 7 more bytes passes the rest of the 8-byte
				// header (signature, version, length) and lands on the frame rectangle.
				int sig=stream.ReadByte();
				stream.Seek(7,SeekOrigin.Current);

				if(sig!='F')
				{
					// In a compressed SWF, everything after the 8-byte header is a zlib stream, so
					// the reader goes through the inflater.
					InflaterInputStream inflate=new 
						InflaterInputStream(stream);
					reader=new BinaryReader(inflate);
				}
				else 
				{
					reader=new BinaryReader(stream);
				}

				BitManipulation bits=new BitManipulation(reader);
				// The frame rectangle starts with a 5-bit field width, followed by signed Xmin,
				// Xmax, Ymin and Ymax fields. The minimums are read and discarded, so width and
				// height are taken as Xmax and Ymax.
				int numBits=(int)bits.ReadUBits(5);  
				bits.ReadSBits(numBits);   
				int width =bits.ReadSBits(numBits); 
				bits.ReadSBits(numBits);   
				int height =bits.ReadSBits(numBits); 
				reader.Close();
				
				// Values are in twips, 20 per pixel, so an Xmax of 11000 gives 550. Integer
				// division truncates any remainder.
				size.Width=width/20;
				size.Height=height/20;

			}
			else
			{
				// Every other extension is loaded as a bitmap. Disposing it right away releases
				// the file.
				Bitmap bmp=new Bitmap(Path.Combine(Application.StartupPath, fileName));
				size=bmp.Size;
				bmp.Dispose();
			}
		
			return size;
		}

		/// <summary>
		/// Delete files in the cache folder which has expired (time span defined in program settings)
		/// </summary>
		public static void DeleteOldCacheFiles()
		{			
			if(!Directory.Exists(Constants.strPath+"Cache"))
				return;
			
			string[] files=Directory.GetFiles(Constants.strPath+"Cache");
			TimeSpan difference;
			foreach(string file in files)
			{
				// Age is measured from creation time. A file is deleted once that age reaches
				// cacheClearTimeSpan.
				difference=DateTime.Now - File.GetCreationTime(file);
				if(difference>=ProgramSettings.cacheClearTimeSpan)
					File.Delete(file);
			}
		}
		/// <summary>
		/// Delete temporary files created for the project or slide
		/// </summary>
		public static void DeleteTempFiles()
		{
			// Forcing collection and finalization first lets unreferenced objects that still hold
			// these files open release them before deletion.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			
			// Names are relative to the startup folder, and files that no longer exist are
			// skipped.
			foreach(string file in Constants.tempFiles)
			{
				string path=Application.StartupPath+"\\"+file;
				if(File.Exists(path))
					{
						File.Delete(path);
					}
			}
		}


		/// <summary>
		/// Checks if compilation is currently going on and disallows generation
		/// </summary>
		/// <returns></returns>
		public static bool CanCompile()
		{
			// Returns true, after showing an error, when a compile is in progress; returns false
			// when generation may proceed.
			if(Constants.currentlyCompiling)
				MessageBox.Show(MessageManager.GetString("CanCompile"),MessageManager.GetString("CanCompileTitle"),MessageBoxButtons.OK,MessageBoxIcon.Error);
			return Constants.currentlyCompiling;
		}
		/// <summary>
		/// Initializes an ImageList object from a resource file
		/// </summary>
		/// <param name="host"></param>
		/// <param name="resName"></param>
		public static void InitializeImageListFromResourceFile(ImageList host,string resName)
		{
			ResXResourceReader resourceReader=new ResXResourceReader(resName);
			IDictionaryEnumerator enumerator=resourceReader.GetEnumerator();
			while(enumerator.MoveNext())
			{
				// Every resource value must be an Image, or the cast throws.
				host.Images.Add((Image)enumerator.Value);
			}
		}

		/// <summary>
		/// Initializes the image list, and hashtable for defining icons for menus
		/// </summary>
		public static void InitializeMenuIcons()
		{
			Constants.menuIconsList=new ImageList();
			Constants.menuIconsList.ImageSize=new Size(16,16);
			Constants.htMenuIcons=new Hashtable();

			ResXResourceReader resourceReader=new ResXResourceReader(Constants.menuIconPath);
			IDictionaryEnumerator enumerator=resourceReader.GetEnumerator();
			Constants.menuIconsList.ColorDepth=ColorDepth.Depth32Bit;
			Constants.menuIconsList.TransparentColor=Color.Transparent;
			// curIndex matches each image's position in the list, so htMenuIcons maps a resource
			// name to its image index. A repeated key would make Hashtable.Add throw.
			int curIndex=0;
			while(enumerator.MoveNext())
			{
				Constants.menuIconsList.Images.Add((Image)enumerator.Value);
				Constants.htMenuIcons.Add(enumerator.Key,curIndex++);
			}			
			resourceReader.Close();
		}
		/// <summary>
		/// Initializes the image list and hashtables for the nodes context menu icons
		/// </summary>
		public static void InitializeContextNodeIcons()
		{
			Constants.nodeContextIconList=new ImageList();
			Constants.nodeContextIconList.ImageSize=new Size(16,16);
			Constants.htNodeContextIconList=new Hashtable();
			Constants.htNodeContextIconList.Clear();
			ResXResourceReader resourceReader=new ResXResourceReader(Constants.contextNodeIconPath);
			IDictionaryEnumerator enumerator=resourceReader.GetEnumerator();
			Constants.nodeContextIconList.ColorDepth=ColorDepth.Depth32Bit;
			//define index of the icon for each node
			int curIndex=0;
			while(enumerator.MoveNext())
			{    
				// Only resources whose name matches a NodeName in the node table are kept. Skipped
				// resources do not advance curIndex, which keeps the stored indexes aligned with
				// the image list.
				DataRow[] rows=DataAccess.dsNodeSystem.Nodes.Select(string.Format("NodeName = '{0}'",enumerator.Key.ToString()));
				if(rows.Length>=1)
				{
					Constants.nodeContextIconList.Images.Add((Image)enumerator.Value);
					// When several rows match, the first row's NodeID becomes the key.
					Constants.htNodeContextIconList.Add(rows[0]["NodeID"],curIndex++);
				}
			}			
			resourceReader.Close();
		

		}
		/// <summary>
		/// Initializes the image list and hashtables for the nodes icons
		/// </summary>
		public static void InitializeNodeIcons()
		{
			Constants.nodeIconList=new ImageList();
			// Uses 28 x 28 images instead of the 16 x 16 context-menu icons, with the same
			// name-matching rule as InitializeContextNodeIcons.
			Constants.nodeIconList.ImageSize=new Size(28,28);
			Constants.htNodeIcons=new Hashtable();
			Constants.htNodeIcons.Clear();
			ResXResourceReader resourceReader=new ResXResourceReader(Constants.nodeIconPath);
			IDictionaryEnumerator enumerator=resourceReader.GetEnumerator();
			Constants.nodeIconList.ColorDepth=ColorDepth.Depth32Bit;
			//define index of the icon for each node
			int curIndex=0;
			while(enumerator.MoveNext())
			{
				//search for node
				DataRow[] rows=DataAccess.dsNodeSystem.Nodes.Select(string.Format("NodeName = '{0}'",enumerator.Key.ToString()));
				//add icon
				if(rows.Length>=1)
				{
					Constants.nodeIconList.Images.Add((Image)enumerator.Value);
					Constants.htNodeIcons.Add(rows[0]["NodeID"],curIndex++);
				}
			}			
			resourceReader.Close();
		}

		/// <summary>
		/// Returns license info
		/// </summary>
		/// <returns></returns>
		public static string GetStringLicenseInfo()
		{
			return string.Format("Organization: {0}\nUser: {1}\nType: {2}\nSerial Number: \n{3}",Constants.licenseOrganization,Constants.licenseUser,Constants.licenseType,Constants.licenseSerialNumber);
		}

		public static string GetAuthorInfo()
		{           
			return string.Format("{0}, {1}",Constants.licenseUser,Constants.licenseOrganization);
		}
		
		public static string GetSerialNumber()
		{
			return Constants.licenseSerialNumber;
		}
		/// <summary>
		/// Returns true if this is the trial version of the product
		/// </summary>
		/// <returns></returns>
		public static bool IsTrial()
		{
			// Case-insensitive substring test on the user name.
			return Constants.licenseUser.ToLower().IndexOf("trial")>-1;
		}
		/// <summary>
		/// Returns true if this is the some academic version of the product
		/// </summary>
		/// <returns></returns>
		public static bool IsAcademic()
		{
			// Also true for an "academic site license", so IsAcademicSite implies IsAcademic.
			return Constants.licenseType.ToLower().IndexOf("academic")>-1;
		}
		public static bool IsAcademicSite()
		{
			return Constants.licenseType.ToLower().IndexOf("academic site license")>-1;
		}
		public static bool IsPublisher()
        {
            return Constants.licenseType.ToLower().IndexOf("publisher")>-1;
        }

		public static void ResolutionMapping(Control rmCon)
		{
			// Scales relative to a 1024 x 768 layout. For example, a 1280 x 1024 screen scales by
			// 1.25 horizontally and about 1.33 vertically.
			rmCon.Scale(Screen.PrimaryScreen.Bounds.Width/1024F,Screen.PrimaryScreen.Bounds.Height/768F);
			
			foreach(Control ctrl in rmCon.Controls)
			{
				// Only direct children get new fonts. Bold text becomes the bold font, exactly
				// 10-point text becomes the third font, and everything else gets the regular font.
				if(ctrl.Font.Bold)
					ctrl.Font=systemFontBold;
				else if(ctrl.Font.Size == 10)
					ctrl.Font = systemFontArabic;
				else
					ctrl.Font = systemFont;
			}
		}

        #region Encrypt/Decrypt

        public static void Encrypt(string password,string strMainFile,string strEncryptedFile)
		{
		
			try
			{
				int len,a;
				// Normalizes the password to exactly eight characters. Longer passwords are cut,
				// and shorter ones are padded with the digits 0, 1, 2 and so on, so "abc" becomes
				// "abc01234".
				if(password.Length>8)
				{
					password=password.Substring(0,8);
				}
				else if(password.Length<8)
				{
					len=8-password.Length;
					for(a=0;a<len;a++)
					{
						password=password+a;
					}
				}

				UnicodeEncoding enc=new UnicodeEncoding();
				// UTF-16 uses two bytes per character, giving a 16-byte key. The same array is
				// passed as both key and IV, and Decrypt must do the same.
				byte[] key=enc.GetBytes(password);
				
				FileStream fsOut=new FileStream(strEncryptedFile,FileMode.Create);
				RijndaelManaged RMCrypto=new RijndaelManaged();

				CryptoStream cs=new CryptoStream(fsOut,RMCrypto.CreateEncryptor(key,key),CryptoStreamMode.Write);

				FileStream fsIn=new FileStream(strMainFile,FileMode.Open);

				int data;
                
				// Copies the file one byte at a time through the encrypting stream.
				while((data=fsIn.ReadByte())!=-1)
				{
					cs.WriteByte((byte)data);
				}
			
				fsIn.Close();
				// Closing the crypto stream writes the final padded block. With the default PKCS7
				// padding, a 100-byte file becomes 112 bytes.
				cs.Close();
				fsOut.Close();
			}
			catch
			{
				// Any failure shows a message and returns normally, and a partly written output
				// file may remain.
				System.Windows.Forms.MessageBox.Show(MessageManager.GetString("EncError"),MessageManager.GetString("Error"));
			}
		
		}

		public static void Decrypt(string password,string strMainFilePath,string strDecryptedFilePath)
		{

			try
			{
				int len,a;
				// Must normalize the password exactly as Encrypt does, or the derived key will
				// differ.
				if(password.Length>8)
				{
					password=password.Substring(0,8);
				}
				else if(password.Length<8)
				{
					len=8-password.Length;
					for(a=0;a<len;a++)
					{
						password=password+a;
					}
				}

				UnicodeEncoding enc=new UnicodeEncoding();
				byte[] key=enc.GetBytes(password);

				FileStream fsIn=new FileStream(strMainFilePath,FileMode.Open);

				RijndaelManaged RMCrypto=new RijndaelManaged();

				CryptoStream cs=new CryptoStream(fsIn,RMCrypto.CreateDecryptor(key,key),CryptoStreamMode.Read);

				FileStream fsOut=new FileStream(strDecryptedFilePath,FileMode.Create);

				int data;

				// A wrong key usually surfaces only at the end, when the padding check throws, and
				// that lands in the catch below.
				while((data=cs.ReadByte())!=-1)
				{
					fsOut.WriteByte((byte)data);
				}

				fsOut.Close();
				cs.Close();
				fsIn.Close();
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show(MessageManager.GetString("DecError"),MessageManager.GetString("Error"));
			}

		}
		#endregion
		
	}
}
