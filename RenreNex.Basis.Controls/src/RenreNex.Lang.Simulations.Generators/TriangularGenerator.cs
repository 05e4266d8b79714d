namespace RenreNex.Lang.Simulations.Generators
{
	using System;

	/// <summary>
	/// The Triangular Generator.
	/// </summary>
	public class TriangularGenerator
	{
		private RandomGenerator gen;
		/// <summary>
		/// Create an instance of the class.
		/// </summary>
		/// <param name="run">Simulation Run.</param>
		public TriangularGenerator(SimulationRun run) {
			this.gen = new RandomGenerator(run);
		}

		/// <summary>
		/// Return the next value.
		/// </summary>
		/// <param name="minimum">Minimum value of the random values.</param>
		/// <param name="median">Median value.</param>
		/// <param name="maximum">Maximum value.</param>
		public double Next(double minimum, double median, double maximum) {
			double x = gen.Next();

			// The peak position, taken as a fraction of the range, picks which side of the inverse
			// CDF to use; equal minimum and maximum divide by zero.
			if (x <= (median - minimum)/(maximum - minimum)) {
				return minimum + Math.Sqrt((median - minimum) * (maximum - minimum) * x);
			} else {
				return maximum - Math.Sqrt((maximum - median) * (maximum - minimum) * (1.0 - x));
			}
		}
	}
}
