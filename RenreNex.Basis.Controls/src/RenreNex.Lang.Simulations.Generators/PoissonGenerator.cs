namespace RenreNex.Lang.Simulations.Generators
{
	using System;

	public class PoissonGenerator
	{
		private RandomGenerator gen;

		public PoissonGenerator(SimulationRun run) {
			this.gen = new RandomGenerator(run);
		}

		public double Next(double mean) {
			if (mean > 500) {
				return Next(mean / 2) + Next(mean - mean / 2);
			}

			int n = 0;
			double u = gen.Next();
			// The cumulative weights are subtracted until the uniform is used up; a large mean
			// is split above so that e does not underflow.
			double e = Math.Exp(-mean);

			while (u > e) {
				u -= e;
				e *= mean / (++n);
			}

			return n;
		}
	}
}
