/*
 * Draws an Erlang value as minus the logarithm of the product of m uniforms, times beta; m of zero
 * gives zero.
 */
namespace RenreNex.Lang.Simulations.Generators
{
	using System;
	public class ErlangGenerator
	{
		private RandomGenerator gen;

		public ErlangGenerator(SimulationRun run) {
			this.gen = new RandomGenerator(run);
		}

		public double Next(double beta, int m) {
			double input = 1.0;
			for (int i = 1; i <= m; ++i)
				input *= gen.Next();
			return -Math.Log(input) * beta;
		}
	}
}
