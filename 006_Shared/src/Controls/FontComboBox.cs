/*
 * Drop-down list of the installed font family names, each drawn in its own font. The items are
 * the family names as strings, so Items.IndexOf(familyName) finds a family; a family without a
 * regular style is drawn in the combo's own font.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class FontComboBox : ComboBox
	{
		private string propertyName;
		/// <summary>
		/// The families listed, in the order of Items.
		/// </summary>
		private ArrayList families = new ArrayList();

		public string PropertyName
		{
			get {return propertyName;}
			set {propertyName = value;}
		}

		/// <summary>
		/// Fills the list with the installed families, each name once (Mono may report a name
		/// more than once). The only caller passes false; the flag changes nothing.
		/// </summary>
		public void Populate(bool flag)
		{
			families.Clear();
			Items.Clear();
			foreach (FontFamily family in FontFamily.Families)
			{
				if (!Items.Contains(family.Name))
				{
					families.Add(family);
					Items.Add(family.Name);
				}
			}
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			e.ItemHeight = Font.Height + 4;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				Font font = Font;
				FontFamily family = (FontFamily) families[e.Index];
				if (family.IsStyleAvailable(FontStyle.Regular))
				{
					font = new Font(family, Font.Size);
				}
				using (Brush brush = new SolidBrush(e.ForeColor))
				{
					e.Graphics.DrawString(Items[e.Index].ToString(), font, brush, e.Bounds.X, e.Bounds.Y + 1);
				}
				if (font != Font)
				{
					font.Dispose();
				}
			}
			e.DrawFocusRectangle();
		}
	}
}
