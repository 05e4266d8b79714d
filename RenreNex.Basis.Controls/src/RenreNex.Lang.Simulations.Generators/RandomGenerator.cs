namespace RenreNex.Lang.Simulations.Generators
{
	using System;

	/// <summary>
	/// The Random Generator.
	/// </summary>
	public class RandomGenerator
	{
		#region Variables

		private RandomProvider provider;
		#endregion

		#region Constructors

		/// <summary>
		/// Create an instance of the class.
		/// </summary>
		/// <param name="rnd">Simulation Randomness.</param>
		public RandomGenerator(SimulationRandomness rnd) {
			this.provider =
				rnd == SimulationRandomness.Strong
				? new StrongProvider()
				: new SimpleProvider();
		}

		/// <summary>
		/// Create an instance of the class.
		/// </summary>
		/// <param name="rnd">Simulation Randomness.</param>
		/// <param name="seed">Simulation Seed,</param>
		public RandomGenerator(SimulationRandomness rnd, double seed) {
			// A nonzero seed always selects the seeded simple provider, even when strong
			// randomness is asked for.
			if (seed != 0.0) {
				this.provider = new SimpleProvider(seed);
			} else {
				this.provider =
					rnd == SimulationRandomness.Strong
					? new StrongProvider()
					: new SimpleProvider();
			}
		}

		/// <summary>
		/// Create an instance of the class.
		/// </summary>
		/// <param name="run">Simulation Run.</param>
		public RandomGenerator(SimulationRun run) {
			switch (run.Context.Randomness)
			{
				case SimulationRandomness.Strong:
					provider = new StrongProvider ();
					break;
				case SimulationRandomness.SimpleWithSeed:
					// The offset of 11 is added to the user seed before seeding.
					provider = new SimpleProvider (run.Context.RandomSeed + 11);
					break;
				default:
					provider = new SimpleProvider ();
					break;
			}
		}
		#endregion

		/// <summary>
		/// Return the next value.
		/// </summary>
		public double Next() {
			return provider.NextDouble();
		}
	}
}
