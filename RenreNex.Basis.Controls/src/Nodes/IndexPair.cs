/*
 * Holds a fixed count and capacity given at construction. As a GroupedCollection descriptor, the
 * count serves as the group id and the capacity as the group's size.
 */
namespace Nodes
{
	using App.Core;

	using System.Runtime.CompilerServices;

	public class IndexPair : ICounter
	{
		private int count;

		private int capacity;

		public IndexPair(int count, int capacity)
		{
			this.count = count;
			this.capacity = capacity;
		}

		[SpecialName]
		public int GetCount()
		{
			return this.count;
		}

		[SpecialName]
		public int GetCapacity()
		{
			return this.capacity;
		}
	}
}
