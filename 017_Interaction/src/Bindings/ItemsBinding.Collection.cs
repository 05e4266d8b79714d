using System.Collections.Generic;

namespace Bindings
{
	internal static partial class ItemsBinding
	{
		internal sealed partial class ItemsControlCollection
		{
			internal global::F.SelectionPresenter jp;
			internal List<global::F.ListItem> jq = new List<global::F.ListItem>();

			internal ItemsControlCollection(global::F.SelectionPresenter presenter)
			{
				this.jp = presenter;
			}
		}
	}
}
