/*
 * A table row that holds only its cells; the parameterless constructor starts it with an empty
 * collection.
 */
namespace Shared.Controls
{
	public class MyRow
	{
		private MyCellsCollection cells;

		public MyRow()
		{
			cells = new MyCellsCollection();
		}

		public MyRow(MyCellsCollection cells_)
		{
			cells = cells_;
		}

		public MyCellsCollection Cells
		{
			get
			{
				return cells;
			}
			set
			{
				cells = value;
			}
		}
	}
}
