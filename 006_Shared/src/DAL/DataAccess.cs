/*
 * Holds a shared NodeSystem loaded from an XML file, reads data-access settings from an XmlParser
 * into static fields, and copies values between a form's controls and one DataTable row. The
 * controls' Tag values hold column names. FillRowFromControls copies control values into drCurRow,
 * BindData copies the row back into the controls, and UpdateColumnFromControl writes a single
 * control. Each method works on whatever row is current, so drCurRow must be set first.
 */
using System;
using System.Data;
using Shared.Xml;
using System.Collections;
using System.Windows.Forms;
using Shared.Miscellenous;

namespace Shared.DAL
{
	public class DataAccess
	{
		/// <summary>
		/// Static, so every caller sees the most recently loaded instance; each Initialize call
		/// replaces it.
		/// </summary>
		public static NodeSystem dsNodeSystem;
		
		public DataAccess()
		{
		}

		public void	Initialize(string xmlFilePath)
		{
			dsNodeSystem = new NodeSystem() ;
			dsNodeSystem.ReadXml(xmlFilePath);
		}
	}

	public class DataProvider
	{
		private DataSourceType dataSourceType;
		/// <summary>
		/// These are static while dataSourceType is per instance, so the static properties return
		/// the values from the last DataProvider constructed.
		/// </summary>
		private static ConnectionType cnnType;
		private static DatabaseType databaseType;
		private static string connectionString;
		public static string cnnStringTemp;

		public static DataAccessObjects dataAccess;

		#region Properties

		public static ConnectionType CnnType 
		{
			get { return cnnType;  }
			set { cnnType = value; }
		}
		public static DatabaseType	DataBaseType
		{
			get { return databaseType; }
			set { databaseType = value; }
		}
		public static string ConnectionString
		{
			get { return connectionString;	}
			set { connectionString = value; }
		}

		#endregion

		#region Constructor - Initialize

		public DataProvider(Shared.Xml.XmlParser xmlParser) 
		{
			ReadDataAccessParametersFromXML(xmlParser);
		}

		/// <summary>
		/// Read all the xml params 
		/// </summary>
		/// <param name="xmlParser"></param>
		private void ReadDataAccessParametersFromXML(XmlParser xmlParser)
		{
			// Each key in htParams is read as a tag name under DataAccess. DataSourceType,
			// ConnectionType and DatabaseType must all be present, or ToString throws
			// NullReferenceException.
			xmlParser.MoveToChild("DataAccess");

			Hashtable htParams = xmlParser.GetAllTags("Text/text()") ;

			// Enum.Parse ignores case here, so "oledb" parses as DataSourceType.OLEDB. An unknown
			// name throws ArgumentException.
			dataSourceType = (DataSourceType) Enum.Parse(typeof(DataSourceType), htParams["DataSourceType"].ToString(), true);
			cnnType        = (ConnectionType) Enum.Parse(typeof(ConnectionType), htParams["ConnectionType"].ToString(), true);
			databaseType   = (DatabaseType)   Enum.Parse(typeof(DatabaseType),   htParams["DatabaseType"].ToString(),   true);

			// After these removals htParams holds only connection parameters.
			htParams.Remove("DataSourceType");
			htParams.Remove("ConnectionType");
			htParams.Remove("DatabaseType");

			switch(dataSourceType)
			{
				case DataSourceType.OLEDB :

					CnnParams cnnParams = new CnnParams();
					cnnParams.htParams = htParams;
					break;

				case DataSourceType.XML :
					
					break;
			}
		}
		#endregion

		#region Connection String

		public static DataAccessObjects InitializeDataAccessObjects()
		{
			DataAccessObjects dataAccessObjTemp = new DataAccessObjects();
			return dataAccessObjTemp;
		}

		#endregion
	}

	public class DisconnectedOperations
	{
		public DataRow			 drCurRow;
		public DataTable		dtCurTable;
		protected string		strTableName;
		protected DataSet		dsSystem;
		protected Control		host;

		public DisconnectedOperations(Control host, DataSet dsSystem, string tableName)
		{
			this.dsSystem      = dsSystem ;
			this.strTableName  = tableName;  
			this.host		   = host ;		
			// Tables[name] returns null for an unknown table name, and later calls then fail on
			// dtCurTable.
			dtCurTable         = dsSystem.Tables[strTableName] ;   
		}

