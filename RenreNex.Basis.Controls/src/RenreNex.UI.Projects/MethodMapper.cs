using App.Selection;
using RenreNex.Lang.Simulations;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Maps the method of integration chosen in the window to the simulator's.
	/// </summary>
	public static class MethodMapper
	{
		public static SimulationMethod ToEngineMethod(ViewState method)
		{
			switch (method)
			{
				case ViewState.Euler:
					return SimulationMethod.Euler;
				case ViewState.RungeKutta2:
					return SimulationMethod.RungeKutta2;
				default:
					return SimulationMethod.RungeKutta4;
			}
		}
	}
}
