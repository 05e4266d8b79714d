using App.Selection;
using RenreNex.Lang.Simulations;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Maps the random generator chosen in the window to the simulator's.
	/// </summary>
	public static class RandomnessMapper
	{
		public static SimulationRandomness ToEngineRandomness(PriorityLevel randomness)
		{
			switch (randomness)
			{
				case PriorityLevel.Simple:
					return SimulationRandomness.Simple;
				case PriorityLevel.SimpleWithSeed:
					return SimulationRandomness.SimpleWithSeed;
				default:
					return SimulationRandomness.Strong;
			}
		}
	}
}
