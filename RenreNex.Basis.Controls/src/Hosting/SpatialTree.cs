using System;
using System.Collections;
using System.IO;

using App.Contexts;
using App.Core;

namespace Hosting
{
	/// <summary>
	/// Represents the sequence of spatial objects held by the tree.
	/// </summary>
	public class ItemSequence : IEnumerable
	{
		private ItemEnumerable items;

		public ItemSequence (ItemEnumerable items)
		{
			this.items = items;
		}

		public ItemSequenceEnumerator GetItemEnumerator ()
		{
			return new ItemSequenceEnumerator (items.GetItemEnumerator ());
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return new ItemSequenceEnumerator (items.GetItemEnumerator ());
		}
	}

	/// <summary>
	/// Enumerates the spatial objects held by the tree.
	/// </summary>
	public struct ItemSequenceEnumerator : IEnumerator
	{
		private ItemEnumerator cursor;

		public ItemSequenceEnumerator (ItemEnumerator cursor)
		{
			this.cursor = cursor;
		}

		public void Reset ()
		{
			cursor.Reset ();
		}

		public Object Current {
			// Only valid after MoveNext has returned true, since the cursor yields only item
			// nodes.
			get { return ((ItemNode)cursor.Current).Kind; }
		}

		public bool MoveNext ()
		{
			return cursor.MoveNext ();
		}
	}

	/// <summary>
	/// Represents the sequence of leaf nodes of the tree.
	/// </summary>
	public struct ItemEnumerable : IEnumerable
	{
		private SpatialTree tree;

		public ItemEnumerable (SpatialTree tree)
		{
			this.tree = tree;
		}

		public ItemEnumerator GetItemEnumerator ()
		{
			return new ItemEnumerator (tree);
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return new ItemEnumerator (tree);
		}
	}

	/// <summary>
	/// Enumerates the leaf nodes of the tree in order.
	/// </summary>
	public struct ItemEnumerator : IEnumerator
	{
		private TreeNode head;
		private TreeNode current;

		public ItemEnumerator (SpatialTree tree)
		{
			head = tree.Root;
			current = null;
		}

		public void Reset ()
		{
			current = null;
		}

		public Object Current {
			get { return current; }
		}

		public bool MoveNext ()
		{
			while (Advance ()) {
				// Junction nodes are passed over; only item nodes are yielded.
				if (current.Kind == NotifyChange.added)
					return true;
			}
			return false;
		}

		private bool Advance ()
		{
			if (current == null) {
				current = head;
				// The first step descends to the leftmost node; an empty tree falls back to the
				// head and returns false.
				return DescendLeft ();
			}
			if (current.IsRightThreaded) {
				current = current.Right;
				// Following a thread to the head means the walk is done.
				return current != head;
			}
			current = current.Right;
			return DescendLeft ();
		}

		private bool DescendLeft ()
		{
			while (!current.IsLeftThreaded)
				current = current.Left;
			return current != head;
		}
	}

	/// <summary>
	/// Represents the sequence of spatial objects containing a point.
	/// </summary>
	public class PointResultSequence : IEnumerable
	{
		private PointQuery query;

		public PointResultSequence (PointQuery query)
		{
			this.query = query;
		}

		public PointResultEnumerator GetResultEnumerator ()
		{
			return new PointResultEnumerator (query.GetCursor ());
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return new PointResultEnumerator (query.GetCursor ());
		}
	}

	/// <summary>
	/// Enumerates the spatial objects containing a point.
	/// </summary>
	public struct PointResultEnumerator : IEnumerator
	{
		private PointQueryCursor cursor;

		public PointResultEnumerator (PointQueryCursor cursor)
		{
			this.cursor = cursor;
		}

		public void Reset ()
		{
			cursor.Reset ();
		}

		public Object Current {
			get { return ((ItemNode)cursor.Current).Kind; }
		}

		public bool MoveNext ()
		{
			return cursor.MoveNext ();
		}
	}

