/*
 * Drop-down list of one property's possible values. Bind filters the shared PossibleValues table
 * by the PropertyID of the DataRow in Tag. PopulateControl selects the stored value by its name,
 * and every selection change saves the selected ValueName back through PropertyShared.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Shared.DAL;
using Shared.Dynamics;
using Shared.Miscellenous;

namespace Shared.Controls
{
	public class AdComboBox : ComboBox, IPropertyChild	
	{
		private string propertyName;

		public string PropertyName
		{
			get
			{
				return propertyName;
			}
			set
			{
				propertyName = value;
			}
		}

		public AdComboBox()
		{}

		public void Initialize()
		{
			Height = Constants.ctrHeight;
			Width = Constants.cboWidth;
			DropDownStyle = ComboBoxStyle.DropDownList;
			SelectedIndexChanged += new System.EventHandler(ComboBox_SelectedIndexChanged);
		}

		public void Bind()
		{
			// Sorting on ValueName is what lets PopulateControl find the stored name with
			// DataView.Find, which searches the sort column; a Tag row with PropertyID 7 gives the
			// filter "PropertyID = 7".
			DataView view = new DataView(DataAccess.dsNodeSystem.PossibleValues,
				"PropertyID = " + ((DataRow) Tag)["PropertyID"].ToString(),
				"ValueName", DataViewRowState.CurrentRows);

			DataSource = view;
			DisplayMember = "ValueName";
			ValueMember = "ValueID";
		}

		private void ComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		public string GetValueToSave()
		{
			// An item must be selected; the saved text is the same ValueName that PopulateControl
			// looks up.
			return ((DataRowView) SelectedItem)["ValueName"].ToString();
		}

		public void PopulateControl(object val)
		{
			if (this.DataSource == null)
			{
				Bind();
			}
		
			if (val == null || val == DBNull.Value) { return; }

			string strValue = val.ToString();
			DataView dv = (DataView) DataSource;

			((CurrencyManager) Parent.BindingContext[DataSource]).Position = dv.Find(strValue);
		}
	}
}
