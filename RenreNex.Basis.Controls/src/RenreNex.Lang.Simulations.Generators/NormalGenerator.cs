namespace RenreNex.Lang.Simulations.Generators
{
	using System;

	/// <summary>
	/// The Normal Generator.
	/// </summary>
	public class NormalGenerator
	{
		private RandomGenerator gen;
		private double next;
		private bool flag;

		/// <summary>
		/// Create an instance of the class.
		/// </summary>
		/// <param name="run">Simulation Run.</param>
		public NormalGenerator(SimulationRun run) {
			this.gen = new RandomGenerator(run);
			this.next = 0.0;
			this.flag = false;
		}

		/// <summary>
		/// Return the next value.
		/// </summary>
		public double Next() {
			// If the generator has a spare value to supply, supply it
			// and clear the spare value.
			if (flag) {
				flag = false;
				return next;
			}

			double x, y, r;

			// Polar method: keep only points strictly inside the unit circle and not at the
			// centre, since log(0) diverges.
			do {
				x = 2.0 * gen.Next() - 1.0;
				y = 2.0 * gen.Next() - 1.0;
				r = x * x + y * y;
			} while (r >= 1.0 || r == 0.0);

			r = Math.Sqrt(-2.0 * Math.Log(r) / r);

			// Each accepted point gives two independent normals; the second is saved for the next
			// call.
			flag = true;
			next = y * r;

			return x * r;
		}
	}
}
