/*
 * Wraps a ListBox in a fixed-size scroll viewer and shows one row per item of `source`, tracking a
 * selected index and an active index that it reports through paired changing/changed
 * notifications. Selection made in the ListBox goes through ListBox_SelectionChanged into
 * SetSelectedIndex. SetSelectedIndex raises the changing notification, stores the index, refreshes
 * the selected item from the source and then raises the changed notification. The insert, remove
 * and move handlers patch only the affected rows and then resync the indexes. Handlers are
 * registered through explicit Add/Remove methods that update each delegate field with an atomic
 * compare-and-swap loop.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using System;

using App.Diagrams.Descriptors;

namespace App
{
	public partial class ListPanel : UserControl
		{	
		/// <summary>
		/// Its Items stay aligned with the source by index, so row i shows the header of source
		/// item i.
		/// </summary>
		private ListBox listBox;

		/// <summary>
		/// Mirrors listBox.SelectedIndex; -1 means nothing is selected, the same convention the
		/// ListBox uses.
		/// </summary>
		private int selectedIndex = -1;

		/// <summary>
		/// Index of the last row, recomputed after inserts and removals; it stays -1 while the list
		/// is empty.
		/// </summary>
		private int activeIndex = -1;

		public ListPanel()
		{	
			listBox = new ListBox();
			listBox.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
			listBox.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;
            // Every selection change, including one made through SetListSelectedIndex, reaches the
            // selectedIndex mirror through this subscription.
            listBox.SelectionChanged += this.ListBox_SelectionChanged;

            var a = new Avalonia.Controls.ScrollViewer();
			a.Content = listBox;
			a.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left;
			a.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Top;
			a.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			a.VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			// The ListBox minimum equals the viewer maximum (200 by 375), so the list never
			// shrinks below the visible area and larger content scrolls instead of enlarging the
			// panel.
			listBox.MinWidth = 200;
			listBox.MinHeight = 375;
			a.MaxWidth = 200;
			a.MaxHeight = 375;
			
			this.Content = a;
		}

		/// <summary>
		/// Does nothing when the value is unchanged, so repeated syncs raise no notifications. The
		/// order matters: changing handlers still see the old index, UpdateSelectedItem reads the
		/// new one, and changed handlers see both the index and the item already updated.
		/// </summary>
		private void SetSelectedIndex(int value)
		{
		    if (selectedIndex != value)
		    {
		        this.OnSelectedIndexChanging(EventArgs.Empty);
		        
		        selectedIndex = value;
		        
		        this.UpdateSelectedItem();

		        this.OnSelectedIndexChanged(EventArgs.Empty);
		    }
		}
		
		/// <summary>
		/// Uses the same guard and changing/changed order as SetSelectedIndex, but has no dependent
		/// item to refresh.
		/// </summary>
		private void SetActiveIndex(int value)
		{
		    if (activeIndex != value)
		    {
		        this.OnActiveIndexChanging(EventArgs.Empty);
		        
		        activeIndex = value;
		        
		        this.OnActiveIndexChanged(EventArgs.Empty);
		    }
        }
		
		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.UpdateSelectedIndex();
		}
		
		public int ActiveIndex()
		{
			return this.activeIndex;
		}
		
		public int SelectedIndex()
		{
			return this.selectedIndex;
		}
		
		/// <summary>
		/// Sets only the ListBox selection; the mirror and the notifications follow through
		/// ListBox_SelectionChanged.
		/// </summary>
		public void SetListSelectedIndex(int value)
		{
			listBox.SelectedIndex = value;
		}

        /// <summary>
        /// Backing delegate for the selected-index-changing notification; null while no handler is
        /// registered.
        /// </summary>
        private EventHandler selectedIndexChanging;

		/// <summary>
		/// Delegates are immutable, so the loop builds a combined copy from a snapshot, and
		/// CompareExchange installs it only if the field still holds that snapshot. If another
		/// thread changed the field in the meantime, CompareExchange returns the newer value and
		/// the loop retries with it, so no concurrent registration is lost. Combining onto null
		/// yields just value.
		/// </summary>
		public void AddSelectedIndexChanging(EventHandler value)
		{
			EventHandler snapshot = selectedIndexChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref selectedIndexChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		/// <summary>
		/// Uses the same compare-and-swap loop with Delegate.Remove. Removing a handler that is not
		/// registered leaves the list unchanged, and removing the last one sets the field back to
		/// null.
		/// </summary>
		public void RemoveSelectedIndexChanging(EventHandler value)
		{
			EventHandler snapshot = selectedIndexChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref selectedIndexChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		private EventHandler selectedIndexChanged;

		/// <summary>
		/// Same compare-and-swap registration as AddSelectedIndexChanging, applied to the
		/// selected-index-changed list.
		/// </summary>
		public void AddSelectedIndexChanged(EventHandler value)
		{
			EventHandler snapshot = selectedIndexChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref selectedIndexChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveSelectedIndexChanged(EventHandler value)
		{
			EventHandler snapshot = selectedIndexChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref selectedIndexChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		private EventHandler activeIndexChanging;

		/// <summary>
		/// Same compare-and-swap registration, applied to the active-index-changing list.
		/// </summary>
		public void AddActiveIndexChanging(EventHandler value)
		{
			EventHandler snapshot = activeIndexChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref activeIndexChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveActiveIndexChanging(EventHandler value)
		{
			EventHandler snapshot = activeIndexChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref activeIndexChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		private EventHandler activeIndexChanged;

		/// <summary>
		/// Same compare-and-swap registration, applied to the active-index-changed list.
		/// </summary>
		public void AddActiveIndexChanged(EventHandler value)
		{
			EventHandler snapshot = activeIndexChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref activeIndexChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveActiveIndexChanged(EventHandler value)
		{
			EventHandler snapshot = activeIndexChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref activeIndexChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		private EventHandler itemsChanging;

		/// <summary>
		/// Same compare-and-swap registration, applied to the items-changing list.
		/// </summary>
		public void AddItemsChanging(EventHandler value)
		{
			EventHandler snapshot = itemsChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref itemsChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveItemsChanging(EventHandler value)
		{
			EventHandler snapshot = itemsChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref itemsChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		private EventHandler itemsChanged;

		/// <summary>
		/// Same compare-and-swap registration, applied to the items-changed list.
		/// </summary>
		public void AddItemsChanged(EventHandler value)
		{
			EventHandler snapshot = itemsChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref itemsChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveItemsChanged(EventHandler value)
		{
			EventHandler snapshot = itemsChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref itemsChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		/// <summary>
		/// Invokes every registered handler with this panel as sender; a null field means no
		/// handlers, so nothing is raised.
		/// </summary>
		protected virtual void OnSelectedIndexChanging(EventArgs e)
		{
			if (selectedIndexChanging != null)
			{
				selectedIndexChanging(this, e);
			}
		} 
		
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (selectedIndexChanged != null)
			{
				selectedIndexChanged(this, e);
			}
		} 
		
		protected virtual void OnActiveIndexChanging(EventArgs e)
		{
			if (activeIndexChanging != null)
			{
				activeIndexChanging(this, e);
			}
		} 
		
		protected virtual void OnActiveIndexChanged(EventArgs e)
		{
			if (activeIndexChanged != null)
			{
				activeIndexChanged(this, e);
			}
		} 
		
		protected virtual void OnItemsChanging(EventArgs e)
		{
			if (itemsChanging != null)
			{
				itemsChanging(this, e);
			}
		} 
		
		protected virtual void OnItemsChanged(EventArgs e)
		{
			if (itemsChanged != null)
			{
				itemsChanged(this, e);
			}
		} 

		private EventHandler sourceChanging;

		/// <summary>
		/// Same compare-and-swap registration, applied to the source-changing list.
		/// </summary>
		public void AddSourceChanging(EventHandler value)
		{
			EventHandler snapshot = sourceChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref sourceChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveSourceChanging(EventHandler value)
		{
			EventHandler snapshot = sourceChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref sourceChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}

		private EventHandler sourceChanged;

		/// <summary>
		/// Same compare-and-swap registration, applied to the source-changed list.
		/// </summary>
		public void AddSourceChanged(EventHandler value)
		{
			EventHandler snapshot = sourceChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref sourceChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveSourceChanged(EventHandler value)
		{
			EventHandler snapshot = sourceChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref sourceChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		/// <summary>
		/// Discards every row and recreates one header per source item in index order, so row i
		/// matches source item i; with no source the list is simply emptied.
		/// </summary>
		private void RebuildItems()
		{
			if (this.source == null)
			{
				listBox.Items.Clear();
			}
			else
			{
			    listBox.Items.Clear();
			    
		    	int count = this.source.Count;
		    
		    	for (int i = 0; i < count; ++i)
		    	{
		    		// Inserting at i into a freshly cleared list has the same effect as appending,
		    		// because rows are added in ascending order.
		    		listBox.Items.Insert(i, this.GetItemHeader(i));
		    	}
			}
		}
		
		private void UpdateSelectedIndex()
		{
			this.SetSelectedIndex(listBox.SelectedIndex);
		}
		
		private void UpdateActiveIndex()
		{
			// The active index is always the last row: with 3 rows it becomes 2, and with none it
			// becomes -1.
			this.SetActiveIndex(listBox.Items.Count - 1);
		}
		
		private void UpdateSelectedItem()
		{
			// A negative index clears the selected item. Otherwise the item is read from the
			// source at that index, which relies on the rows and the source having the same count.
			this.SetSelectedItem(selectedIndex < 0 ? null : this.source[selectedIndex].a());
		}
		
		/// <summary>
		/// Inserts only the new row at the source's index, keeping rows aligned. It then rereads
		/// whichever index the ListBox now reports as selected, and moves the active index because
		/// the row count grew.
		/// </summary>
		private void OnItemInserted(object sender, ItemIndexArgs e)
		{
			listBox.Items.Insert(e.Index(), this.GetItemHeader(e.Index()));
			
			this.UpdateSelectedIndex();
			
			this.UpdateActiveIndex();
		}
		
		/// <summary>
		/// Removes only the row at the reported index, then resyncs the selection and the active
		/// index for the smaller count.
		/// </summary>
		private void OnItemRemoved(object sender, ItemIndexArgs e)
		{
			listBox.Items.RemoveAt(e.Index());
			
			this.UpdateSelectedIndex();
			
			this.UpdateActiveIndex();
		}
		
		/// <summary>
		/// A move changes the content at two positions, so both rows get fresh headers from the
		/// source; for example, a move between 1 and 4 rereads headers 1 and 4. The count is
		/// unchanged, so the active index is not touched.
		/// </summary>
		private void OnItemsMoved(object sender, ItemMoveArgs e)
		{
			listBox.Items[e.First()] = this.GetItemHeader(e.First());
			listBox.Items[e.Second()] = this.GetItemHeader(e.Second());
			
			this.UpdateSelectedIndex();
		}
	}
}
