/*
 * Edits text in a RichTextBox, with toolbar toggles for bold, italic, underline and alignment and
 * combos for font and size, all acting on the current selection. Toolbar clicks, combo changes and
 * Ctrl+B/I/U write a new SelectionFont or SelectionAlignment. rtbText_SelectionChanged reads the
 * selection back into the buttons and combos, and disableUpdate stops toolbar clicks from applying
 * formatting during that read-back. After Initialize, every text change goes to
 * PropertyShared.SaveValue.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class RichTextEditor : System.Windows.Forms.UserControl, IPropertyChild
	{
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.RichTextBox rtbText;
		private System.Windows.Forms.ToolBarButton tbBold;
		private System.Windows.Forms.ToolBarButton tbItalic;
		private System.Windows.Forms.ToolBarButton tbUnderline;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolBarButton tbAlignLeft;
		private System.Windows.Forms.ToolBarButton tbAlignCenter;
		private System.Windows.Forms.ToolBarButton tbAlignRight;
		private System.Windows.Forms.ComboBox cboSize;
		private FontComboBox cboFont;

		/// <summary>
		/// True while a toolbar click or a selection read-back is running; toolBar_ButtonClick
		/// returns at once while it is set.
		/// </summary>
		private bool disableUpdate = false;
		private bool skipCharacter = false;
		/// <summary>
		/// Set by any Ctrl or Alt key-down. The next TextChanged clears it and runs the selection
		/// read-back once.
		/// </summary>
		private bool readBackPending = false;

		public RichTextEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			cboFont.Populate(false);
			PopulateFontSizes();
		}

		private void PopulateFontSizes()
		{
			// Gives every size from 8 to 11 and then the even sizes 12 to 28: 8, 9, 10, 11, 12, 14
			// … 28. The sizes 36, 48 and 72 are added after these.
			for(int i=8;i<=28;i++)
				if (i<12 || i%2==0)
					cboSize.Items.Add(i);
			this.cboSize.Items.AddRange(new object[] {36,48,72});
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RichTextEditor));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.tbBold = new System.Windows.Forms.ToolBarButton();
			this.tbItalic = new System.Windows.Forms.ToolBarButton();
			this.tbUnderline = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.tbAlignLeft = new System.Windows.Forms.ToolBarButton();
			this.tbAlignCenter = new System.Windows.Forms.ToolBarButton();
			this.tbAlignRight = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.rtbText = new System.Windows.Forms.RichTextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.cboFont = new FontComboBox();
			this.cboSize = new System.Windows.Forms.ComboBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tbBold,
																					   this.tbItalic,
																					   this.tbUnderline,
																					   this.toolBarButton1,
																					   this.tbAlignLeft,
																					   this.tbAlignCenter,
																					   this.tbAlignRight});
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(256, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(256, 26);
			this.toolBar.TabIndex = 0;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// tbBold
			// 
			this.tbBold.ImageIndex = 0;
			this.tbBold.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbBold.Tag = "SBold";
			// 
			// tbItalic
			// 
			this.tbItalic.ImageIndex = 1;
			this.tbItalic.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbItalic.Tag = "SItalic";
			// 
			// tbUnderline
			// 
			this.tbUnderline.ImageIndex = 2;
			this.tbUnderline.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbUnderline.Tag = "SUnderline";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbAlignLeft
			// 
			this.tbAlignLeft.ImageIndex = 3;
			this.tbAlignLeft.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbAlignLeft.Tag = "ALeft";
			// 
			// tbAlignCenter
			// 
			this.tbAlignCenter.ImageIndex = 4;
			this.tbAlignCenter.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbAlignCenter.Tag = "ACenter";
			// 
			// tbAlignRight
			// 
			this.tbAlignRight.ImageIndex = 5;
			this.tbAlignRight.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbAlignRight.Tag = "ARight";
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// rtbText
			// 
			this.rtbText.AcceptsTab = false;
			this.rtbText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbText.HideSelection = false;
			this.rtbText.Location = new System.Drawing.Point(0, 24);
			this.rtbText.Name = "rtbText";
			this.rtbText.Size = new System.Drawing.Size(512, 232);
			this.rtbText.TabIndex = 1;
			this.rtbText.Text = "";
			this.rtbText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rtbText_KeyDown);
			this.rtbText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.rtbText_KeyPress);
			this.rtbText.SelectionChanged += new System.EventHandler(this.rtbText_SelectionChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.cboFont,
																				 this.toolBar,
																				 this.cboSize});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(512, 24);
			this.panel1.TabIndex = 2;
			// 
			// cboFont
			// 
			this.cboFont.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cboFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFont.IntegralHeight = false;
			this.cboFont.Location = new System.Drawing.Point(0, 0);
			this.cboFont.MaxDropDownItems = 20;
			this.cboFont.Name = "cboFont";
			this.cboFont.PropertyName = null;
			this.cboFont.Size = new System.Drawing.Size(200, 21);
			this.cboFont.TabIndex = 5;
			this.cboFont.SelectedIndexChanged += new System.EventHandler(this.cboFont_SelectedIndexChanged);
			// 
			// cboSize
			// 
			this.cboSize.Location = new System.Drawing.Point(200, 0);
			this.cboSize.Name = "cboSize";
			this.cboSize.Size = new System.Drawing.Size(56, 21);
			this.cboSize.TabIndex = 4;
			this.cboSize.TextChanged += new System.EventHandler(this.cboSize_TextChanged);
			this.cboSize.SelectedIndexChanged += new System.EventHandler(this.cboSize_SelectedIndexChanged);
			// 
			// RichTextEditor
			// 
			this.Controls.Add(this.rtbText);
			this.Controls.Add(this.panel1);
			this.Name = "RichTextEditor";
			this.Size = new System.Drawing.Size(512, 256);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private string propertyName;
		public string PropertyName
		{
			get{return propertyName;}
			set{propertyName = value;}
		}

		#region IPropertyChild Members

		public void Initialize()
		{
			rtbText.TextChanged+=new EventHandler(rtbText_TextChanged);
		}

		public string GetValueToSave()
		{
			// Returns the Rtf property, which keeps the fonts and alignment applied in the editor
			// with the characters.
			return rtbText.Rtf;
		}

		public void PopulateControl(object val)
		{
			// A null or empty value leaves the current text in place; a value that is not RTF is
			// shown as plain text.
			if (val!=null && val.ToString().StartsWith(@"{\rtf"))
				rtbText.Rtf = val.ToString();
			else if (val!=null && val.ToString().Length>0)
				rtbText.Text = val.ToString();
		}
		#endregion

		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (disableUpdate)
				return;
			disableUpdate = true;
			string tag = e.Button.Tag.ToString();
			// Tags beginning with S are style toggles and tags beginning with A are alignment
			// buttons; any other tag changes nothing.
			if (tag[0]=='S')
			{
				if (cboFont.SelectedIndex==-1 || cboSize.Text=="" || rtbText.SelectionFont==null)
				{
					// The flag is cleared before leaving, because while it stays set every later
					// click returns at once.
					disableUpdate = false;
					return;
				}
				// The style is rebuilt from all three toggles, not only the clicked one. Bold and
				// Underline pushed gives Bold|Underline, and the selection's family and size are
				// kept.
				FontStyle fs = FontStyle.Regular;
				if (tbBold.Pushed)
					fs|=FontStyle.Bold;
				if (tbItalic.Pushed)
					fs|=FontStyle.Italic;
				if (tbUnderline.Pushed)
					fs|=FontStyle.Underline;
				string font = rtbText.SelectionFont.FontFamily.Name;
				float size = rtbText.SelectionFont.Size;
				rtbText.SelectionFont = new Font(font,size,fs);
			}
			else if (tag[0]=='A')
			{
				ToolBarButton button;
				HorizontalAlignment alignment;
				if (tag==tbAlignLeft.Tag.ToString())
				{
					button = tbAlignLeft;
					alignment = HorizontalAlignment.Left;
				}
				else if (tag==tbAlignRight.Tag.ToString())
				{
					button = tbAlignRight;
					alignment = HorizontalAlignment.Right;
				}
				else 
				{
					button = tbAlignCenter;
					alignment = HorizontalAlignment.Center;
				}
				// A toggle button flips Pushed before this handler runs, so this branch acts only
				// when the click pushed the button. Clicking the active alignment just releases it
				// and leaves the alignment unchanged.
				if (button.Pushed)
				{
					tbAlignCenter.Pushed = tbAlignLeft.Pushed = tbAlignRight.Pushed = false;
					rtbText.SelectionAlignment = alignment;
					button.Pushed = true;
				}
			}
			disableUpdate = false;
		}

		private void rtbText_TextChanged(object sender, System.EventArgs e)
		{
			if (readBackPending)
			{
				readBackPending = false;
				rtbText_SelectionChanged(null,null);
			}
			PropertyShared.SaveValue(this);
		}

		private void cboFont_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cboFont.SelectedIndex==-1 || cboSize.Text=="" || rtbText.SelectionFont==null)
			{
				return;
			}
			FontStyle fs = rtbText.SelectionFont.Style;
			float size = rtbText.SelectionFont.Size;
			rtbText.SelectionFont = new Font(cboFont.Text,size,fs);
		}

		private void cboSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A size that is not a number above zero changes nothing.
			float size;
			if (cboFont.SelectedIndex==-1 || !float.TryParse(cboSize.Text,out size) || size<=0 || rtbText.SelectionFont==null)
			{
				return;
			}
			FontStyle fs = rtbText.SelectionFont.Style;
			string font = rtbText.SelectionFont.FontFamily.Name;
			rtbText.SelectionFont = new Font(font,size,fs);
		}

		private void cboSize_TextChanged(object sender, System.EventArgs e)
		{
			cboSize_SelectedIndexChanged(null,null);
		}

		private void rtbText_SelectionChanged(object sender, System.EventArgs e)
		{
			disableUpdate = true;
			tbAlignCenter.Pushed = tbAlignLeft.Pushed = tbAlignRight.Pushed = false;
			switch (rtbText.SelectionAlignment)
			{
				case HorizontalAlignment.Left:
					tbAlignLeft.Pushed = true;
					break;
				case HorizontalAlignment.Center:
					tbAlignCenter.Pushed = true;
					break;
				case HorizontalAlignment.Right:
					tbAlignRight.Pushed = true;
					break;
			}
			// A selection over several fonts or sizes has no SelectionFont; the font controls then
			// keep what they show.
			if (rtbText.SelectionFont==null)
			{
				disableUpdate=false;
				return;
			}
			tbBold.Pushed = rtbText.SelectionFont.Bold;
			tbItalic.Pushed = rtbText.SelectionFont.Italic;
			tbUnderline.Pushed = rtbText.SelectionFont.Underline;
			// IndexOf gives -1 when the family is not in the list, which clears the combo.
			// cboFont_SelectedIndexChanged then returns without changing the font.
			cboFont.SelectedIndex = cboFont.Items.IndexOf(rtbText.SelectionFont.FontFamily.Name);
			cboSize.Text = rtbText.SelectionFont.Size.ToString();
			disableUpdate=false;
		}

		private void rtbText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (skipCharacter)
			{
				e.Handled=true;
				skipCharacter=false;
			}
		}

		private void rtbText_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ToolBarButton tbb = null;
			if (e.Control && e.KeyCode==Keys.B)
				tbb = tbBold;
			else if (e.Control && e.KeyCode==Keys.I)
				tbb = tbItalic;
			else if (e.Control && e.KeyCode==Keys.U)
				tbb = tbUnderline;
			if (tbb!=null)
			{
				skipCharacter=true;
				// Pushed is flipped here by hand because toolBar_ButtonClick reads the toggle
				// states and does not flip them itself.
				tbb.Pushed = !tbb.Pushed;
				toolBar_ButtonClick(null,new ToolBarButtonClickEventArgs(tbb));
			}
			if (e.Control || e.Alt)
			{
				readBackPending = true;
			}
		}
	}
}
