using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ModelGraph
{
	/// <summary>
	/// Represents a custom stack.
	/// </summary>
	public class ObjectStack : ICollection
	{
		/// <summary>
		/// The stack is a singly linked list whose head is the top item, so Push and Pop are
		/// constant time and enumeration runs from top to bottom.
		/// </summary>
		private Node head = null;
		private int count = 0;
		/// <summary>
		/// Every Push and Pop increments this counter, and an enumerator built from an older count
		/// throws on its next step, so the stack must not change while it is being enumerated.
		/// </summary>
		private int version = 0;

		/// <summary>
		/// Returns a value indicating whether the stack is thread safe or not.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Return the stack root object.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Return the stack count.
		/// </summary>
		public int Count
		{
			get
			{
				return this.count;
			}
		}

		/// <summary>
		/// Push the specified item to the stack
		/// </summary>
		/// <param name="value">The pushed item</param>
		public void Push(IRunnable value)
		{
			var link = new ObjectStack.Node();
			link.Value = value;
			link.Next = this.head;
			this.head = link;
			this.count++;
			this.version++;
		}

		/// <summary>
		/// Pop an item from the stack.
		/// </summary>
		/// <returns>Returns a popped item.</returns>
		public IRunnable Pop()
		{
			if (this.head != null)
			{
				var link = this.head;
				var item = link.Value;
				this.head = link.Next;
				this.count--;
				this.version++;
				return item;
			}
			// An empty stack throws instead of returning null, so callers should check Count
			// first.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Peek a top item in the stack, but don't extract the item.
		/// </summary>
		/// <returns>Returns a peeked item.</returns>
		public IRunnable Peek()
		{
			if (this.head != null)
				return this.head.Value;
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Returns a value indicating whether the stack contains the specified item.
		/// </summary>
		/// <param name="value">The item</param>
		/// <returns>Returns true if the item is in the stack, otherwise false.</returns>
		public bool Contains(IRunnable value)
		{
			// Items are matched by reference, not by Equals, so an equal but distinct item is not
			// found.
			for (var link = this.head; link != null; link = link.Next)
				if (object.ReferenceEquals(link.Value, value))
					return true;
			return false;
		}

		/// <summary>
		/// Copy items from the stack to the specified array, starting the specified index.
		/// </summary>
		/// <param name="array">The destination array</param>
		/// <param name="index">A starting index in array</param>
		public void CopyTo(Array array, int index)
		{
			// The top item goes to the given index and each item below it to the next slot, so the
			// array needs Count free slots from index onward.
			for (var link = this.head; link != null; link = link.Next)
				array.SetValue(link.Value, index++);
		}

		/// <summary>
		/// Returns a stack enumerator.
		/// </summary>
		/// <returns>Returns an enumerator object.</returns>
		public IEnumerator GetEnumerator()
		{
			return new StackEnumerator(this);
		}

		/// <summary>
		/// Represents a link.
		/// </summary>
		private class Node
		{
			/// <summary>
			/// Gets the stack item that is stored in this link.
			/// </summary>
			public IRunnable Value;
			/// <summary>
			/// Gets or sets the next link that is behind the current link.
			/// </summary>
			public Node Next;
		}

		/// <summary>
		/// Represents a stack enumerator.
		/// </summary>
		private class StackEnumerator : IEnumerator
		{
			private ObjectStack owner;
			private Node next;
			private Node current;
			private int version;

			/// <summary>
			/// Initializes a new enumerator object.
			/// </summary>
			/// <param name="owner">An owner of the enumerator object.</param>
			public StackEnumerator(ObjectStack owner)
			{
				this.owner = owner;
				// The enumerator starts at the current head and stores the version, so any Push or
				// Pop after this point makes MoveNext and Current throw.
				this.next = owner.head;
				this.current = null;
				this.version = owner.version;
			}

			/// <summary>
			/// Reset the enumerator to the initial state.
			/// </summary>
			public void Reset()
			{
				this.next = this.owner.head;
				this.current = null;
				this.version = this.owner.version;
			}

			/// <summary>
			/// Move to the next item.
			/// </summary>
			/// <returns>Returns false if there is no next item, otherwise true.</returns>
			public bool MoveNext()
			{
				if (this.version != this.owner.version)
					throw new InvalidOperationException();
				if (this.next != null)
				{
					this.current = this.next;
					this.next = this.next.Next;
					return true;
				}
				// Clearing current after the last item makes Current throw once the enumeration
				// has ended.
				this.current = null;
				return false;
			}

			/// <summary>
			/// Gets the current enumerated item.
			/// </summary>
			public object Current
			{
				get
				{
					if (this.version != this.owner.version)
						throw new InvalidOperationException();
					// Before the first MoveNext and after the last one, current is null and
					// reading Current throws.
					if (this.current != null)
						return this.current.Value;
					throw new InvalidOperationException();
				}
			}
		}
	}
}
