using System;
using System.Windows.Controls;
using App.Tree;

namespace App.Panels
{
    /// <summary>
    /// Represents an item that stacks its child items vertically.
    /// </summary>
    public class ItemPanel : TreeItem
    {
        /// <summary>
        /// The default width of the leading column.
        /// </summary>
        public const int DefaultColumnWidth = 24;

        /// <summary>
        /// Represents the list of child items of the panel.
        /// </summary>
        private class PanelItemList : TreeItemCollection
        {
            /// <summary>
            /// The panel that owns the list.
            /// </summary>
            private ItemPanel owner;

            /// <summary>
            /// Creates a list with the default capacity.
            /// </summary>
            public PanelItemList(ItemPanel owner)
            {
                // The owner receives the insert, remove and move callbacks and is compared against
                // each item's parent panel.
                this.owner = owner;
            }

            /// <summary>
            /// Creates a list with the specified capacity.
            /// </summary>
            /// <param name="owner">The panel that owns the list.</param>
            /// <param name="capacity">The capacity of the list.</param>
            public PanelItemList(ItemPanel owner, int capacity) : base(capacity)
            {
                this.owner = owner;
            }
            
            /// <summary>
            /// Returns the zero-based index of the specified item in the list.
            /// </summary>
            public override int IndexOf(TreeItem item)
            {
                // An item whose parent is another panel, or none, gives -1 without a scan.
                if (item.GetParentPanel() == owner)
                {
                    // The stored index can be stale until the layout pass. A value past the end
                    // falls back to a full scan instead of going out of range.
                    if (item.GetIndexInParent() >= Count)
                    {
                        return base.IndexOf(item);
                    }
                    // The fast path applies when the stored index still points at this item.
                    // Otherwise the scan finds it. For example, after an insert at 0, an item
                    // stored as 2 is really at 3.
                    if (this.GetList()[item.GetIndexInParent()] == item)
                    {
                        return item.GetIndexInParent();
                    }
                    return base.IndexOf(item);
                }
                return -1;
            }

            /// <summary>
            /// Returns true if the list contains the specified item.
            /// </summary>
            public override bool Contains(TreeItem item)
            {
                // This uses the same fast path and fallbacks as IndexOf.
                if (item.GetParentPanel() == owner)
                {
                    if (item.GetIndexInParent() >= Count)
                    {
                        return base.Contains(item);
                    }
                    if (this.GetList()[item.GetIndexInParent()] == item)
                    {
                        return true;
                    }
                    return base.Contains(item);
                }
                return false;
            }

            /// <summary>
            /// Gets or sets the item at the specified index.
            /// </summary>
            public override TreeItem this[int index]
            {
                get
                {
                    return (TreeItem)this.GetList()[index];
                }
                set
                {
                    // The old item is read before the slot is overwritten, so its view can be
                    // removed.
                    TreeItem old = this[index];
                    if (old != value)
                    {
                        // The list is updated before the callbacks. The removal and insertion run
                        // in one suspension, so they give one layout request.
                        this.GetList()[index] = value;
                        this.owner.SuspendOwnerUpdates();
                        this.owner.RemoveItem(old, index);
                        this.owner.InsertItem(value, index);
                        this.owner.ResumeOwnerUpdates();
                    }
                }
            }

            /// <summary>
            /// Adds the item and returns its position.
            /// </summary>
            public override int Add2(TreeItem item)
            {
                int index;
                // The list's own Add returns the position, which is also the index used for the
                // view.
                index = this.GetList().Add(item);
                this.owner.InsertItem(item, index);
                return index;
            }

            /// <summary>
            /// Inserts the item into the specified
            /// position.
            /// </summary>
            public override void Insert2(int index, TreeItem item)
            {
                // The list is changed first, so InsertItem's view index matches the list position.
                this.GetList().Insert(index, item);
                this.owner.InsertItem(item, index);
            }

