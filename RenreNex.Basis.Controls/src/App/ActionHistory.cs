using System;
using System.Collections;
using System.Collections.Generic;
using Collections;

namespace App
{
	/// <summary>
	/// The history of the actions on the pages that its view follows: a page is followed from
	/// when it is added to the view until it is removed, and the pages added to a followed page
	/// are followed with it.
	/// </summary>
	public class ActionHistory
	{
		private readonly PageView view;

		public ActionHistory()
		{
			view = new PageView();
		}

		/// <summary>
		/// The pages followed.
		/// </summary>
		public PageView GetView()
		{
			return view;
		}

		/// <summary>
		/// The pages an action history follows.
		/// </summary>
		public class PageView
		{
			private readonly List<DiagramList> items = new List<DiagramList>();

			public IList<DiagramList> Items
			{
				get { return items; }
			}

			public bool Contains(DiagramList item)
			{
				return items.Contains(item);
			}

			public void AddItem(DiagramList item)
			{
				if (item != null && !items.Contains(item))
				{
					items.Add(item);
					item.AddItemAdded(OnItemAdded);
					item.AddItemRemoved(OnItemRemoved);
				}
			}

			public void RemoveItem(DiagramList item)
			{
				if (item != null && items.Remove(item))
				{
					item.RemoveItemAdded(OnItemAdded);
					item.RemoveItemRemoved(OnItemRemoved);
				}
			}

			public void AddItems(ICollection collection)
			{
				foreach (object item in collection)
				{
					AddItem(item as DiagramList);
				}
			}

			public void RemoveItems(ICollection collection)
			{
				foreach (object item in collection)
				{
					RemoveItem(item as DiagramList);
				}
			}

			private void OnItemAdded(object sender, ItemChangeArgs e)
			{
				AddItems(e.GetItems());
			}

			private void OnItemRemoved(object sender, ItemChangeArgs e)
			{
				RemoveItems(e.GetItems());
			}
		}
	}
}
