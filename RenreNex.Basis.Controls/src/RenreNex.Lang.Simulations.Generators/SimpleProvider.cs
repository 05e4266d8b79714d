namespace RenreNex.Lang.Simulations.Generators
{
	using System;

	/// <summary>
	/// A simple provider of the random instance.
	/// </summary>
	public class SimpleProvider : Random, RandomProvider
	{
		double RandomProvider.NextDouble() {
			return NextDouble();
		}
		/// <summary>
		/// Mixes noise with the tick count so providers created at the same moment differ.
		/// </summary>
		public SimpleProvider () : base (NoiseGenerator.Next () ^ Environment.TickCount) {}
		/// <summary>
		/// The seed is capped at Int32.MaxValue before truncation.
		/// </summary>
		public SimpleProvider (double seed) : base((int) Math.Min (Int32.MaxValue, seed)) { }
	}
}
