/*
 * Stands in for the Shockwave Flash player ActiveX control. This machine has no Flash player and
 * Mono no ActiveX, so the control plays nothing: it paints the movies it holds and what their SWF
 * headers say (signature, version, file length, frame count).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
	public class AxShockwaveFlash : Control, ISupportInitialize
	{
		private string movie = "";
		private string movieText = "";
		private string loadedText = "";

		public AxHost.State OcxState { get; set; }

		public string Movie
		{
			get { return movie; }
			set
			{
				movie = value;
				movieText = Describe(value);
				Repaint();
			}
		}

		/// <summary>
		/// Always 0: nothing plays.
		/// </summary>
		public int FrameNum
		{
			get { return 0; }
		}

		public void LoadMovie(int layer, string url)
		{
			loadedText = "Level " + layer + ": " + Describe(url);
			Repaint();
		}

		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Rewind()
		{
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.DrawString("Flash playback is not available.\n" + movieText + "\n" + loadedText, Font, SystemBrushes.ControlText, ClientRectangle);
		}

		/// <summary>
		/// Callers set the movie from a worker thread too.
		/// </summary>
		private void Repaint()
		{
			if (InvokeRequired && IsHandleCreated)
				BeginInvoke(new MethodInvoker(Invalidate));
			else
				Invalidate();
		}

		private static string Describe(string file)
		{
			if (String.IsNullOrEmpty(file))
				return "";
			string name = file.Substring(file.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
			if (!File.Exists(file))
				return name + ": not found";
			using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
			{
				string signature = Encoding.ASCII.GetString(reader.ReadBytes(3));
				if (signature != "FWS" && signature != "CWS")
					return name + ": not a SWF file";
				int version = reader.ReadByte();
				uint length = reader.ReadUInt32();
				Stream body = reader.BaseStream;
				if (signature == "CWS")
				{
					// The rest is a zlib stream: its two header bytes come before the deflate data.
					body.Seek(2, SeekOrigin.Current);
					body = new DeflateStream(body, CompressionMode.Decompress);
				}
				// The stage RECT takes 5 + 4 * n bits, n being its first 5 bits; the frame rate
				// (2 bytes) and the frame count follow.
				byte[] head = new byte[21];
				int read = 0;
				int count;
				while (read < head.Length && (count = body.Read(head, read, head.Length - read)) > 0)
					read += count;
				int rectBytes = (5 + 4 * (head[0] >> 3) + 7) / 8;
				int frames = head[rectBytes + 2] | head[rectBytes + 3] << 8;
				return String.Format("{0}: {1} SWF version {2}, {3} bytes, {4} frame(s)", name, signature == "CWS" ? "compressed" : "uncompressed", version, length, frames);
			}
		}
	}
}