	/// <summary>
	/// Represents the search of the tree by a point.
	/// </summary>
	public struct PointQuery : IEnumerable
	{
		private SpatialTree tree;
		private PointD point;

		public PointQuery (SpatialTree tree, PointD point)
		{
			this.tree = tree;
			this.point = point;
		}

		public PointQueryCursor GetCursor ()
		{
			return new PointQueryCursor (tree, point);
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return new PointQueryCursor (tree, point);
		}
	}

	/// <summary>
	/// Walks the nodes of the tree that may contain a point.
	/// </summary>
	public struct PointQueryCursor : IEnumerator
	{
		private TreeNode head;
		private TreeNode current;
		private PointD point;

		public PointQueryCursor (SpatialTree tree, PointD point)
		{
			head = tree.Root;
			current = null;
			this.point = point;
		}

		public void Reset ()
		{
			current = null;
		}

		public Object Current {
			get { return current; }
		}

		public bool MoveNext ()
		{
			while (Advance ()) {
				if (current.Kind == NotifyChange.added && ((ItemNode)current).MatchesPoint (point))
					return true;
			}
			return false;
		}

		private bool Advance ()
		{
			if (current == null) {
				current = head;
				return DescendLeft ();
			}
			// At a split whose side test holds, the right subtree cannot hold the point, so the
			// walk jumps past it along the right spine to the successor thread.
			if (current.Kind == NotifyChange.Removed && ((SplitNode)current).IsPointBelowOnSplit (point)) {
				while (!current.IsRightThreaded)
					current = current.Right;
				current = current.Right;
				return current != head;
			}
			if (current.IsRightThreaded) {
				current = current.Right;
				return current != head;
			}
			current = current.Right;
			return DescendLeft ();
		}

		private bool DescendLeft ()
		{
			while (!current.IsLeftThreaded) {
				// Stops descending at a split the point lies past, so that split's left subtree is
				// skipped and the walk moves on to its right side next.
				if (current.Kind == NotifyChange.Removed && ((SplitNode)current).IsPointAbove (point))
					return true;
				current = current.Left;
			}
			return current != head;
		}
	}

	/// <summary>
	/// Represents the sequence of spatial objects intersecting bounds.
	/// </summary>
	public class RectResultSequence : IEnumerable
	{
		private RectQuery query;

		public RectResultSequence (RectQuery query)
		{
			this.query = query;
		}

		public RectResultEnumerator GetRectEnumerator ()
		{
			return new RectResultEnumerator (query.GetCursor ());
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return new RectResultEnumerator (query.GetCursor ());
		}
	}

	/// <summary>
	/// Enumerates the spatial objects intersecting bounds.
	/// </summary>
	public struct RectResultEnumerator : IEnumerator
	{
		private RectQueryCursor cursor;

		public RectResultEnumerator (RectQueryCursor cursor)
		{
			this.cursor = cursor;
		}

		public void Reset ()
		{
			cursor.Reset ();
		}

		public Object Current {
			get { return ((ItemNode)cursor.Current).Kind; }
		}

		public bool MoveNext ()
		{
			return cursor.MoveNext ();
		}
	}

	/// <summary>
	/// Represents the search of the tree by bounds.
	/// </summary>
	public struct RectQuery : IEnumerable
	{
		private SpatialTree tree;
		private RectangleD rect;

		public RectQuery (SpatialTree tree, RectangleD rect)
		{
			this.tree = tree;
			this.rect = rect;
		}

		public RectQueryCursor GetCursor ()
		{
			return new RectQueryCursor (tree, rect);
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return new RectQueryCursor (tree, rect);
		}
	}

	/// <summary>
	/// Walks the nodes of the tree that may intersect bounds.
	/// </summary>
	public struct RectQueryCursor : IEnumerator
	{
		private TreeNode head;
		private TreeNode current;
		private RectangleD rect;

		public RectQueryCursor (SpatialTree tree, RectangleD rect)
		{
			head = tree.Root;
			current = null;
			this.rect = rect;
		}

