using System;

namespace Collections
{
	/// <summary>
	/// The arguments of an item added to or removed from a collection at an index.
	/// </summary>
	public class ItemChangeArgsBase : EventArgs
	{
		private readonly object target;
		private readonly int index;

		public ItemChangeArgsBase(object target, int index)
		{
			this.target = target;
			this.index = index;
		}

		public object Target
		{
			get
			{
				return target;
			}
		}

		public int GetIndex()
		{
			return index;
		}
	}
}
