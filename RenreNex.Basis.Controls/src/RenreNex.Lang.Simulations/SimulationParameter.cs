using System;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a simulation parameter like variable or constant.
	/// </summary>
	[Serializable]
	public abstract class SimulationParameter: SimulationObject
	{
		/// <summary>
		/// Create a new parameter with the specified identifier and name.
		/// </summary>
		protected SimulationParameter (long id, string name) : base(id, name)
		{
		}
	}
}
