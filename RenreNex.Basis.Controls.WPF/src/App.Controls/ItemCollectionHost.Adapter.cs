/*
 * Pairs a tab presenter with the list of its view contents, both handed in at construction and
 * held in fields the enclosing host can reach.
 */
using System.Collections.Generic;

namespace App.Controls
{
    internal static partial class ItemCollectionHost
    {
        internal sealed partial class ItemCollectionAdapter
        {
            internal global::Tabs.TabPresenter host;
            internal List<global::Tabs.IViewContent> items;

            /// <summary>
            /// Keeps the given list itself, not a copy, so changes through either reference show in
            /// both.
            /// </summary>
            internal ItemCollectionAdapter(global::Tabs.TabPresenter host, List<global::Tabs.IViewContent> items)
            {
                this.host = host;
                this.items = items;
            }
        }
    }
}
