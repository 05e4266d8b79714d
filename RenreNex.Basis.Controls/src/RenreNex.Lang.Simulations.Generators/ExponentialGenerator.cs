/*
 * Draws an exponential value with the given mean as minus the logarithm of one uniform, times
 * mean.
 */
namespace RenreNex.Lang.Simulations.Generators
{
	using System;

	public class ExponentialGenerator
	{
		private RandomGenerator gen;

		public ExponentialGenerator(SimulationRun run) {
			this.gen = new RandomGenerator(run);
		}

		public double Next(double mean) {
			return -Math.Log(gen.Next()) * mean;
		}
	}
}
