using System.Collections.Generic;

namespace App.Panels
{
	/// <summary>
	/// What is selected on a page: selecting an element replaces the selection unless it adds to
	/// it, and each element is told when it is selected and deselected.
	/// </summary>
	public class SelectionStore
	{
		private readonly List<ISelectable> selected = new List<ISelectable>();

		/// <summary>
		/// Selects the element, alone or added to the selection; returns whether it is selected.
		/// </summary>
		public bool Select(ISelectable element, bool adding)
		{
			SelectionContext context = new SelectionContext(this, adding);
			if (!adding)
			{
				foreach (ISelectable other in selected.ToArray())
				{
					if (other != element)
					{
						selected.Remove(other);
						other.Deselect(context);
					}
				}
			}
			if (element.Select(context))
			{
				if (!selected.Contains(element))
				{
					selected.Add(element);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deselects the element.
		/// </summary>
		public void Deselect(ISelectable element)
		{
			if (selected.Remove(element))
			{
				element.Deselect(new SelectionContext(this, false));
			}
		}

		/// <summary>
		/// Deselects every element.
		/// </summary>
		public void Clear()
		{
			SelectionContext context = new SelectionContext(this, false);
			foreach (ISelectable element in selected.ToArray())
			{
				selected.Remove(element);
				element.Deselect(context);
			}
		}

		/// <summary>
		/// Returns what is selected, in the order it was selected.
		/// </summary>
		public IList<ISelectable> GetSelected()
		{
			return selected.AsReadOnly();
		}
	}
}
