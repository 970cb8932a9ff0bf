/*
 * Stands in for the MenuCommandCollection of the Magic menus library. Every change is passed on
 * to the Windows Forms menu that shows the commands, if there is one.
 */
using System.Collections;
using System.Windows.Forms;

namespace Crownwood.Magic.Menus
{
	public class MenuCommandCollection : CollectionBase
	{
		private Menu owner;

		internal MenuCommandCollection(Menu owner)
		{
			this.owner = owner;
		}

		public MenuCommand this[int index]
		{
			get { return (MenuCommand)List[index]; }
		}

		public int Add(MenuCommand command)
		{
			return List.Add(command);
		}

		public void AddRange(MenuCommand[] commands)
		{
			foreach (MenuCommand command in commands)
				Add(command);
		}

		public void Insert(int index, MenuCommand command)
		{
			List.Insert(index, command);
		}

		public void Remove(MenuCommand command)
		{
			List.Remove(command);
		}

		public int IndexOf(MenuCommand command)
		{
			return List.IndexOf(command);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (owner != null)
				owner.MenuItems.Add(index, ((MenuCommand)value).item);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if (owner != null)
				owner.MenuItems.Remove(((MenuCommand)value).item);
		}

		protected override void OnClearComplete()
		{
			if (owner != null)
				owner.MenuItems.Clear();
		}
	}
}
