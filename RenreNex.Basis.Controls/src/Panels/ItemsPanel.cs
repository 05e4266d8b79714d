using System;
using App;
using Domain;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using ItemCollection = App.ItemCollection;

namespace Panels
{
	/// <summary>
	/// This is an element of the diagram which can include children.
	/// </summary>
	public class ItemsPanel: PanelItem
	{
		/// <summary>
		/// Specifies the left offset in depth units.
		/// </summary>
		public const int DefaultColumnWidth = 24;
		
		/// <summary>
		/// Contains a set of the children.
		/// </summary>
		private ItemCollection items;
		
		/// <summary>
		/// Contains a grid of the main element.
		/// </summary>
		private Grid grid;

		/// <summary>
		/// Contains a vertical stack panel.
		/// </summary>
		private StackPanel stack;

		/// <summary>
		/// Draws a highlight if the element is selected.
		/// </summary>
		private Border border;

		/// <summary>
		/// Contains the lowest index of the children to update.
		/// </summary>
		private int dirtyIndex = -1;
		
		/// <summary>
		/// Initializes a new instance of the element.
		/// </summary>
		public ItemsPanel()
		{
			// Items are created before the visuals, and CreateVisuals calls the virtual
			// GetColumnWidth while a derived constructor has not yet run.
			items = new PanelItemCollection(this);
			this.CreateVisuals();
		}

		/// <summary>
		/// Initializes a new instance of the element with the specified capacity.
		/// </summary>
		public ItemsPanel(int capacity)
		{
			items = new PanelItemCollection(this, capacity);
			this.CreateVisuals();			
		}