		public void Reset ()
		{
			current = null;
		}

		public Object Current {
			get { return current; }
		}

		public bool MoveNext ()
		{
			while (Advance ()) {
				if (current.Kind == NotifyChange.added && ((ItemNode)current).MatchesRect (rect))
					return true;
			}
			return false;
		}

		private bool Advance ()
		{
			if (current == null) {
				current = head;
				return DescendLeft ();
			}
			// Same pruning as for points, using the rectangle tests.
			if (current.Kind == NotifyChange.Removed && ((SplitNode)current).IsRectBelowOnSplit (rect)) {
				while (!current.IsRightThreaded)
					current = current.Right;
				current = current.Right;
				return current != head;
			}
			if (current.IsRightThreaded) {
				current = current.Right;
				return current != head;
			}
			current = current.Right;
			return DescendLeft ();
		}

		private bool DescendLeft ()
		{
			while (!current.IsLeftThreaded) {
				// Stops at a split the rectangle lies wholly past; its left side is skipped.
				if (current.Kind == NotifyChange.Removed && ((SplitNode)current).IsRectAbove (rect))
					return true;
				current = current.Left;
			}
			return current != head;
		}
	}

	/// <summary>
	/// Implements the threaded binary tree that splits the space
	/// between the spatial objects it holds. This data type cannot be
	/// modified from a number of threads at the same time.
	/// </summary>
	public class SpatialTree
	{
		private TreeNode head = new HeadNode ();

		/// <summary>
		/// Creates a data value.
		/// </summary>
		public SpatialTree ()
		{
		}

		/// <summary>
		/// Gets the head of the tree.
		/// </summary>
		public TreeNode Root {
			get { return head; }
		}

		/// <summary>
		/// Gets the topmost node or null if the tree is empty.
		/// </summary>
		public TreeNode RootLeftChild {
			get {
				if (!head.IsLeftThreaded)
					return head.Left;
				return null;
			}
		}

		/// <summary>
		/// Gets the search by the bounds.
		/// </summary>
		public RectQuery QueryRect (RectangleD rect)
		{
			return new RectQuery (this, rect);
		}

		/// <summary>
		/// Gets the search by the point.
		/// </summary>
		public PointQuery QueryPoint (PointD point)
		{
			return new PointQuery (this, point);
		}

		/// <summary>
		/// Gets the search by the point coordinates.
		/// </summary>
		public PointQuery QueryPointCoords (double x, double y)
		{
			return new PointQuery (this, new PointD (x, y));
		}

		/// <summary>
		/// Gets the enumerator of the leaf nodes.
		/// </summary>
		public ItemEnumerator GetItems ()
		{
			return new ItemEnumerator (this);
		}

		/// <summary>
		/// Inserts the spatial object and returns its node.
		/// </summary>
		public virtual TreeNode Insert (INotifySource item)
		{
			return InsertNode (new ItemNode (item));
		}

		/// <summary>
		/// Inserts the leaf node and returns it.
		/// </summary>
		public virtual TreeNode InsertNode (TreeNode node)
		{
			// The first item hangs straight under the head, with no junction.
			if (head.IsLeftThreaded)
				return head.AttachChild (node, false);
			INotifySource item = ((ItemNode)node).Kind;
			TreeNode current = head.Left;
			while (true) {
				if (current.Kind == NotifyChange.Removed) {
					// Bounds are read at insert time; if they change later, the node must be
					// reinserted or queries will miss it.
					if (((SplitNode)current).IsRectBelow (item.Bounds())) {
						if (current.IsLeftThreaded)
							return current.AttachChild (node, false);
						current = current.Left;
					} else {
						if (current.IsRightThreaded)
							return current.AttachChild (node, true);
						current = current.Right;
					}
				} else {
					// Stops at an item node; a connector is descended on its left.
					if (current.Kind != NotifyChange.removed)
						break;
					if (current.IsLeftThreaded)
						return current.AttachChild (node, false);
					current = current.Left;
				}
			}
			if (current.Kind == NotifyChange.added)
				return Split (current, node);
			// Only a head reached by the loop leads here, which the walk should not produce.
			throw new InvalidOperationException ();
		}

