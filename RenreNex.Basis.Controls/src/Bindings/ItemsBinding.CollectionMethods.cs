/*
 * A list of ListItem nodes that mirrors each edit into jp.it.Items, where it stores the node's A()
 * value at the same index. Mutating members call jp.Attach on nodes coming in and jp.Detach on
 * nodes going out, then update jq and Items at the same position. Read-only members answer from jq
 * alone. The two lists stay index-aligned only as long as both are changed through these members.
 */
namespace Bindings
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.FSharp.Core;

    internal static partial class ItemsBinding
    {
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class ItemsControlCollection : ItemCollectionBase
        {
            public override int get_Count()
            {
                return this.jq.Count;
            }

            public override global::ItemLists.ListItem GetItemAt(int index)
            {
                return this.jq[index];
            }

            public override void SetItemAt(int index, global::ItemLists.ListItem node)
            {
                // Replacing a node with the very same instance returns early, skipping the detach
                // and attach; an equal but distinct instance still goes through the full swap.
                global::ItemLists.ListItem oldValue = this.jq[index];
                if (object.ReferenceEquals(node, oldValue))
                {
                    return;
                }
                // The outgoing node is detached before the incoming one is attached, and only then
                // are both lists written at index.
                this.jp.Detach(oldValue);
                this.jp.Attach(node);
                this.jq[index] = node;
                // Items receives the node's A() result rather than the node, so Items and jq share
                // indexes but not element values.
                this.jp.it.Items[index] = ((global::Models.ITabItem)node).A();
            }

            public override void Add(global::ItemLists.ListItem node)
            {
                this.jp.Attach(node);
                this.jq.Add(node);
                // Add and InsertItem attach before storing, so the node is attached by the time it
                // appears in either list.
                this.jp.it.Items.Add(((global::Models.ITabItem)node).A());
            }

            public override void InsertItem(int index, global::ItemLists.ListItem node)
            {
                this.jp.Attach(node);
                this.jq.Insert(index, node);
                this.jp.it.Items.Insert(index, ((global::Models.ITabItem)node).A());
            }

            public override bool Remove(global::ItemLists.ListItem node)
            {
                // Only the first matching position is removed when a node appears more than once;
                // a node not found returns false with no Detach call.
                int num = this.jq.IndexOf(node);
                if (num >= 0)
                {
                    this.RemoveItemAt(num);
                    return true;
                }
                return false;
            }

            public override void RemoveItemAt(int index)
            {
                // The node is read before removal so it can be detached while its slot still
                // exists.
                global::ItemLists.ListItem node = this.jq[index];
                this.jp.Detach(node);
                this.jq.RemoveAt(index);
                this.jp.it.Items.RemoveAt(index);
            }

            public override void Clear()
            {
                // Every node is detached before both lists are cleared; on an empty collection
                // only the two Clear calls run.
                foreach (global::ItemLists.ListItem node in this.jq)
                {
                    this.jp.Detach(node);
                }
                this.jq.Clear();
                this.jp.it.Items.Clear();
            }

            public override bool Contains(global::ItemLists.ListItem node)
            {
                return this.jq.Contains(node);
            }

            public override int IndexOf(global::ItemLists.ListItem node)
            {
                return this.jq.IndexOf(node);
            }

            public override void CopyTo(global::ItemLists.ListItem[] nodes, int arrayIndex)
            {
                // Copies the ListItem nodes from jq, not the values held in Items.
                this.jq.CopyTo(nodes, arrayIndex);
            }

            public override IEnumerator<global::ItemLists.ListItem> GetEnumerator()
            {
                return this.jq.GetEnumerator();
            }
        }
    }
}
