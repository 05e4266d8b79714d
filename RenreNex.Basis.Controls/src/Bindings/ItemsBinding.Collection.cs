/*
 * Keeps the selection presenter passed at construction in jp and starts jq as an empty list of
 * list items.
 */
using System.Collections.Generic;

namespace Bindings
{
	internal static partial class ItemsBinding
	{
		internal sealed partial class ItemsControlCollection
		{
			internal global::ItemLists.SelectionPresenter jp;
			internal List<global::ItemLists.ListItem> jq = new List<global::ItemLists.ListItem>();

			internal ItemsControlCollection(global::ItemLists.SelectionPresenter presenter)
			{
				this.jp = presenter;
			}
		}
	}
}
