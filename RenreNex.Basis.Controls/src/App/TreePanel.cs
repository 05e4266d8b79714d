/*
 * Shows the items of a ChangingSourceBase as top-level TreeViewItems inside a scroll viewer, and
 * tracks a selected index, an active index and a flat-mode flag, each announced by
 * changing/changed notifications. Taps and selection changes reach ProcessDoubleTap and
 * ProcessSelectionChanged, which act only while IsIdle is true. RebuildItems and the node
 * insert/remove handlers wrap their edits of treeView.Items in BeginUpdate/EndUpdate, so selection
 * events raised by those edits are ignored. After each edit, the handlers resync the selected
 * index from the TreeView and, when the count changed, set the active index to the last item.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using System;

using Diagrams.Styles;
using Diagrams.Parameters;

namespace App
{
	public partial class TreePanel : UserControl
	{
		/// <summary>
		/// Holds one TreeViewItem per source item at the same index; only the top level is used.
		/// </summary>
		private TreeView treeView;

		/// <summary>
		/// Nesting counter for BeginUpdate/EndUpdate; selection and double-tap events are ignored
		/// while it is above zero.
		/// </summary>
		private int updateCount;

		private int selectedIndex = -1;

		private int activeIndex = -1;

		private bool isFlatMode;

		/// <summary>
		/// Changed through SetSource, which raises the source notifications but does not rebuild
		/// the items.
		/// </summary>
		private ChangingSourceBase source;

		public TreePanel()
		{		
			treeView = new TreeView();

            #pragma warning disable CS8622

            #pragma warning disable CS8629

            treeView.DoubleTapped += this.TreeView_DoubleTapped;

            treeView.SelectionChanged += this.TreeView_SelectionChanged;

            #pragma warning restore CS8622
            
            #pragma warning restore CS8629

			var b = new ScrollViewer();
			b.Content = treeView;
			b.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			b.VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
            
            #pragma warning disable CA1416

			// In the browser the viewer is capped at 200 by 300. Elsewhere it is at least 300 by
			// 300 and capped at 300 high, leaving its width free to grow.
			if (OperatingSystem.IsBrowser())
            {
                b.MaxWidth = 200;
			    b.MaxHeight = 300;
            }
			else
            {
			    b.MinWidth = 300;
			    b.MinHeight = 300;
                b.MaxHeight = 300;
            }
			
            #pragma warning restore CA1416

		    this.Content = b;
		}
		
		/// <summary>
		/// Forwards the routed event to ProcessDoubleTap, which does not depend on the tap
		/// arguments.
		/// </summary>
		private void TreeView_DoubleTapped(object sender, TappedEventArgs e)
		{
			this.ProcessDoubleTap(sender, EventArgs.Empty);
		}
		
		private void TreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.ProcessSelectionChanged(sender, EventArgs.Empty);
		}
		
		/// <summary>
		/// Resyncs first so index reflects the tapped item, then passes it to the source's a method
		/// and reselects. The Math.Min clamp keeps the index in range if the count dropped: with 5
		/// items and index 4, if 4 remain, item 3 is selected. An index of -1 is ignored by
		/// SelectItemAt.
		/// </summary>
		private void ProcessDoubleTap(object sender, EventArgs e)
		{
			if (this.IsIdle)
			{
				this.UpdateSelectedIndex();
				
				int index = this.SelectedIndex();
				
				if (index >= 0)
				{
					source.a(index);
				}
				
				if (source != null && source.Count > 0)
				{
					this.SelectItemAt(Math.Min(index, source.Count - 1));
				}
			}
		}
		
		private void ProcessSelectionChanged(object sender, EventArgs e)
		{
			if (this.IsIdle)
			{
				this.UpdateSelectedIndex();
			}
		}

		/// <summary>
		/// True when no BeginUpdate is pending; the UI handlers check it to ignore selection
		/// changes caused by the panel's own edits.
		/// </summary>
		private bool IsIdle 
		{ 
			get 
			{
				return updateCount == 0; 
			} 
		}
		
		/// <summary>
		/// Each call must pair with one BeginUpdate. An extra EndUpdate would leave the counter
		/// negative, and IsIdle would then stay false.
		/// </summary>
		private void EndUpdate()
		{
			updateCount--;
		}
		
		private void BeginUpdate()
		{
			updateCount++;
		}
		
		/// <summary>
		/// Does nothing for an unchanged value. Changing handlers see the old index, and changed
		/// handlers see the new index together with the refreshed item.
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
		
		private void SetActiveIndex(int value)
		{
		    if (activeIndex != value)
		    {
		        this.OnActiveIndexChanging(EventArgs.Empty);
		        
		        activeIndex = value;
		        
		        this.OnActiveIndexChanged(EventArgs.Empty);
		    }
        }

		/// <summary>
		/// Guarded like the index setters, so setting the current value raises nothing.
		/// </summary>
		private void SetFlatMode(bool value)
		{
			if (isFlatMode != value)
			{
				this.OnFlatModeChanging(EventArgs.Empty);
				
				isFlatMode = value;
				
				this.OnFlatModeChanged(EventArgs.Empty);
			}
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
		/// Negative values are ignored, which lets callers pass -1 for no selection; other values
		/// must be below treeView.Items.Count. Setting SelectedItem raises SelectionChanged, which
		/// updates selectedIndex when the panel is idle.
		/// </summary>
		public void SelectItemAt(int value)
		{
			if (value >= 0)
			{
				treeView.SelectedItem = treeView.Items[value];
			}
		}
		
		public bool IsFlatMode()
		{
			return this.isFlatMode;
		}

        private EventHandler selectedIndexChanging;

		/// <summary>
		/// Delegates are immutable, so the loop combines onto a snapshot, and CompareExchange
		/// installs the result only if the field still holds that snapshot. Otherwise
		/// CompareExchange returns the newer value and the loop retries with it, so concurrent
		/// registrations are not lost.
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
		/// Same loop with Delegate.Remove; an unregistered handler leaves the list as it is, and
		/// removing the last handler sets the field back to null.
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
		/// Same compare-and-swap registration, applied to the selected-index-changed list.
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

		private EventHandler flatModeChanging;
		
		/// <summary>
		/// Same compare-and-swap registration, applied to the flat-mode-changing list.
		/// </summary>
		public void AddFlatModeChanging(EventHandler value)
		{
			EventHandler snapshot = flatModeChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref flatModeChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveFlatModeChanging(EventHandler value)
		{
			EventHandler snapshot = flatModeChanging;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref flatModeChanging, newValue, comparand);
				
			} while (snapshot != comparand);
		}

		private EventHandler flatModeChanged;
		
		/// <summary>
		/// Same compare-and-swap registration, applied to the flat-mode-changed list.
		/// </summary>
		public void AddFlatModeChanged(EventHandler value)
		{
			EventHandler snapshot = flatModeChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Combine(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref flatModeChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		public void RemoveFlatModeChanged(EventHandler value)
		{
			EventHandler snapshot = flatModeChanged;
			
			EventHandler comparand;
			
			do
			{
				comparand = snapshot;
				
				EventHandler newValue = (EventHandler)System.Delegate.Remove(comparand, value);
				
				snapshot = System.Threading.Interlocked.CompareExchange(ref flatModeChanged, newValue, comparand);
				
			} while (snapshot != comparand);
		}
		
		/// <summary>
		/// Invokes the registered handlers with this panel as sender; a null field means none are
		/// registered.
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
		
		protected virtual void OnFlatModeChanging(EventArgs e)
		{
			if (flatModeChanging != null)
			{
				flatModeChanging(this, e);
			}
		} 
		
		protected virtual void OnFlatModeChanged(EventArgs e)
		{
			if (flatModeChanged != null)
			{
				flatModeChanged(this, e);
			}
		} 
	
		public ChangingSourceBase Source()
		{
			return source;
		}
	
		/// <summary>
		/// Compares by reference, so reassigning the same instance raises nothing. Changing
		/// handlers see the old source and changed handlers the new one; the items are not rebuilt
		/// here.
		/// </summary>
		public void SetSource(ChangingSourceBase value)
		{
			if (source != value)
			{
				this.OnSourceChanging(EventArgs.Empty);
				
				source = value;
				
				this.OnSourceChanged(EventArgs.Empty);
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
		/// Runs inside BeginUpdate/EndUpdate, so selection changes caused by clearing and refilling
		/// the TreeView are not mirrored. Each item becomes a fresh TreeViewItem whose header comes
		/// from GetItemHeader at the same index.
		/// </summary>
		private void RebuildItems()
		{
		    this.BeginUpdate();
		    
			if (source == null)
			{
				treeView.Items.Clear();
			}
			else
			{
			    treeView.Items.Clear();
			    
		    	int count = source.Count;
		    
		    	for (int i = 0; i < count; ++i)
		    	{
		    		var item = new TreeViewItem();
		    		
            #pragma warning disable CS8602

            		item.Header = this.GetItemHeader(i);

            #pragma warning restore CS8602
            		
		    		treeView.Items.Insert(i, item);
		    	}
			}
			
			this.EndUpdate();
		}
		
		private void UpdateSelectedIndex()
		{
			// IndexOf finds the selected TreeViewItem among the top-level items; no selection maps
			// to -1.
			this.SetSelectedIndex(treeView.SelectedItem != null ? treeView.Items.IndexOf(treeView.SelectedItem) : -1);
		}
		
		private void UpdateActiveIndex()
		{
			// With 4 items the active index becomes 3; with none it becomes -1.
			this.SetActiveIndex(treeView.Items.Count - 1);
		}
		
		/// <summary>
		/// Any selection event raised by the insert is ignored because of the update bracket. The
		/// mirror is resynced only after EndUpdate, so it reads the TreeView's final selection
		/// once.
		/// </summary>
		private void OnNodeInserted(object sender, NodeIndexArgs e)
		{
		    this.BeginUpdate();
		    
			var item = new TreeViewItem();
			
            #pragma warning disable CS8602

			item.Header = this.GetItemHeader(e.Index());

            #pragma warning restore CS8602
			
			treeView.Items.Insert(e.Index(), item);
			
			this.EndUpdate();
			
			this.UpdateSelectedIndex();
			
			this.UpdateActiveIndex();
		}

		/// <summary>
		/// Mirrors OnNodeInserted: removes the item inside an update bracket, then resyncs the
		/// selection and the active index for the smaller count.
		/// </summary>
		private void OnNodeRemoved(object sender, NodeIndexArgs e)
		{
		    this.BeginUpdate();
		    
			treeView.Items.RemoveAt(e.Index());
			
			this.EndUpdate();
			
			this.UpdateSelectedIndex();
			
			this.UpdateActiveIndex();
		}
		
		/// <summary>
		/// The TreeViewItem objects stay in place and only their headers change, so the TreeView
		/// keeps the same selected object while the source content under it changed. Resyncing
		/// reports that object's index, and the count is unchanged, so the active index is not
		/// touched.
		/// </summary>
		private void OnNodesMoved(object sender, NodeMoveArgs e)
		{
			((TreeViewItem)treeView.Items[e.First()]).Header = this.GetItemHeader(e.First());
			((TreeViewItem)treeView.Items[e.Second()]).Header = this.GetItemHeader(e.Second());

			this.UpdateSelectedIndex();
		}

		private void OnNodesUpdated(object sender, CldArrowDefinition e)
		{
			// Equal indexes refresh a single header, so First 2 and Second 2 reread header 2 once;
			// different indexes refresh both positions, as a move does.
			if (e.First() != e.Second())
			{
        		((TreeViewItem)treeView.Items[e.First()]).Header = this.GetItemHeader(e.First());
        		((TreeViewItem)treeView.Items[e.Second()]).Header = this.GetItemHeader(e.Second());
			}
			else
			{
        		((TreeViewItem)treeView.Items[e.First()]).Header = this.GetItemHeader(e.Second());
			}

			this.UpdateSelectedIndex();
		}
	}
}
