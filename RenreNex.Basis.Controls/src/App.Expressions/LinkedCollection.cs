/*
 * Keeps Pipeline nodes in a doubly linked list whose links live on the nodes themselves: Inner
 * points to the previous node, Output to the next, and Dimension to the owning list. Add appends
 * at the tail and Remove unlinks from any position. Both bump a version that cursors from
 * GetCursor check on each step.
 */
namespace App.Expressions
{
	using global::Core;

	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;

	internal class LinkedCollection : ITokenCollection, ICollection, IEnumerable
	{
		private Pipeline first;
		private Pipeline last;
		private int count;
		private int version;

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		public int Count
		{
			get
			{
				return count;
			}
		}

		[SpecialName]
		public int Version()
		{
			return version;
		}

		[SpecialName]
		public Pipeline First()
		{
			return first;
		}

		[SpecialName]
		public Pipeline Last()
		{
			return last;
		}

		public void Add(Pipeline node)
		{
			// Adding a node this list already owns does nothing, so Count and version stay
			// unchanged.
			if (ReferenceEquals(node.Dimension, this))
			{
				return;
			}

			// A node still owned by another list must be removed from it before it can be added
			// here.
			if (node.Dimension != null)
			{
				throw new InvalidOperationException();
			}

			node.Inner = last;
			node.Output = null;
			node.Dimension = this;
			if (node.Inner == null)
			{
				first = node;
				last = node;
			}
			else
			{
				node.Inner.Output = node;
				last = node;
			}

			count++;
			version++;
		}

		public void Remove(Pipeline node)
		{
			if (node.Dimension != null)
			{
				if (!ReferenceEquals(node.Dimension, this))
				{
					throw new InvalidOperationException();
				}

				// Unlinking has four cases: a sole node empties the list, a head promotes its
				// successor, a tail promotes its predecessor, and a middle node splices its two
				// neighbours together.
				if (node.Inner == null)
				{
					if (node.Output == null)
					{
						first = null;
						last = null;
					}
					else
					{
						node.Output.Inner = null;
						first = node.Output;
					}
				}
				else if (node.Output == null)
				{
					node.Inner.Output = null;
					last = node.Inner;
				}
				else
				{
					node.Inner.Output = node.Output;
					node.Output.Inner = node.Inner;
				}

				// Clearing the links and the owner lets the node join any list again, and a second
				// Remove on it fails the null-owner check and does nothing.
				node.Inner = null;
				node.Output = null;
				node.Dimension = null;
				count--;
				version++;
			}
		}

		public bool Contains(Pipeline node)
		{
			return node.Dimension != null && ReferenceEquals(node.Dimension, this);
		}

		public void CopyTo(Array array, int index)
		{
			ICursor enumerator = GetCursor();
			try
			{
				while (enumerator.MoveNext())
				{
					Pipeline node = (Pipeline)enumerator.NextNode();
					array.SetValue(node, index++);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public ICursor GetCursor()
		{
			return new LinkedCollectionEnumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new LinkedCollectionEnumerator(this);
		}
	}
}
