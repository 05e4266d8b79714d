/*
 * Describes one change to the collection of an IDisplayProvider. The change is a Reset, Add or
 * Remove action that covers either the whole collection or a range given by a start index and a
 * count. Static factory methods build instances. ForKind and ForKindRange turn an existing change
 * into one of a requested kind by dispatching to Invert, Normalize or their range versions. These
 * return this when the change already fits, and a new instance otherwise. An action or kind other
 * than Reset, Add or Remove throws InvalidOperationException.
 */
using System;
using Bindings;

namespace Abstractions
{
	// The data of a change in a collection.
	public class ChangeEventArgs : System.EventArgs {
		private IDisplayProvider source;
		private Quality action;
		/// <summary>
		/// True when the change covers the whole collection; the getters then ignore start and
		/// count.
		/// </summary>
		private bool whole;
		private int start;
		private int count;

		public ChangeEventArgs (IDisplayProvider source, Quality action) {
			this.source = source;
			this.action = action;
			whole = true;
			start = 0;
			count = 0;
		}

		public ChangeEventArgs (IDisplayProvider source, Quality action, int start, int count) {
			this.source = source;
			this.action = action;
			whole = false;
			this.start = start;
			this.count = count;
		}
		
		public IDisplayProvider GetSource () {
			return source;
		}

		public Quality GetAction () {
			return action;
		}
		
		public bool IsWholeCollection () {
			return whole;
		}

		public int GetStartIndex () {
			if (!whole)
				return start;
			return 0;
		}

		/// <summary>
		/// For a whole-collection change the count is read from the source at the time of the call,
		/// so it gives the item count at that moment, not at the time of the change.
		/// </summary>
		public int GetCount () {
			if (!whole)
				return count;
			return source.GetItems ().Count;
		}

		public ChangeEventArgs ForKind (Quality kind) {
			switch (kind) {
				case Quality.Reset:
					return CreateReset (source);
				case Quality.Add:
					return Invert ();
				case Quality.Remove:
					return Normalize ();
				default:
					throw new InvalidOperationException ();
			}
		}

		public ChangeEventArgs ForKindRange (Quality kind, int index, int length) {
			switch (kind) {
				case Quality.Reset:
					return CreateResetRange (source, index, length);
				case Quality.Add:
					return InvertRange (index, length);
				case Quality.Remove:
					return NormalizeRange (index, length);
				default:
					throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// Always yields an Add over the whole collection, and returns this only when it already is
		/// one; a ranged Add is widened to the whole collection.
		/// </summary>
		public ChangeEventArgs Invert () {
			switch (action) {
				case Quality.Reset:
					return CreateAdd (source);
				case Quality.Add:
					return whole ? this : CreateAdd (source);
				case Quality.Remove:
					return CreateAdd (source);
				default:
					throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// Yields a ranged Add. A Reset takes the given range as it is, a ranged Add or Remove
		/// becomes the span of its own range and the given one, a whole Remove becomes a whole Add,
		/// and a whole Add is returned unchanged.
		/// </summary>
		public ChangeEventArgs InvertRange (int index, int length) {
			switch (action) {
				case Quality.Reset:
					return CreateAddRange (source, index, length);
				case Quality.Add:
					return whole ? this : CreateAddRange (source, RangeStart (index), RangeLength (index, length));
				case Quality.Remove:
					return whole ? CreateAdd (source) : CreateAddRange (source, RangeStart (index), RangeLength (index, length));
				default:
					throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// Keeps Add and Remove but widens ranged ones to the whole collection, and turns a Reset
		/// into a whole Remove.
		/// </summary>
		public ChangeEventArgs Normalize () {
			switch (action) {
				case Quality.Reset:
					return CreateRemove (source);
				case Quality.Add:
					return whole ? this : CreateAdd (source);
				case Quality.Remove:
					return whole ? this : CreateRemove (source);
				default:
					throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// A ranged Add or Remove becomes the span of its own range and the given one, a Reset
		/// becomes a Remove of exactly the given range, and whole changes return this.
		/// </summary>
		public ChangeEventArgs NormalizeRange (int index, int length) {
			switch (action) {
				case Quality.Reset:
					return CreateRemoveRange (source, index, length);
				case Quality.Add:
					return whole ? this : CreateAddRange (source, RangeStart (index), RangeLength (index, length));
				case Quality.Remove:
					return whole ? this : CreateRemoveRange (source, RangeStart (index), RangeLength (index, length));
				default:
					throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// Together with RangeLength, this gives the smallest span that covers both ranges, gaps
		/// included: start 2, count 3 (items 2 to 4) merged with index 4, length 4 (items 4 to 7)
		/// gives start min(2, 4) = 2 and length max(5, 8) - 2 = 6.
		/// </summary>
		private int RangeStart (int index) {
			return System.Math.Min (start, index);
		}

		private int RangeLength (int index, int length) {
			return System.Math.Max (start + count, index + length) - System.Math.Min (start, index);
		}

		public static ChangeEventArgs Create (IDisplayProvider source, Quality action) {
			return new ChangeEventArgs (source, action);
		}
		
		public static ChangeEventArgs CreateRange (IDisplayProvider source, Quality action, int start, int count)
		{
			return new ChangeEventArgs (source, action, start, count);
		}

		public static ChangeEventArgs CreateReset (IDisplayProvider source) {
			return new ChangeEventArgs (source, Quality.Reset);
		}

		public static ChangeEventArgs CreateResetRange (IDisplayProvider source, int start, int count) {
			return new ChangeEventArgs (source, Quality.Reset, start, count);
		}

		public static ChangeEventArgs CreateAdd (IDisplayProvider source) {
			return new ChangeEventArgs (source, Quality.Add);
		}

		public static ChangeEventArgs CreateAddRange (IDisplayProvider source, int start, int count) {
			return new ChangeEventArgs (source, Quality.Add, start, count);
		}

		public static ChangeEventArgs CreateRemove (IDisplayProvider source) {
			return new ChangeEventArgs (source, Quality.Remove);
		}

		public static ChangeEventArgs CreateRemoveRange (IDisplayProvider source, int start, int count) {
			return new ChangeEventArgs (source, Quality.Remove, start, count);
		}
	}
}
