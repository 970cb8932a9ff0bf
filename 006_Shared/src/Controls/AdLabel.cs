/*
 * Read-only label for a property: Initialize takes its alignment and caption from the DataRow in
 * Tag, and GetValueToSave returns null.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Shared.Controls
{
	public class AdLabel : Label, IPropertyChild
	{
		private string propertyName;

		public string PropertyName
		{
			get {return propertyName;}
			set {propertyName = value;}
		}

		public AdLabel()
		{}

		virtual public void Initialize()
		{
			DataRow row = (DataRow) Tag;

			Font = Constants.fntLbl;
			// Arguments must name a ContentAlignment member, matched ignoring case, such as
			// "middleleft"; other text makes Enum.Parse throw.
			TextAlign = (System.Drawing.ContentAlignment) Enum.Parse(typeof(System.Drawing.ContentAlignment), 
				                                                     row["Arguments"].ToString(), true);
			AutoSize = true;
			Text = row["AlternateArguments"].ToString();
		}

		virtual public string GetValueToSave()
		{
			return null;
		}

		virtual public void PopulateControl(object val)
		{
			if (val != null && val != DBNull.Value)
			{
				this.Text = val.ToString();
			}
		}
	}
}
