using System;
using System.Collections;

using App.Contexts;
using App.Core;
using Hosting;

namespace Adapters
{
	/// <summary>
	/// Implements the spatial collection based on a binary space partitioning tree
	/// that is rebuilt locally when the bounds of an object change. This data type
	/// cannot be modified from a number of threads at the same time.
	/// </summary>
	public class SpatialSet : IBufferStore, INotifyCollection, ICollection, IEnumerable
	{
		/// <summary>
		/// Kept by hand because the tree has no count of its own; Attach raises it and Detach
		/// lowers it, so it is only right while each item is attached at most once.
		/// </summary>
		private int count;
		private SpatialTree tree = new SpatialTree ();
		
        /// <summary>
		/// Creates a data value.
		/// </summary>
        public SpatialSet ()
		{
		}
		
        /// <summary>
		/// Adds the spatial object.
		/// </summary>
		public void Attach (INotifySource item)
		{
			// The node is stored in the item's own Handlers dictionary under this collection as
			// key, so one item can belong to several collections and Detach, Matches and the
			// bounds handler find the node without searching the tree.
			item.Handlers() [this] = tree.Insert (item);
			// The depth handler has an empty body, since the tree orders items by bounds only; it
			// is still subscribed so that Detach has a matching handler to remove.
			item.AddChanged (SpatialSet_InvalidateDepth);
			// A change of bounds moves the node in the tree; without this handler, queries would
			// keep finding the item by its old bounds.
			item.AddUpdated (SpatialSet_InvalidateBounds);
			count++;
		}
		
        /// <summary>
		/// Adds the collection of spatial objects.
		/// </summary>
		public void AttachAll (ICollection items)
		{
			foreach (INotifySource item in items)
				Attach (item);
		}
		
        /// <summary>
		/// Removes the spatial object.
		/// </summary>
        public void Detach (INotifySource item)
		{
			// Handlers are removed before the node is detached, so that no bounds event during
			// removal can reinsert a node that is leaving the tree.
			item.RemoveUpdated (SpatialSet_InvalidateBounds);
			item.RemoveChanged (SpatialSet_InvalidateDepth);
			IDictionary memberships = item.Handlers();
			// The cast throws if the item was never attached, because then the lookup finds no
			// node; count is only lowered after the node has been detached.
			tree.DetachNode ((Hosting.TreeNode)memberships [this]);
			// Removing the entry makes Matches report false from here on and lets the item be
			// attached again later.
			memberships.Remove (this);
			count--;
		}

		/// <summary>
		/// Removes the collection of spatial objects.
		/// </summary>
		public void DetachAll (ICollection items)
		{
			foreach (INotifySource item in items)
				Detach (item);
		}
		
        /// <summary>
        /// Copies the contents of the collection to an array starting from the index.
        /// </summary>
        public void CopyTo (Array array, int index)
		{
			// Walks the tree in order, so the array gets items in tree order rather than depth
			// order; the array must have room for Count items from the index on.
			foreach (INotifySource item in this)
				array.SetValue (item, index++);
		}
		
        /// <summary>
        /// Handles the change of the bounds of a spatial object in the collection.
        /// </summary>
		private void SpatialSet_InvalidateBounds (Object sender, EventArgs e)
		{
			IDictionary memberships = ((INotifySource)sender).Handlers();
			// Detaches the node and inserts it again by its new bounds; the same node object is
			// reused, so the entry in Handlers stays valid.
			tree.Reinsert ((Hosting.TreeNode)memberships [this]);
		}
		