		/// <summary>
		/// The row is filled before Rows.Add, so column constraints are checked against the control
		/// values when it is added.
		/// </summary>
		public void InsertRow()
		{
			drCurRow = dtCurTable.NewRow();
			FillRowFromControls() ;		
			dtCurTable.Rows.Add(drCurRow);
		}

		public void FillRowFromControls()
		{
			FillRowFromControls(this.host) ;
		}

		/// <summary>
		/// Only direct children of host are visited, so tagged controls inside nested panels are
		/// skipped. Disabled controls are also skipped, which leaves NewRow's column defaults in
		/// place. An empty TextBox or an unselected list becomes DBNull, while a Label's text is
		/// stored even when empty.
		/// </summary>
		public void FillRowFromControls(Control host)
		{
			foreach(Control con in host.Controls)
			{
				if(con.Tag != null && con.Enabled)
				{
					if(con is TextBox)
				    {
						if(con.Text != "")
						{
							drCurRow[con.Tag.ToString()] = con.Text ;
						}
						else
						{
							drCurRow[con.Tag.ToString()] = DBNull.Value ;
						}
					}
					else if(con is Label)
					{
						drCurRow[con.Tag.ToString()] = con.Text ;
					}
					else if(con is ListControl)
					{
						if(((ListControl)con).SelectedIndex != -1)
						{
							drCurRow[con.Tag.ToString()] = ((ListControl)con).SelectedValue ;
						}
						else
						{
							drCurRow[con.Tag.ToString()] = DBNull.Value ;
						}
					}
					else if(con is CheckBox)
					{
						drCurRow[con.Tag.ToString()] = ((CheckBox)con).Checked ;
					}
				}
			}
		}

		/// <summary>
		/// DataRow.Delete removes a row still in the Added state outright and marks other rows
		/// Deleted until AcceptChanges.
		/// </summary>
		public void DeleteRow()
		{
			drCurRow.Delete();
		}

		public void BindData(DataRow row)
		{
			this.drCurRow = row;
			BindData();
		}

		public void BindData()
		{
			foreach(Control con in host.Controls)
			{
				if(con.Tag != null)
				{
					BindingDetails(con) ;
				}
			}	
			
		}

		/// <summary>
		/// DBNull shows as "" in a TextBox or Label. A CheckBox column must hold a bool, because
		/// the cast throws InvalidCastException on DBNull.
		/// </summary>
		private void BindingDetails(Control con)
		{
			if(con.Tag != null)
			{
				if(con is TextBox || con is Label)
				{
					con.Text = (drCurRow[con.Tag.ToString()]).ToString();

				} 
				else if (con is ListControl )
				{
					if(drCurRow[con.Tag.ToString()] != DBNull.Value)
					{
						((ListControl)con).SelectedValue = (drCurRow[con.Tag.ToString()]).ToString() ;
					}
					else
					{
						((ListControl)con).SelectedIndex = -1 ;
					}
				}
				else if(con is CheckBox)
				{			
					((CheckBox) con).Checked         = (bool)drCurRow[con.Tag.ToString()];
				}
			}
		}

		/// <summary>
		/// sender must be a Control and drCurRow must not be null. Unlike FillRowFromControls, a
		/// Label is not written here; only the edit brackets are applied to it.
		/// </summary>
		public void UpdateColumnFromControl(object sender)
		{
			Control ctrl = (Control) sender ;
			if(ctrl.Tag != null)
			{
				drCurRow.BeginEdit() ;
				if(ctrl is TextBox) 
				{
					if(ctrl.Text != "")
					{
						drCurRow[ctrl.Tag.ToString()] = ctrl.Text ;
					}
					else
					{
						drCurRow[ctrl.Tag.ToString()] = DBNull.Value ;
					}
				}
				else if(ctrl is ListControl) 
				{
					if(((ListControl) ctrl).SelectedIndex != -1)
					{
						drCurRow[ctrl.Tag.ToString()] = ((ListControl)ctrl).SelectedValue;    
					}
					else
					{
						drCurRow[ctrl.Tag.ToString()] = DBNull.Value ;
					}
				}
				else if(ctrl is CheckBox) 
				{
					drCurRow[ctrl.Tag.ToString()] = ((CheckBox)ctrl).Checked ;
				}
				drCurRow.EndEdit() ;
			}
		}
	}

	#region Class DataObject
	

	public class CnnParams
	{
		public Hashtable htParams;

		public CnnParams()
		{
			htParams = new Hashtable();
		}
	}

	public class XMLParameters
	{
		public XMLParameters()
		{ }
	}
	#endregion
}
