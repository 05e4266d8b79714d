using Simulation.Qualeto;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represent a simulation point that is returned when simulation.
	/// </summary>
	public class SimulationPoint
	{
		private readonly Point point;

		/// <summary>
		/// Initialized a new instance of the simulation point.
		/// </summary>
		public SimulationPoint (Point point)
		{
			// Wraps the time point passed to iterators so that result refs can write at it.
			this.point = point;
		}

		/// <summary>
		/// Return an object used by Qualeto.
		/// </summary>
		public Point Point
		{
			get
			{
				return this.point;
			}
		}
	}
}
