/*
 * Tree-backed drop-down whose nodes and saved value come from a DynamicContent helper for a
 * DynamicContentType. It fills, loads and saves only when its grandparent is an IPropertiesWindow.
 * The tree is generated on the first PopulateControl, the stored value is then loaded into it, and
 * each tree selection saves through PropertyShared.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using UtilityLibrary.Combos;
using Shared.Dynamics;

namespace Shared.Controls
{
	public class AdTreeCombo : TreeCombo, IPropertyChild
	{
		private DynamicContentType type;
		private DynamicContent dynamicContent;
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

		public AdTreeCombo() : base()
		{
			dynamicContent = new DynamicContent();
		}
		
		public DynamicContentType DynamicContentType
		{
			set{type = value;}
			get{ return type;}
		}
		
		public void Initialize()
		{
			Height = Constants.cboTreeHeight;
			Width = Constants.cboTreeWidth;
			TreeDropDown.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.AdTreeCombo_AfterSelect);
		}

		public string GetValueToSave()
		{
			return dynamicContent.GetDynamicContentvalue(type, this, propertyName);
		}
		
		public void PopulateControl(object val)
		{
			if (Parent.Parent is IPropertiesWindow)
			{
				// Generating only while the tree is empty keeps later populates from rebuilding
				// it.
				if (this.TreeDropDown.Nodes.Count == 0)
				{
					Populate();
				}
				dynamicContent.LoadDynamicContent(val, this, type);
			}
		}
		
		private void Populate()
		{
			DataRow row = (DataRow) this.Tag;

			if (row != null)
			{
				// The row's dynamicContent column, matched ignoring case, overrides any type set
				// through the DynamicContentType property; without a Tag row that set type is
				// used.
				type = (DynamicContentType) Enum.Parse(typeof(DynamicContentType), row["dynamicContent"].ToString(), true);
			}
			IPropertiesWindow window = (IPropertiesWindow) Parent.Parent;
			dynamicContent.GenerateDynamicContent(window, this, type);
		}

		private void AdTreeCombo_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (Parent.Parent is IPropertiesWindow)
			{
				PropertyShared.SaveValue(this);
			}
		}

		private void InitializeComponent() {

			m_tree.Location = new System.Drawing.Point(17, 17);
			m_tree.Name = "m_tree";
			m_dropDownForm.ClientSize = new Size(300, 300);
			m_dropDownForm.Name = "m_dropDownForm";
			m_dropDownForm.Load += new System.EventHandler(this.m_dropDownForm_Load);
		}

		private void m_dropDownForm_Load(object sender, System.EventArgs e) {

		}
	}
}
