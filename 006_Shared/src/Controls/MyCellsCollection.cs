/*
 * Gives typed, index-based access to an ordered list of MyCell objects; the ArrayList constructor
 * keeps the caller's list by reference, so changes made through either side are seen by both.
 */
using System.Collections;

namespace Shared.Controls
{
	public class MyCellsCollection
	{
		private ArrayList cells;

		public MyCellsCollection()
		{
			cells = new ArrayList();
		}

		public MyCellsCollection(ArrayList cells_)
		{
			cells = cells_;
		}

		public void AddCell(string val, MySettingsCellTextAlignment alignment)
		{
			cells.Add(new MyCell(val, alignment));
		}

		public int Count
		{
			get
			{
				return cells.Count;
			}
		}

		public MyCell this[int index]
		{
			get
			{
				return (MyCell)cells[index];
			}
			set
			{
				cells[index] = value;
			}
		}
	}
}