		/// <summary>
		/// Creates the physical elements.
		/// </summary>
		private void CreateVisuals()
		{
			stack = new StackPanel();
			stack.Orientation = Orientation.Vertical;
			
			int width = this.GetColumnWidth();
			
			// A positive width adds a fixed left column, so nested panels indent by that many
			// units per depth; with zero or less the stack fills the single column.
			if (width > 0) 
			{
				grid = new Grid();
				grid.RowDefinitions.Add(new RowDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions[0].Width = new GridLength(width);
				Grid.SetRow(stack, 0);
				Grid.SetColumn(stack, 1);
			} 
			else 
			{
				grid = new Grid();
				grid.RowDefinitions.Add(new RowDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				Grid.SetRow(stack, 0);
				Grid.SetColumn(stack, 0);
			}
			
			grid.Children.Add(stack);
			
			// The border wraps everything so a selection highlight paints behind the whole panel,
			// children included.
			border = new Border();
			border.Child = grid;
			border.Background = null;
		}

		/// <summary>
		/// Returns the children.
		/// </summary>
		public sealed override ItemCollection Items()
		{
			return items;
		}

		/// <summary>
		/// Returns the children.
		/// </summary>
		public override ItemCollection ItemsStore()
		{
			return items;
		}

		/// <summary>
		/// Returns true if this element can be highlighted.
		/// </summary>
		protected virtual bool ShowsBorder()
		{
			return false;
		}

		/// <summary>
		/// Returns the internal margin between the borders and the children.
		/// </summary>
		public Thickness GetPadding()
		{
			return border.Padding;
		}

		/// <summary>
		/// Specifies the internal margin between the borders and the children.
		/// </summary>
		public void SetPadding(Thickness padding)
		{
			border.Padding = padding;
		}

		/// <summary>
		/// Updates the indices of the changed children and activates them.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			// Indices are refreshed lazily: only from the lowest changed position to the end, then
			// those children are activated recursively.
			int lowest = dirtyIndex;
			
			if (lowest >= 0) 
			{
				// Cleared before the loop so changes made by child handlers start a new dirty
				// range.
				dirtyIndex = -1;
            
				for (int i = lowest; i < items.Count; i++)
				{
					items[i].SetIndex(i);
					items[i].Activate(e);
				}
			}

			base.OnActivated(e);
		}

		/// <summary>
		/// Callback method which is invoked when the host has been changed.
		/// </summary>
		protected override void OnHostChanged(EventArgs e)
		{
			// Children receive the new host after this panel's own handlers have run, in child
			// order.
			base.OnHostChanged(e);
			
			foreach (PanelItem item in items) 
			{
				item.SetHost(this.Host());
			}
		}

		/// <summary>
		/// Callback method which is invoked when the specific element has been inserted.
		/// </summary>
		protected virtual void OnItemInserted(PanelItem item, int index)
		{
			// Index, host and owner are set before the visual is inserted, so handlers on these
			// events already see the element attached.
			item.SetIndex(index);
			item.SetHost(this.Host());
			item.SetOwner(this);

			// An element that arrives already selected is re-selected through the new host so the
			// host's selection includes it.
			if (item.IsSelected() && this.Host() != null) 
			{
				this.Host().SelectItem(item);
			}
			
			// Every later sibling shifts by one, so all indices from here on are marked stale.
			this.InvalidateFrom(index);
			stack.Children.Insert(index, item.Visual());
		}

		/// <summary>
		/// Callback method which is invoked when the specific element has been removed.
		/// </summary>
		protected virtual void OnItemRemoved(PanelItem item, int index)
		{
			// The visual is removed at the same position, which relies on stack children matching
			// the collection order.
			stack.Children.RemoveAt(index);
			item.SetOwner(null);
			// Host is cleared after owner, so HostChanging handlers see no owner already.
			item.SetHost(null);
			item.SetIndex(-1);
			this.InvalidateFrom(index);
		}

		/// <summary>
		/// Callback method which is invoked when the specific element index has been changed.
		/// </summary>
		protected virtual void OnItemMoved(PanelItem item, int oldIndex, int newIndex)
		{
			stack.Children.RemoveAt(oldIndex);
			stack.Children.Insert(newIndex, item.Visual());
			
			// Both positions are marked; the dirty index keeps the lower of the two.
			this.InvalidateFrom(oldIndex);
			this.InvalidateFrom(newIndex);
		}

		/// <summary>
		/// Highlights the element when the item of the event is selected.
		/// </summary>
		protected override void OnItemsChanged(ItemEventArgs e)
		{
			base.OnItemsChanged(e);
			if (this.ShowsBorder()) 
			{
				// The highlight follows the selection of the element named in the event, not of
				// this panel.
				border.Background = (e.Item().IsSelected() ? Brushes2.LightBrush : null);
			}
		}

		/// <summary>
		/// Specifies the left offset in depth units.
		/// </summary>
		protected virtual int GetColumnWidth()
		{
			return DefaultColumnWidth;
		}

		/// <summary>
		/// Marks the lowest child which should be updated.
		/// </summary>
		private void InvalidateFrom(int index)
		{
			// Only the first invalidation since the last activation propagates to the owner, so a
			// burst of changes marks each ancestor once.
			if (dirtyIndex < 0) 
			{
				dirtyIndex = index;
                this.InvalidateInOwner();
			} 
			else 
			{
				// Example: changes at 5 then 2 leave the dirty index at 2, so refresh covers 2
				// onward.
				dirtyIndex = Math.Min(dirtyIndex, index);
			}
			
			this.ScheduleRedraw();
		}

		/// <summary>
		/// Marks this element as changed in its owner.
		/// </summary>
		private void InvalidateInOwner()
		{
			if (this.OwnerPanel() != null) 
			{
				// The owner is marked at this panel's own position so its activation reaches this
				// panel.
				this.OwnerPanel().InvalidateFrom(this.OwnerPanel().Items().IndexOf(this));
			}			
		}

		/// <summary>
		/// Begin to change the element.
		/// </summary>
		private void BeginModify()
		{
			if (this.Host() != null) 
			{
				this.Host().BeginUpdate();
			}
		}
		
		/// <summary>
		/// End to change the element.
		/// </summary>
		private void EndModify()
		{
			if (this.Host() != null) 
			{
				this.Host().EndUpdate();
			}
		}

		/// <summary>
		/// Schedules a redrawing of the diagram element.
		/// </summary>
		private void ScheduleRedraw()
		{
			if (this.Host() != null) 
			{
			    this.Host().ScheduleRedraw();
			}
		}

		/// <summary>
		/// Return the pysical element.
		/// </summary>
		public override Control Visual()
		{
			return border;
		}

		/// <summary>
		/// Sets the brush to use.
		/// </summary>
		public override void SetForeground(IBrush brush)
		{
			foreach (PanelItem item in Items()) 
			{
				item.SetForeground(brush);
			}
		}

		/// <summary>
		/// Sets the brush to use.
		/// </summary>
		public override void SetBackground(IBrush brush)
		{
			foreach (PanelItem item in Items()) 
			{
				item.SetBackground(brush);
			}
		}

		/// <summary>
		/// This is a collection of children.
		/// </summary>
		private class PanelItemCollection: ItemCollection
		{
			/// <summary>
			/// Stores the container.
			/// </summary>
			private ItemsPanel owner;

			/// <summary>
			/// Creates a new collection and initializes it.
			/// </summary>
			public PanelItemCollection(ItemsPanel owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Creates a new collection and initializes it.
			/// </summary>
			public PanelItemCollection(ItemsPanel owner, int capacity) : base(capacity)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Returns an index of the specified item.
			/// </summary>
			public override int IndexOf(PanelItem item)
			{
				// An element with another parent is rejected without scanning.
				if (item.Parent() == owner) 
				{
					// The cached index is trusted only if it is in range and points back at the
					// element; otherwise a linear search is used.
					if (item.GetIndex() >= this.Count) 
					{
						return base.IndexOf(item);
					} 
					else if (EnsureList()[item.GetIndex()] == item) 
					{
						return item.GetIndex();
					} 
					else 
					{
						return base.IndexOf(item);
					}
				} 
				else 
				{
					return -1;
				}
			}

			/// <summary>
			/// Returns true if the collection contains a specified element.
			/// </summary>
			public override bool Contains(PanelItem item)
			{
				if (item.Parent() == owner) 
				{
					if (item.GetIndex() >= this.Count) 
					{
						return base.Contains(item);
					} 
					else if (EnsureList()[item.GetIndex()] == item) 
					{
						return true;
					} 
					else 
					{
						return base.Contains(item);
					}
				} 
				else 
				{
					return false;
				}
			}
				
			/// <summary>
			/// Return or set the element at the specified index.
			/// </summary>
			public override PanelItem this[int index]
			{
				get
				{
					return (PanelItem) (EnsureList()[index]);
				}
				set
				{
					// Assigning the same element does nothing; otherwise the old element is
					// detached and the new one attached at the same index in one update.
					PanelItem old = this[index];
					if (old != value) 
					{
						EnsureList()[index] = value;
						owner.BeginModify();
						owner.OnItemRemoved(old, index);
						owner.OnItemInserted(value, index);
						owner.EndModify();
					}
				}
			}

			/// <summary>
			/// Adds a new element.
			/// </summary>
			public override int Add3(PanelItem item)
			{
				// ArrayList.Add returns the new element's position, which is the end of the list.
				int index = EnsureList().Add(item);
				owner.OnItemInserted(item, index);
				return index;
			}

			/// <summary>
			/// Insert a new element at the specified index.
			/// </summary>
			public override void InsertAt(int index, PanelItem item)
			{
				EnsureList().Insert(index, item);
				owner.OnItemInserted(item, index);
			}

			/// <summary>
			/// Removes an element.
			/// </summary>
			public override void Remove(PanelItem item)
			{
				int index = IndexOf(item);
				if (index >= 0) 
				{
					RemoveAt2(index);
				}
			}

			/// <summary>
			/// Remove the element at the specified index.
			/// </summary>
			public override void RemoveAt2(int index)
			{
				// The element is read before removal so its visual and links can be torn down at
				// the original index.
				PanelItem item = this[index];
				EnsureList().RemoveAt(index);
				owner.OnItemRemoved(item, index);
			}

			/// <summary>
			/// Clear the collection.
			/// </summary>
			public override void Clear()
			{
				owner.BeginModify();
            
				// Removing from the end keeps remaining indices valid and avoids shifting
				// elements.
				for (int i = Count - 1; i >= 0; i--) 
				{
					RemoveAt2(i);
				}

				owner.EndModify();
			}

			/// <summary>
			/// Move the element to the new location.
			/// If the index do not differ then nothing is done.
			/// </summary>
			public override void MoveItem(int oldIndex, int newIndex)
			{
				if (oldIndex != newIndex) 
				{
					PanelItem item = this[oldIndex];
					// Elements between the two positions move one step toward the old position;
					// example: moving 1 to 3 shifts 2 and 3 to 1 and 2, then puts the item at 3.
					if (oldIndex < newIndex) 
					{
						for (int i = oldIndex; i < newIndex; i++) 
						{
							EnsureList()[i] = EnsureList()[i + 1];
							this[i].SetIndex(i);
						}
					} 
					else 
					{
						for (int j = oldIndex; j > newIndex; j--) 
						{
							EnsureList()[j] = EnsureList()[j - 1];
							this[j].SetIndex(j);
						}
					}

					EnsureList()[newIndex] = item;
					this[newIndex].SetIndex(newIndex);
					
					// Indices are already updated above; only the visual order and dirty marks are
					// done inside the host update.
					owner.BeginModify();
					owner.OnItemMoved(item, oldIndex, newIndex);
					owner.EndModify();
				}
			}
		}
	}
}