            /// <summary>
            /// Removes the item.
            /// </summary>
            public override void Remove(TreeItem item)
            {
                int index;
                // An item that is not in this list is ignored.
                index = this.IndexOf(item);
                if (index >= 0)
                {
                    this.RemoveAt2(index);
                }
            }

            /// <summary>
            /// At the specified position removes the item.
            /// </summary>
            public override void RemoveAt2(int index)
            {
                TreeItem item;
                item = this[index];
                // The list entry is removed before RemoveItem takes out the view at the same
                // index.
                this.GetList().RemoveAt(index);
                this.owner.RemoveItem(item, index);
            }

            /// <summary>
            /// Clears the list.
            /// </summary>
            public override void Clear()
            {
                this.owner.SuspendOwnerUpdates();
                // Removing from the end backwards keeps the remaining indexes valid. The
                // suspension gives one layout request for the whole clear.
                for (int index = this.Count - 1; index >= 0; index--)
                {
                    this.RemoveAt2(index);
                }
                this.owner.ResumeOwnerUpdates();
            }

            /// <summary>
            /// Moves an item from one position to another.
            /// </summary>
            public override void Move(int index1, int index2)
            {
                // Moving an item onto its own position changes nothing and raises nothing.
                if (index1 == index2)
                {
                    return;
                }
                TreeItem moved;
                moved = this[index1];
                // The items in between are shifted toward index1. For example, moving 1 to 3 in a,
                // b, c, d gives a, c, d, b.
                if (index1 < index2)
                {
                    for (int i = index1; i < index2; i++)
                    {
                        this.GetList()[i] = this.GetList()[i + 1];

                        // The shifted items get their new indexes right away, not only at the
                        // layout pass.
                        this[i].SetIndexInParent(i);
                    }
                }
                else
                {
                    for (int j = index1; j > index2; j--)
                    {
                        this.GetList()[j] = this.GetList()[j - 1];

                        this[j].SetIndexInParent(j);
                    }
                }

                // The moved item goes into the gap left at the target position.
                this.GetList()[index2] = moved;
                this[index2].SetIndexInParent(index2);

                // The view move is suspended, so its two reindex schedules give one layout
                // request.
                this.owner.SuspendOwnerUpdates();
                this.owner.MoveItem(moved, index1, index2);
                this.owner.ResumeOwnerUpdates();
            }
        }

        /// <summary>
        /// The list of child items.
        /// </summary>
        private TreeItemCollection items;

        /// <summary>
        /// The layout grid.
        /// </summary>
        private Grid layoutGrid;

        /// <summary>
        /// The panel that holds the views of the child items.
        /// </summary>
        private StackPanel itemsPanel;

        /// <summary>
        /// The outer border used for the background.
        /// </summary>
        private System.Windows.Controls.Border border;

        /// <summary>
        /// The first index from which the child items must be reindexed, or -1.
        /// </summary>
        private int pendingIndex = -1;

        /// <summary>
        /// Creates the panel.
        /// </summary>
        public ItemPanel()
        {
            // The list must exist before BuildLayout, which only builds the views.
            this.items = new PanelItemList(this);
            this.BuildLayout();
        }

        /// <summary>
        /// Creates the panel with the specified capacity.
        /// </summary>
        public ItemPanel(int capacity)
        {
            this.items = new PanelItemList(this, capacity);
            this.BuildLayout();
        }
        
        /// <summary>
        /// Builds the children panel.
        /// </summary>
        private void BuildLayout()
        {
            this.itemsPanel = new StackPanel();
            this.itemsPanel.Orientation = System.Windows.Controls.Orientation.Vertical;

            int num;
            // This is a virtual call during construction. Overrides run before the fields of a
            // derived class are set, so they must not depend on them.
            num = this.GetColumnWidth();
            if (num > 0)
            {
                this.layoutGrid = new Grid();
                this.layoutGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
                this.layoutGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
                this.layoutGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
                // The leading column has a fixed width, for example 24 for the default, and the
                // items go in column 1 to its right.
                this.layoutGrid.ColumnDefinitions[0].Width = new System.Windows.GridLength(num);
                Grid.SetRow(this.itemsPanel, 0);
                Grid.SetColumn(this.itemsPanel, 1);
            }
            else
            {
                this.layoutGrid = new Grid();
                this.layoutGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
                this.layoutGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
                Grid.SetRow(this.itemsPanel, 0);
                Grid.SetColumn(this.itemsPanel, 0);
            }
            this.layoutGrid.Children.Add(this.itemsPanel);

            this.border = new System.Windows.Controls.Border();
            this.border.Child = this.layoutGrid;
            // There is no background until a selected item in the subtree highlights it.
            this.border.Background = null;
        }

