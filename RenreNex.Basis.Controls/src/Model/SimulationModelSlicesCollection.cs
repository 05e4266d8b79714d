using System.Collections.Generic;

namespace Model
{
	/// <summary>
	/// The slices of simulation models that a model takes from outside, by name.
	/// </summary>
	public class SimulationModelSlicesCollection
	{
		private readonly SliceSet slices;

		public SimulationModelSlicesCollection (IEnumerable<string> names)
		{
			this.slices = new SliceSet (names);
		}

		public SliceSet GetSlices ()
		{
			return this.slices;
		}

		/// <summary>
		/// The named slices.
		/// </summary>
		public class SliceSet
		{
			private readonly List<string> names;

			public SliceSet (IEnumerable<string> names)
			{
				this.names = new List<string> (names);
			}

			public IList<string> GetNames ()
			{
				return this.names;
			}
		}
	}
}
