namespace RenreNex.Lang.Simulations.Generators
{
	/// <summary>
	/// The Binomial Generator.
	/// </summary>
	public class BinomialGenerator
	{
		private RandomGenerator gen;

		/// <summary>
		/// Create an instance of the class.
		/// </summary>
		/// <param name="run">Simulation Run.</param>
		public BinomialGenerator(SimulationRun run) {
			this.gen = new RandomGenerator(run);
		}

		/// <summary>
		/// Return the next value.
		/// </summary>
		/// <param name="prob">Probablity</param>
		/// <param name="trials">Number of trials.</param>
		public double Next(double prob, int trials) {
			int count = 0;
			// Counts successes over the trials; zero or negative trials give 0.
			for (int i = 0; i < trials; i++)
				if (gen.Next() <= prob) count++;

			return count;
		}
	}
}