        /// <summary>
        /// Gets the list of children.
        /// </summary>
        /// <remarks>
        /// The list is used for adding a child item.
        /// </remarks>
        public sealed override TreeItemCollection GetChildren()
        {
            return this.items;
        }

        /// <summary>
        /// Gets the list of children.
        /// </summary>
        public override TreeItemCollection GetChildCollection()
        {
            return this.items;
        }

        /// <summary>
        /// Indicates whether the background highlights the selected state.
        /// </summary>
        protected virtual bool ShowsHighlight()
        {
            // By default panels never highlight. Subclasses turn this on.
            return false;
        }

        /// <summary>
        /// Returns the padding of the border.
        /// </summary>
        public System.Windows.Thickness GetPadding()
        {
            return this.border.Padding;
        }

        /// <summary>
        /// Sets the padding of the border.
        /// </summary>
        public void SetPadding(System.Windows.Thickness value)
        {
            this.border.Padding = value;
        }

        /// <summary>
        /// Reindexes the pending child items and requests their layout update.
        /// </summary>
        protected override void RaiseLayoutChanged(System.EventArgs e)
        {
            int index;
            // The pending index is reset before the loop, so changes made during the child layout
            // updates schedule a fresh pass.
            index = this.pendingIndex;
            if (index >= 0)
            {
                this.pendingIndex = -1;
                // Everything from the lowest changed position to the end is reindexed. For
                // example, pending 2 with five children updates 2, 3 and 4.
                for (int i = index; i < this.items.Count; i++)
                {
                    this.items[i].SetIndexInParent(i);
                    this.items[i].RequestLayoutUpdate(e);
                }
            }
            base.RaiseLayoutChanged(e);
        }

        /// <summary>
        /// Passes the owner control on to the child items.
        /// </summary>
        protected override void RaiseSelectionChanged(System.EventArgs e)
        {
            // Each child's SetOwnerTree raises its own event, so the owner spreads through the
            // whole subtree.
            base.RaiseSelectionChanged(e);
            foreach (TreeItem n in this.items)
            {
                n.SetOwnerTree(this.GetOwnerTree());
            }
        }

        /// <summary>
        /// Called when an item is inserted.
        /// </summary>
        protected virtual void InsertItem(TreeItem node, int index)
        {
            // The index and owner are set before the parent panel, so parent-change handlers see a
            // valid position and owner.
            node.SetIndexInParent(index);
            node.SetOwnerTree(this.GetOwnerTree());
            node.SetParentPanel(this);
            // An item that was already selected becomes the current item when it joins a control.
            if (node.IsSelected() && this.GetOwnerTree() != null)
            {
                this.GetOwnerTree().SetCurrentItem(node);
            }
            // The items after the insertion point have shifted. Their indexes are fixed in the
            // next layout pass.
            this.ScheduleReindex(index);
            // The view goes in at the list index, so the visual order follows the list.
            this.itemsPanel.Children.Insert(index, node.GetView());
        }

        /// <summary>
        /// Called when an item is removed.
        /// </summary>
        protected virtual void RemoveItem(TreeItem node, int index)
        {
            // The view is removed at the same index that the list entry had.
            this.itemsPanel.Children.RemoveAt(index);
            node.SetParentPanel(null);
            // Clearing the owner raises the item's owner-change event. If it was current, it stops
            // being current.
            node.SetOwnerTree(null);
            // -1 marks the item as outside any panel, so it has no siblings.
            node.SetIndexInParent(-1);
            this.ScheduleReindex(index);
        }

