/*
 * Presents two notify collections as one. Count, Matches and CopyTo combine both sides directly,
 * and plain enumeration drains the first side, then the second. Each spatial query runs on both
 * sides and the two results are merged lazily by MergeEnumerator, which in Manual mode interleaves
 * them by each item's Count().
 */
using System;
using System.Collections;

using App.Core;
using Hosting;

namespace App.Contexts
{
	/// <summary>
	/// Joins two notify collections into one.
	/// </summary>
	public class CompositeCollection : INotifyCollection, ICollection, IEnumerable
	{
		private INotifyCollection first;
		private INotifyCollection second;

		/// <summary>
		/// Initializes a new instance of the CompositeCollection class.
		/// </summary>
		public CompositeCollection(INotifyCollection first, INotifyCollection second)
		{
			this.first = first;
			this.second = second;
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public int Count
		{
			get { return first.Count + second.Count; }
		}

		public bool Matches(INotifySource item)
		{
			return first.Matches(item) || second.Matches(item);
		}

		public void CopyTo(Array array, int index)
		{
			first.CopyTo(array, index);
			// The second side's items follow the first's: with index 0 and a first side of 3
			// items, the second starts at position 3.
			second.CopyTo(array, index + first.Count);
		}

		public IEnumerable Collect(RectangleD rect, NotifyMode mode)
		{
			IEnumerable items1 = first.Collect(rect, mode);
			IEnumerable items2 = second.Collect(rect, mode);
			return new ConcatEnumerable(items1, items2, mode);
		}

		public IEnumerable CollectByKey(PointD point, NotifyMode mode)
		{
			IEnumerable items1 = first.CollectByKey(point, mode);
			IEnumerable items2 = second.CollectByKey(point, mode);
			return new ConcatEnumerable(items1, items2, mode);
		}

		public IEnumerable CollectRange(double x, double y, NotifyMode mode)
		{
			IEnumerable items1 = first.CollectRange(x, y, mode);
			IEnumerable items2 = second.CollectRange(x, y, mode);
			return new ConcatEnumerable(items1, items2, mode);
		}

		public IEnumerator GetEnumerator()
		{
			IEnumerator items1 = first.GetEnumerator();
			IEnumerator items2 = second.GetEnumerator();
			return new ChainEnumerator(items1, items2);
		}

		private class ConcatEnumerable : IEnumerable
		{
			private IEnumerable first;
			private IEnumerable second;
			private NotifyMode mode;

			internal ConcatEnumerable(IEnumerable first, IEnumerable second, NotifyMode mode)
			{
				this.first = first;
				this.second = second;
				this.mode = mode;
			}

			public IEnumerator GetEnumerator()
			{
				IEnumerator items1 = first.GetEnumerator();
				IEnumerator items2 = second.GetEnumerator();
				return new MergeEnumerator(items1, items2, mode);
			}
		}

		/// <summary>
		/// Holds one look-ahead item from each side and refills only the side whose item was just
		/// returned; at the start all three fields are null, so both sides are read.
		/// </summary>
		private class MergeEnumerator : IEnumerator
		{
			private IEnumerator first;
			private IEnumerator second;
			private NotifyMode mode;
			private INotifySource firstItem;
			private INotifySource secondItem;
			private INotifySource current;

			internal MergeEnumerator(IEnumerator first, IEnumerator second, NotifyMode mode)
			{
				this.first = first;
				this.second = second;
				this.mode = mode;
				firstItem = null;
				secondItem = null;
				current = null;
			}

			public void Reset()
			{
				first.Reset();
				second.Reset();
				firstItem = null;
				secondItem = null;
				current = null;
			}

			public bool MoveNext()
			{
				// Compared by reference: if both sides hold the same object, returning it advances
				// both, so that item is yielded once.
				if (current == firstItem)
				{
					firstItem = first.MoveNext() ? (INotifySource)first.Current : null;
				}
				if (current == secondItem)
				{
					secondItem = second.MoveNext() ? (INotifySource)second.Current : null;
				}
				if (firstItem != null)
				{
					if (secondItem != null)
					{
						// In Manual mode the item with the lower or equal Count() goes first, ties
						// to the first side: sides yielding layers 1, 4 and 2, 3 come out as 1, 2,
						// 3, 4.
						current = mode == NotifyMode.Manual && firstItem.Count() <= secondItem.Count() ? firstItem : secondItem;
					}
					else
					{
						current = firstItem;
					}
				}
				else
				{
					current = secondItem;
				}
				return current != null;
			}

			public object Current
			{
				get { return current; }
			}
		}

		/// <summary>
		/// Drains the first enumerator, then switches once to the second; Current reads from
		/// whichever is active.
		/// </summary>
		private class ChainEnumerator : IEnumerator
		{
			private IEnumerator first;
			private IEnumerator second;
			private bool inSecond;

			internal ChainEnumerator(IEnumerator first, IEnumerator second)
			{
				this.first = first;
				this.second = second;
				inSecond = false;
			}

			public void Reset()
			{
				first.Reset();
				second.Reset();
				inSecond = false;
			}

			public bool MoveNext()
			{
				while (true)
				{
					if (inSecond)
					{
						return second.MoveNext();
					}
					if (first.MoveNext())
					{
						return true;
					}
					inSecond = true;
				}
			}

			public object Current
			{
				get
				{
					if (!inSecond)
					{
						return first.Current;
					}
					return second.Current;
				}
			}
		}
	}
}
