/*
 * Two-column key/value grid that stores its rows as one '&'-joined string of URL-encoded pairs.
 * PopulateControl parses that string into a fresh table and builds the column styles from the Tag
 * row, and leaving the grid saves the rows back. The column widths set during binding also decide
 * the save format, so PopulateControl must run before GetValueToSave.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Text;
using Shared.Miscellenous;
using Shared.Dynamics;

namespace Shared.Controls
{
	public class AdDataGrid : DataGrid, IPropertyChild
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

		/// <summary>
		/// Set only by CreateKeyValueTableStyle; GetValueToSave reads valueStyle.Width to decide
		/// whether values are written.
		/// </summary>
		DataGridTextBoxColumn keyStyle;
		DataGridTextBoxColumn valueStyle;


		public AdDataGrid() : base()
		{
			this.CaptionVisible = false;
		}

		public void Initialize()
		{
			Width = Constants.fullWidth;
			Height = Constants.dgHeight;
			Leave += new EventHandler(AdDataGrid_Leave);
		}

		private void AdDataGrid_Leave(object sender, EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}
		
		public string GetValueToSave()
		{
			StringBuilder sb = new StringBuilder();

			foreach (DataRow row in ((DataTable) DataSource).Rows)
			{
				// A zero-width value column means keys only: rows (a,1) and (b,2) save as "a&b"
				// instead of "a=1&b=2".
				if (valueStyle.Width == 0)
				{
					sb.Append(HttpUtility.UrlEncode(row["Key"].ToString()) + "&");
				}
				else
				{
					sb.Append(HttpUtility.UrlEncode(row["Key"].ToString())
						+ "=" + HttpUtility.UrlEncode(row["Value"].ToString()) + "&"); 
				}
			}
			string result = sb.ToString();
			// Drops the trailing '&' left by the loop; with no rows the result stays empty.
			if (sb.Length > 0)
			{	
				result = result.Substring(0, sb.Length-1);
			}
			return result;
		}
		
		private void Bind(object val)
		{
			DataTable table = CreateKeyValueDataTable();

			if (val != null && val.ToString().Length > 0)
			{
				string v = val.ToString();
				
				string [] pairs = v.Split(new char [] { '&' });

				foreach (string pair in pairs)
				{
					// A pair with no '=' or with more than one gets an empty value, so "k" and
					// "k=a=b" both yield key "k" with value "".
					string [] keyValue = pair.Split(new char [] { '=' });

					table.Rows.Add(new string [] { HttpUtility.UrlDecode(keyValue[0]), (keyValue.Length == 2) 
												? HttpUtility.UrlDecode(keyValue[1]) : ""});
				}
			}
			this.TableStyles.Clear();
			this.TableStyles.Add(CreateKeyValueTableStyle());
			DataSource = table;
		}
		
		public DataTable CreateKeyValueDataTable()
		{
			DataTable table = new DataTable("ValuePair");
			table.Columns.Add( new DataColumn("Key") );
			table.Columns.Add( new DataColumn("Value") );

			return table;
		}

		public DataGridTableStyle CreateKeyValueTableStyle()
		{
			DataGridTableStyle ts = new DataGridTableStyle ();
			ts.MappingName = "ValuePair";

			// Create the column styles.
			keyStyle = new DataGridTextBoxColumn ();
			keyStyle.MappingName = "Key";
			
			valueStyle = new DataGridTextBoxColumn ();
			valueStyle.MappingName = "Value";

			// Set other properties. 
			keyStyle.Width = 50;
			keyStyle.NullText = "";
			
			valueStyle.Width = 100;
			valueStyle.NullText = "";

			// Add the DataGridColumnStyle objects to the DataGridTableStyle.
			ts.GridColumnStyles.AddRange(new DataGridColumnStyle[] {keyStyle, valueStyle});


			DataRow row = (DataRow) Tag;

			if (row["Arguments"] != DBNull.Value) 
			{
				// Arguments holds ';'-separated widths by column index. For example, "80;0" makes
				// the key column 80 pixels wide and hides the value column, which switches saving
				// to keys only.
				string [] columnWidths = row["Arguments"].ToString().Split(';');
				for (int i = 0; i < columnWidths.Length; i++)
				{
					ts.GridColumnStyles[i].Width = int.Parse(columnWidths[i]);
				}
			}

			if (row["AlternateArguments"] != DBNull.Value) 
			{
				string [] headerTexts = row["AlternateArguments"].ToString().Split(';');
				for (int i = 0; i < headerTexts.Length; i++)
				{
					// AlternateArguments holds header texts in column order, replacing the
					// message-table Name and Value headers.
					ts.GridColumnStyles[i].HeaderText = headerTexts[i];
				}
			}
			else
			{
				keyStyle.HeaderText = Shared.Miscellenous.Messages.MessageManager.GetString("Name");
				valueStyle.HeaderText = Shared.Miscellenous.Messages.MessageManager.GetString("Value");
			}
			return ts;


		}

		public void PopulateControl(object val)
		{
			Bind(val);
		}

	}
}