        /// <summary>
        /// Called when an item is moved.
        /// </summary>
        protected virtual void MoveItem(TreeItem node, int index1, int index2)
        {
            // After the removal, inserting at index2 puts the view at the target position in both
            // directions.
            this.itemsPanel.Children.RemoveAt(index1);
            this.itemsPanel.Children.Insert(index2, node.GetView());
            // Both ends are scheduled, and ScheduleReindex keeps the lower one.
            this.ScheduleReindex(index1);
            this.ScheduleReindex(index2);
        }

        /// <summary>
        /// Highlights the background when the changed item is selected.
        /// </summary>
        protected override void RaiseContainerChanged(App.Tree.ItemEventArgs args)
        {
            base.RaiseContainerChanged(args);
            // The background follows the selected state of the item that changed, which may lie
            // anywhere in the subtree.
            if (this.ShowsHighlight())
            {
                if (args.GetItem().IsSelected())
                {
                    this.border.Background = HighlightPalette.HighlightBrush;
                }
                else
                {
                    this.border.Background = null;
                }
            }
        }

        /// <summary>
        /// Returns the width of the leading column.
        /// </summary>
        protected virtual int GetColumnWidth()
        {
            return DefaultColumnWidth;
        }
        
        /// <summary>
        /// Marks the child items from the specified index for reindexing.
        /// </summary>
        private void ScheduleReindex(int index)
        {
            // Only the first pending change tells the parent, so the parent's layout pass reaches
            // this panel. Later changes only lower the index.
            if (this.pendingIndex < 0)
            {
                this.pendingIndex = index;
                this.NotifyParentPanel();
            }
            else
            {
                this.pendingIndex = Math.Min(this.pendingIndex, index);
            }
            // This flushes right away unless the owner is suspended. Under a suspension, one flush
            // happens at the end.
            this.FlushOwnerUpdates();
        }

        /// <summary>
        /// Marks this panel for reindexing in its parent panel.
        /// </summary>
        private void NotifyParentPanel()
        {
            if (this.GetHostPanel() != null)
            {
                // The parent reindexes from this panel's position, so the cascade climbs to the
                // root.
                this.GetHostPanel().ScheduleReindex(this.GetHostPanel().GetChildren().IndexOf(this));
            }
        }

        /// <summary>
        /// Suspends the updates of the owner control.
        /// </summary>
        private void SuspendOwnerUpdates()
        {
            // A panel without an owner control skips the suspension. Resume checks the same
            // condition, so the two calls stay paired.
            if (this.GetOwnerTree() != null)
            {
                this.GetOwnerTree().BeginSuspend();
            }
        }

        /// <summary>
        /// Resumes the updates of the owner control.
        /// </summary>
        private void ResumeOwnerUpdates()
        {
            if (this.GetOwnerTree() != null)
            {
                this.GetOwnerTree().EndSuspend();
            }
        }

        /// <summary>
        /// Requests the update of the owner control.
        /// </summary>
        private void FlushOwnerUpdates()
        {
            if (this.GetOwnerTree() != null)
            {
                this.GetOwnerTree().FlushUpdates();
            }
        }

        /// <summary>
        /// Gets a UIElement form of the panel.
        /// </summary>
        public override System.Windows.UIElement GetView()
        {
            return this.border;
        }

        /// <summary>
        /// Applies the foreground brush to the child items.
        /// </summary>
        public override void ApplyForeground(System.Windows.Media.Brush brush)
        {
            // The brush goes to each direct child, and child panels pass it further down.
            foreach (TreeItem item in this.GetChildren())
            {
                item.ApplyForeground(brush);
            }
        }

        /// <summary>
        /// Applies the background brush to the child items.
        /// </summary>
        public override void ApplyBackground(System.Windows.Media.Brush brush)
        {
            foreach (TreeItem item in this.GetChildren())
            {
                item.ApplyBackground(brush);
            }
        }
    }
}