		private TreeNode Split (TreeNode existing, TreeNode node)
		{
			RectangleD existingBounds = ((ItemNode)existing).Kind.Bounds();
			RectangleD nodeBounds = ((ItemNode)node).Kind.Bounds();
			SplitInfo split = SplitInfo.ComputeSplit (existingBounds, nodeBounds);
			if (split.Axis != NotifyScope.Shared) {
				// A node coming back from Reinsert still holds its old parent, so a junction with
				// no right link is reused instead of built anew.
				SplitNode splitNode = node.Parent as SplitNode;
				if (splitNode == null)
					splitNode = new SplitNode (split);
				else if (splitNode.Right != null)
					splitNode = new SplitNode (split);
				else
					splitNode.splitInfo = split;
				// The new node goes to the side its bounds pick, and the existing node to the
				// other side.
				bool right = !splitNode.IsRectBelow (nodeBounds);
				return Replace (existing, node, splitNode, right);
			}
			TreeNode connector = node.Parent as Connector;
			if (connector == null)
				connector = new Connector ();
			else if (connector.Right != null)
				connector = new Connector ();
			bool toRight = true;
			// With no split to choose sides, the new node always goes to the right.
			return Replace (existing, node, connector, toRight);
		}

		private TreeNode Replace (TreeNode existing, TreeNode node, TreeNode junction, bool right)
		{
			TreeNode parent = existing.Parent;
			bool isRight = parent.Right == existing;
			// The existing leaf is taken out and the junction is put in its place, then both
			// leaves are hung below, so the order of steps keeps every thread valid.
			parent.DetachChild (isRight);
			parent.AttachChild (junction, isRight);
			junction.AttachChild (existing, !right);
			junction.AttachChild (node, right);
			return node;
		}

		/// <summary>
		/// Detaches the leaf node together with the junction above it.
		/// </summary>
		public TreeNode DetachNode (TreeNode node)
		{
			TreeNode parent = node.Parent;
			TreeNode detached = node.DetachFromParent ();
			// A junction left with one child is removed too, so splits do not pile up.
			if (parent.Kind == NotifyChange.removed || parent.Kind == NotifyChange.Removed)
				parent.DetachFromParent ();
			return detached;
		}

		/// <summary>
		/// Moves the leaf node to the place its bounds require.
		/// </summary>
		public TreeNode Reinsert (TreeNode node)
		{
			return InsertNode (DetachNode (node));
		}

		/// <summary>
		/// Writes the nodes in order, one per line.
		/// </summary>
		public void WriteLeaves (TextWriter writer)
		{
			TreeNode node = head;
			do {
				// The head starts and ends the loop but is never written.
				if (node != head)
					writer.WriteLine (node.ToString ());
				if (node.IsRightThreaded) {
					node = node.Right;
				} else {
					node = node.Right;
					while (!node.IsLeftThreaded)
						node = node.Left;
				}
			} while (node != head);
		}

		/// <summary>
		/// Writes the tree with indentation by level.
		/// </summary>
		public void WriteTree (TextWriter writer)
		{
			// Starts at the head's left link; when that link is a thread, it is null and nothing
			// is written.
			WriteSubtree (writer, RootLeftChild, 0);
		}

		private void WriteSubtree (TextWriter writer, TreeNode node, int indent)
		{
			if (node != null) {
				if (!node.IsLeftThreaded)
					WriteSubtree (writer, node.Left, indent + 2);
				WriteIndent (writer, indent);
				writer.WriteLine (node.ToString ());
				if (!node.IsRightThreaded)
					WriteSubtree (writer, node.Right, indent + 2);
			}
		}

		private void WriteIndent (TextWriter writer, int indent)
		{
			for (int i = 0; i < indent; i++)
				writer.Write (" ");
		}
	}
}
