/*
 * Keeps one TableNode for each synchronized item and updates those nodes as the overridden hooks
 * report attaches, detaches, moves, reparenting and unlinking. Each node is stored on its item
 * through item.B().Add with this binder as the key, and is read back with item.B()[this]. Nodes
 * come from d(item) on attach and are disposed on detach. The batch reparent and unlink hooks work
 * on the parent node's table. When the parent's h() is not null, they bracket their loop with
 * h().B() and h().b().
 */
using System;
using System.Collections;

namespace ItemBinding
{
    public partial class ItemBinder : global::C.ItemSyncBase
    {
        /// <summary>
        /// Reset to null when the binder is cleared.
        /// </summary>
        private TableNode currentItem;

        public ItemBinder()
        {
        }

        public TableNode CurrentItem()
        {
            return currentItem;
        }

        protected override void OnCleared(EventArgs e)
        {
            base.OnCleared(e);
            // Cleared after the base handler runs, so anything the base triggers still sees the
            // old item.
            currentItem = null;
        }

        protected override void ApplyChange(global::C.SyncItem item, int oldIndex, int newIndex)
        {
            ((TableNode)item.B()[this]).I().B().A(oldIndex, newIndex);
        }

        protected override void AttachItem(global::C.SyncItem item)
        {
            // Every other hook looks the node up with item.B()[this], so an item must be attached
            // here before it is moved, reparented, unlinked or detached.
            TableNode node = d(item);
            item.B().Add(this, node);
        }

        protected override void AttachItems(global::C.SyncItem item, ICollection items)
        {
            // The parent item is not used, and each child is attached on its own.
            foreach (global::C.SyncItem child in items)
            {
                AttachItem(child);
            }
        }

        protected override void DetachItem(global::C.SyncItem item)
        {
            TableNode node = (TableNode)item.B()[this];
            // The entry is removed before the node is disposed, so the item no longer refers to a
            // disposed node.
            item.B().Remove(this);
            node.Dispose();
        }

        protected override void DetachItems(global::C.SyncItem item, ICollection items)
        {
            foreach (global::C.SyncItem child in items)
            {
                DetachItem(child);
            }
        }

        protected override void ReparentItem(global::C.SyncItem item)
        {
            // Items whose c() is null are skipped.
            if (item.c() != null)
            {
                TableNode node = (TableNode)item.B()[this];
                ((TableNode)item.c().B()[this]).B().a(item.D(), node);
            }
        }

        protected override void ReparentItems(global::C.SyncItem item, ICollection items)
        {
            TableNode node = (TableNode)item.B()[this];
            ItemTable table = node.B();
            // Passes the larger of table.a() and the current count plus the incoming children. For
            // example, with a() at 4, Count at 3 and 5 children, the call receives 8.
            table.B(Math.Max(table.a(), table.Count + items.Count));
            // h().B() and h().b() are called only when h() is not null, and each check reads h()
            // again.
            if (node.h() != null)
            {
                node.h().B();
            }

            foreach (global::C.SyncItem child in items)
            {
                TableNode childNode = (TableNode)child.B()[this];
                // Each child's node is handed to the parent's table together with the child's D().
                table.a(child.D(), childNode);
            }

            if (node.h() != null)
            {
                node.h().b();
            }
        }

        protected override void UnlinkItem(global::C.SyncItem item)
        {
            if (item.c() != null)
            {
                ((TableNode)item.B()[this]).I().B().a(item.D());
            }
        }

        protected override void UnlinkItems(global::C.SyncItem item, ICollection items)
        {
            TableNode node = (TableNode)item.B()[this];
            ItemTable table = node.B();
            if (node.h() != null)
            {
                node.h().B();
            }

            foreach (global::C.SyncItem child in items)
            {
                table.a(child.D());
            }

            if (node.h() != null)
            {
                node.h().b();
            }
        }
    }
}
