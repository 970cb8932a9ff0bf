/*
 * Provides an empty property child form: it sets only its size and name, and its IPropertyChild
 * members neither load nor save any value.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;

using Shared;
using Shared.Controls;
using Shared.DAL;
using Shared.Xml;
using Shared.BaseForms;


namespace Shared.Forms
{
	public class FileManipulationForm : ChildPropertyBaseForm, IPropertyChild
	{
		/// <summary>
		/// Name of the edited property; the form's own code never reads it.
		/// </summary>
		private string propertyName;
		
		public string PropertyName
		{
			get { return propertyName;}
			set { propertyName = value;}
		}
		private System.ComponentModel.IContainer components = null;

		public FileManipulationForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the designer container, if one was created, before the base form is disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(354, 264);
			this.Name = "FileManipulationForm";
		}

		public void Initialize()
		{
		}

		#region IPropertyChild Members

		public string GetValueToSave()
		{
			// Null is returned because the form holds no value to save.
			return null;
		}

		public void PopulateControl(object val)
		{
		}		

		#endregion
	}
}
