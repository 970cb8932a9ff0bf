/*
 * Base user control for composite property editors that hold several string values. Subclasses
 * override GetSaveStuff and SetSaveStuff. GetValueToSave joins that list with ';' after
 * URL-encoding each item, PopulateControl splits a stored value back into a list, and subclasses
 * call component_Changed to save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Data;

using Shared.Miscellenous;
using Shared.Dynamics;

namespace Shared.Controls
{
	public class BaseComponent : System.Windows.Forms.UserControl, IPropertyChild
	{
		private string propertyName;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BaseComponent()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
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

		private void InitializeComponent() {

			this.SuspendLayout();
			this.Size = new Size(Constants.fullWidth, 84);
			this.ResumeLayout(false);
		}

		virtual public void Initialize()
		{
		}

		public string PropertyName
		{
			get {return propertyName;}
			set {propertyName = value;}
		}

		public string GetValueToSave()
		{
			ArrayList saveStuff = GetSaveStuff();
			string joined = "";
			for (int i = 0; i < saveStuff.Count; i++)
			{
				if (i > 0) 
				{
					joined += ";";
				}
				joined += HttpUtility.UrlEncode((string) saveStuff[i]);
			}
			return joined;
		}

		public void PopulateControl(object val)
		{
			// Null, DBNull and empty values leave the subclass state untouched, since SetSaveStuff
			// is not called.
			if (val == null || val == DBNull.Value || val.ToString().Length < 1)
			{
				return;
			}
			ArrayList saveStuff = new ArrayList();
			string text = val.ToString();
			// One entry per ';' segment: "x;y;z" makes three ExtractUrlEncodedValue calls, with
			// indices 0, 1 and 2.
			int iCount = text.Split(';').Length;
			for (int i = 0; i < iCount; i++)
			{
				saveStuff.Add(HttpUtility.ExtractUrlEncodedValue(val.ToString(), ";", i));
			}
			SetSaveStuff(saveStuff);
		}
		
		public ArrayList GetListOfFixedParameters()
		{
			ArrayList arReturn = new ArrayList();
			string sArgs = ((DataRow) Tag)["Arguments"].ToString();
			int iCount = sArgs.Split(';').Length;
			for (int i = 0; i < iCount + 1; i++)
			{
				arReturn.Add(HttpUtility.ExtractUrlEncodedValue(sArgs, ";", i));
			}
			return arReturn;
		}

		public void component_Changed()
		{
			PropertyShared.SaveValue(this);
		}

		virtual public ArrayList GetSaveStuff()
		{
			return new ArrayList();
		}

		virtual public void SetSaveStuff(ArrayList saveStuff)
		{ }
	}
}
