/*
 * Keeps a table's rows in insertion order behind typed accessors; the ArrayList constructor shares
 * the caller's list rather than copying it, and RemoveAt shifts later rows down by one index.
 */
using System.Collections;

namespace Shared.Controls
{
	public class MyRowsCollection
	{
		private ArrayList rows;

		public MyRowsCollection()
		{
			rows = new ArrayList();
		}

		public MyRowsCollection(ArrayList rows_)
		{
			rows = rows_;
		}

		public void AddRow(MyRow row)
		{
			rows.Add(row);
		}

		public int Count
		{
			get
			{
				return rows.Count;
			}
		}

		public void RemoveAt(int index)
		{
			rows.RemoveAt(index);
		}

		public void Clear()
		{
			rows.Clear();
		}

		public MyRow this[int index]
		{
			get
			{
				return (MyRow)rows[index];
			}
			set
			{
				rows[index] = value;
			}
		}
	}
}
