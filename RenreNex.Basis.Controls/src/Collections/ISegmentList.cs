/*
 * Declares an indexed collection of IShapeProperties with an owner; insert, remove and move
 * operations; and events around item changes and moves.
 */
using System.Collections;

namespace Collections
{
	public interface ISegmentList : ICollection
	{
		SegmentOwner Owner { get; }

		IShapeProperties this[int index] { get; }

		bool Contains (IShapeProperties item);

		int IndexOf (IShapeProperties item);

		int Add (IShapeProperties item);

		void Insert (int index, IShapeProperties item);

		void Remove (IShapeProperties item);

		void RemoveAt (int index);

		void Clear ();

		void Move (int oldIndex, int newIndex);

		event SelectionHandler ItemsChanging;

		event SelectionHandler ItemsChanged;

		event ConnectionHandler ItemMoved;
	}
}