        /// <summary>
        /// Handles the change of the depth of a spatial object in the collection.
        /// </summary>
        private void SpatialSet_InvalidateDepth (Object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Gets a value indicating whether this collection is synchronized.
		/// </summary>
        public bool IsSynchronized {
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize this collection.
		/// </summary>
        public Object SyncRoot {
			get { return this; }
		}
		
        /// <summary>
        /// Gets the number of geometry objects in the collection.
        /// </summary>
        public int Count {
			get { return count; }
		}

		/// <summary>
		/// Determines whether this collection contains the spatial object.
		/// </summary>
        public bool Matches (INotifySource item)
		{
			return item.Handlers().Contains (this);
		}
		
        /// <summary>
		/// Gets the sequence of spatial objects intersecting the bounds.
		/// </summary>
		public IEnumerable Collect (RectangleD bounds, NotifyMode mode)
		{
			// The mode is ignored here, because the tree has no depth order to run top-down or
			// bottom-up; results come in tree order.
			return new RectResultSequence (tree.QueryRect (bounds));
		}
		
        /// <summary>
		/// Gets the sequence of spatial objects containing the point.
		/// </summary>
		public IEnumerable CollectByKey (PointD point, NotifyMode mode)
		{
			// As in Collect, the mode has no effect; results are the items whose bounds, and shape
			// if it has one, hold the point.
			return new PointResultSequence (tree.QueryPoint (point));
		}
		
        /// <summary>
		/// Gets the sequence of spatial objects containing the point.
		/// </summary>
		public IEnumerable CollectRange (double x, double y, NotifyMode mode)
		{
			return new PointResultSequence (tree.QueryPointCoords (x, y));
		}

		/// <summary>
		/// Implements the standard .NET IEnumerable interface.
		/// </summary>
        public IEnumerator GetEnumerator ()
		{
			return new ItemSequenceEnumerator (tree.GetItems ());
		}
	}

	/// <summary>
	/// Represents a spatial collection that uses an
	/// underlying list sorted by depth as a container.
	/// </summary>
	public class SortedSpatialList : IBufferStore, INotifyCollection, ICollection, IEnumerable
	{
		/// <summary>
		/// Kept in order of descending depth as read from the item's Count: higher values come
		/// first, and each change moves one item back into place.
		/// </summary>
		private RemovalArrayList list;
		
        /// <summary>
		/// Creates a data value.
		/// </summary>
        public SortedSpatialList ()
		{
			list = new RemovalArrayList ();
		}
		
        /// <summary>
		/// Creates a data value.
		/// </summary>
		public SortedSpatialList (int capacity)
		{
			list = new RemovalArrayList (capacity);
		}
		
        /// <summary>
		/// Gets a value indicating whether this collection is synchronized.
		/// </summary>
        public bool IsSynchronized {
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize this collection.
		/// </summary>
        public Object SyncRoot {
			get { return this; }
		}
		
        /// <summary>
        /// Gets the number of geometry objects in the collection.
        /// </summary>
        public int Count {
			get { return list.Count; }
		}
		
        /// <summary>
		/// Gets the sequence of spatial objects intersecting the bounds with the
		/// property to search in a top-down or bottom-up direction.
		/// </summary>
		public IEnumerable Collect (RectangleD bounds, NotifyMode mode)
		{
			return new RectQueryEnumerable (list, bounds, mode);
		}
		
        /// <summary>
		/// Gets the sequence of spatial objects containing the point with the
		/// property to search in a top-down or bottom-up direction.
		/// </summary>
		public IEnumerable CollectByKey (PointD point, NotifyMode mode)
		{
			return new PointQueryEnumerable (list, point, mode);
		}
		
        /// <summary>
		/// Gets the sequence of spatial objects containing the point with the
		/// property to search in a top-down or bottom-up direction.
		/// </summary>
		public IEnumerable CollectRange (double x, double y, NotifyMode mode)
		{
			return new PointQueryEnumerable (list, new PointD (x, y), mode);
		}

		/// <summary>
		/// Implements the standard .NET IEnumerable interface.
		/// </summary>
        public IEnumerator GetEnumerator ()
		{
			return list.GetEnumerator ();
		}

		/// <summary>
		/// Adds the spatial object.
		/// </summary>
        public void Attach (INotifySource item)
		{
			// The item is added at the end, and its index is passed on to the move step, which
			// slides it into place by depth.
			Add (list.Add (item));
        	// Any change of the item moves it again, so the order holds after its depth changes.
        	item.AddChanged (Add);
		}
		
        /// <summary>
		/// Adds the collection of geometry objects.
		/// </summary>
        public void AttachAll (ICollection items)
		{
			foreach (INotifySource item in items)
				Attach (item);
		}
		
        /// <summary>
		/// Removes the spatial object.
		/// </summary>
        public void Detach (INotifySource item)
		{
			item.RemoveChanged (Add);
			// Uses only the list's own equality to find the item, so a duplicate entry would leave
			// one copy behind.
			list.Remove (item);
		}
		
        /// <summary>
		/// Removes the collection of spatial objects.
		/// </summary>
        public void DetachAll (ICollection items)
		{
			foreach (INotifySource item in items)
				item.RemoveChanged (Add);

			// The handlers are all removed first and the list entries in one pass afterwards, so
			// no change event can move an entry while the runs are being removed.
			list.RemoveMatchingRuns (items);
		}
		
        /// <summary>
        /// Copies the contents of the collection to an array starting from the index.
        /// </summary>
		public void CopyTo (Array array, int index)
		{
			list.CopyTo (array, index);
		}

		/// <summary>
		/// Determines whether this collection contains the spatial object.
		/// </summary>
        public bool Matches (INotifySource item)
		{
			return list.Contains (item);
		}
		
        /// <summary>
        /// Handles the change of the depth of a geometry object in the collection.
        /// </summary>
        private void Add (Object sender, EventArgs e)
		{
			// A linear search; an item that is no longer in the list gives -1 and is ignored, in
			// case an event arrives late.
			Int32 index = list.IndexOf (sender);
			if (index >= 0)
				Add (index);
		}

		/// <summary>
		/// Moves the spatial object at the index to its place by depth.
		/// </summary>
        private void Add (int index)
		{
			INotifySource item = (INotifySource)list [index];
			// Zero means no direction yet; once the item moves one way, the other check is
			// skipped, so an item never swings back and forth between two neighbours.
			int direction = 0;
			bool moved = true;
			while (moved) {
				moved = false;
				if (direction >= 0 && index < list.Count - 1) {
					INotifySource next = (INotifySource)list [index + 1];
					// Moves toward the end while the item has lower depth than its next neighbour;
					// equal depths stop the move, so items of equal depth keep the order they came
					// in.
					if (item.Count() < next.Count()) {
						list [index] = next;
						list [index + 1] = item;
						index++;
						direction++;
						moved = true;
					}
				}
				if (direction <= 0 && index > 0) {
					INotifySource previous = (INotifySource)list [index - 1];
					// Moves toward the front while the item has higher depth than its previous
					// neighbour. For example, with depths 5, 3, 1 where the 1 becomes 4, the item
					// swaps once with the 3 and stops at the 5.
					if (item.Count() > previous.Count()) {
						list [index] = previous;
						list [index - 1] = item;
						index--;
						direction--;
						moved = true;
					}
				}
			}
		}
		
        private struct RectQueryEnumerable : IEnumerable
		{
            private IList list;
            private RectangleD bounds;
			private NotifyMode mode;
			
            internal RectQueryEnumerable (IList list, RectangleD bounds, NotifyMode mode)
			{
                this.list = list;
                this.bounds = bounds;
				this.mode = mode;
			}
			
            public IEnumerator GetEnumerator ()
			{
                return new RectQueryEnumerator (list, bounds, mode);
			}
		}

        private struct PointQueryEnumerable : IEnumerable
		{
			private IList list;
			private PointD point;
			private NotifyMode mode;
			
			internal PointQueryEnumerable (IList list, PointD point, NotifyMode mode)
			{
				this.list = list;
				this.point = point;
				this.mode = mode;
			}
			
			public IEnumerator GetEnumerator ()
			{
				return new PointQueryEnumerator (list, point, mode);
			}
		}

        private struct RectQueryEnumerator : IEnumerator
		{
            private IList list;
            private RectangleD bounds;
			private NotifyMode mode;
			
            private int index;
			
            internal RectQueryEnumerator (IList list, RectangleD bounds, NotifyMode mode)
			{
                this.list = list;
                this.bounds = bounds;
				this.mode = mode;
                // Starts one past either end, so the first MoveNext steps onto the first item
                // checked: the last index in Manual mode, the first index otherwise.
                index = (mode == NotifyMode.Manual) ? list.Count : -1;
			}

			public bool MoveNext ()
			{
				// Manual runs from the end of the list toward the front; the other mode runs from
				// the front toward the end. Any other mode value makes the loop never run, so
				// nothing is returned.
				while ((mode == NotifyMode.Manual && index > 0) || (mode == NotifyMode.manual && index < list.Count - 1)) {
					if (mode == NotifyMode.Manual)
						index--;
					else
						index++;
					INotifySource item = (INotifySource)list [index];
					RectangleD itemBounds = item.Bounds();
                    // Overlap test on the two ranges; rectangles that only touch at an edge count
                    // as overlapping, because the comparison is strict.
                    double left = Math.Max (bounds.GetLeft (), itemBounds.GetLeft ());
                    if (Math.Min (bounds.GetRight (), itemBounds.GetRight ()) < left)
						continue;
                    double top = Math.Max (bounds.GetTop (), itemBounds.GetTop ());
                    if (Math.Min (bounds.GetBottom (), itemBounds.GetBottom ()) < top)
						continue;
					// Objects with a shape of their own get a finer test after the cheap bounds
					// test has passed.
					IFormatter shape = item as IFormatter;
                    if (shape != null && !shape.Intersects (bounds))
						continue;
					return true;
				}
				return false;
			}

			public void Reset ()
			{
				index = (mode == NotifyMode.Manual) ? list.Count : -1;
			}

			public Object Current {
				// Only valid after MoveNext has returned true; before that the index is outside
				// the list.
				get { return list [index]; }
			}
		}

        private struct PointQueryEnumerator : IEnumerator
        {
			private IList list;
			private PointD point;
			private NotifyMode mode;
			
			private int index;
			
			internal PointQueryEnumerator (IList list, PointD point, NotifyMode mode)
			{
				this.list = list;
				this.point = point;
				this.mode = mode;
                index = (mode == NotifyMode.Manual) ? list.Count : -1;
			}

			public bool MoveNext ()
			{
                // Same walk order as for rectangles; see the enumerator above.
                while ((mode == NotifyMode.Manual && index > 0) || (mode == NotifyMode.manual && index < list.Count - 1)) {
                    if (mode == NotifyMode.Manual)
						index--;
					else
						index++;
					INotifySource item = (INotifySource)list [index];
					RectangleD bounds = item.Bounds();
					// A point on the edge of the bounds counts as inside.
					if (bounds.GetLeft () > point.GetX ())
						continue;
					if (bounds.GetRight () < point.GetX ())
						continue;
                    if (bounds.GetTop () > point.GetY ())
						continue;
					if (bounds.GetBottom () < point.GetY ())
						continue;
					IFormatter shape = item as IFormatter;
					if (shape != null && !shape.Intersects (point))
						continue;
					return true;
				}
				return false;
			}

			public void Reset ()
			{
				index = (mode == NotifyMode.Manual) ? list.Count : -1;
			}

			public Object Current {
                get { return list [index]; }
            }
		}
		
	}
}

namespace App.Contexts
{
	/// <summary>
	/// Represents a spatial collection that uses as a filter for the
    /// underlying collection the specified delegate.
	/// </summary>
	public class FilteredCollection : INotifyCollection, ICollection, IEnumerable
	{
		private INotifyCollection innerReference;
		
		/// <summary>
		/// The filter function.
		/// </summary>
        private NotifyFilter filter;

        /// <summary>
        /// The computation for getting the number of items in the collection.
        /// </summary>
        private NotifyCallback countFunction;

        /// <summary>
        /// Creates a data item with the function to filter the items.
        /// </summary>
        /// <param name="source">The source collection as the underlying object.</param>
        /// <param name="filter">The filter function which returns true if the given item satisfies the predicate.</param>
        /// <param name="counter">The computation for getting the number of elements in the collection.</param>
        public FilteredCollection (INotifyCollection source, NotifyFilter filter, NotifyCallback counter)
		{
            innerReference = source;
            this.filter = filter;
            countFunction = counter;
		}
		
        /// <summary>
		/// Gets a value indicating whether this collection is synchronized.
		/// </summary>
        public bool IsSynchronized {
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize this collection.
		/// </summary>
        public Object SyncRoot {
			get { return innerReference.SyncRoot; }
		}
		
		/// <summary>
		/// Gets the number of geometry objects in the collection.
		/// </summary>
		public int Count {
			// The count comes from the function given to the constructor and is not derived from
			// the filter, so it can differ from the number of items the enumerator yields.
			get { return countFunction (); }
		}

		/// <summary>
		/// Determines whether this collection contains the spatial object.
		/// </summary>
		public bool Matches (INotifySource item)
		{
			// The filter runs first, so the inner lookup is skipped for items it rejects.
			return filter (item) && innerReference.Matches (item);
		}
		
		/// <summary>
		/// Copies the contents of the collection to an array from the given index.
		/// </summary>
		public void CopyTo (Array array, int index)
		{
			// Copies only the items that pass the filter; the array needs room for that many from
			// the index on.
			foreach (INotifySource item in this)
				array.SetValue (item, index++);
		}

		/// <summary>
		/// Gets the sequence of spatial objects intersecting the bounds with the
		/// property to search in a top-down or bottom-up direction.
		/// </summary>
		public IEnumerable Collect (RectangleD bounds, NotifyMode mode)
		{
			// Filters lazily on each MoveNext, so the filter sees the items as they are at
			// enumeration time, not as they were when this call was made.
			return new FilteredEnumerable (innerReference.Collect (bounds, mode), filter);
		}

		/// <summary>
		/// Gets the sequence of spatial objects containing the point with the
		/// property to search in a top-down or bottom-up direction.
		/// </summary>
		public IEnumerable CollectByKey (PointD point, NotifyMode mode)
		{
			return new FilteredEnumerable (innerReference.CollectByKey (point, mode), filter);
		}
		
		/// <summary>
		/// Gets the sequence of spatial objects containing the point with the
		/// property to search in a top-down or bottom-up direction.
		/// </summary>
		public IEnumerable CollectRange (double x, double y, NotifyMode mode)
		{
			return new FilteredEnumerable (innerReference.CollectRange (x, y, mode), filter);
		}

		/// <summary>
		/// Implements the standard .NET IEnumerable interface.
		/// </summary>
        public IEnumerator GetEnumerator ()
		{
			return new FilteredEnumerator (innerReference.GetEnumerator (), filter);
		}

		private class FilteredEnumerable : IEnumerable
		{
			private IEnumerable source;
            private NotifyFilter filter;
			
            internal FilteredEnumerable (IEnumerable source, NotifyFilter filter)
			{
				this.source = source;
				this.filter = filter;
			}
			
			public IEnumerator GetEnumerator ()
			{
				return new FilteredEnumerator (source.GetEnumerator (), filter);
			}
		}
		
		private class FilteredEnumerator : IEnumerator
		{
            private IEnumerator source;
			private NotifyFilter filter;
        	
			internal FilteredEnumerator (IEnumerator source, NotifyFilter filter)
			{
				this.source = source;
				this.filter = filter;
			}

			public void Reset ()
			{
				source.Reset ();
			}

            public bool MoveNext ()
			{
                // Skips items until one passes; Current then reads straight from the source, which
                // still points at that item.
                while (source.MoveNext ())
                    if (filter ((INotifySource)source.Current)) return true;

                return false;
			}

			public Object Current {
				get { return source.Current; }
			}
		}
	}
}
