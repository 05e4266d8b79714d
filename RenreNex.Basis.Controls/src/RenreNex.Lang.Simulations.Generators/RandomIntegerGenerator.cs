namespace RenreNex.Lang.Simulations.Generators
{
	using System;

	/// <summary>
	/// The Random Integer Generator.
	/// </summary>
	public class RandomIntegerGenerator
	{
		private RandomGenerator gen;

		/// <summary>
		/// Create an instance of the class.
		/// </summary>
		/// <param name="run">Simulation Run.</param>
		public RandomIntegerGenerator(SimulationRun run) {
			this.gen = new RandomGenerator(run);
		}

		/// <summary>
		/// Return the next value.
		/// </summary>
		/// <param name="minimum">Minimum value of the random integer.</param>
		/// <param name="maximum">Maximum value of the random integer.</param>
		public double Next(int minimum, int maximum) {
			double dm, dx, x;
			int number;

			// Widening by 0.5 at each end gives the end values as large a rounding share as the
			// inner ones.
			dm = minimum - 0.5;
			dx = maximum + 0.5;
			x = dm + (dx - dm) * gen.Next();

			// Math.Round rounds halves to even by default, so the clamp below catches the ends.
			number = (int) Math.Round(x);

			// should not happen
			if (number < minimum) {
				return minimum;
			} else if (number > maximum) {
				return maximum;
			} else {
				return number;
			}
		}
	}
}
