using System;

namespace App
{
	/// <summary>
	/// The arguments of an update of two entries of a list, given by their indices; both are the
	/// same when one entry was updated.
	/// </summary>
	public class CldArrowDefinition : EventArgs
	{
		private readonly int first;
		private readonly int second;

		public CldArrowDefinition(int first, int second)
		{
			this.first = first;
			this.second = second;
		}

		public int First()
		{
			return first;
		}

		public int Second()
		{
			return second;
		}

		/// <summary>
		/// Gets the index of the entry that was updated first.
		/// </summary>
		public int GetIndex()
		{
			return first;
		}
	}
}
