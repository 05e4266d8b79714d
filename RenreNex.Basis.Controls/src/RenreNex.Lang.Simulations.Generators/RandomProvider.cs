namespace RenreNex.Lang.Simulations.Generators
{
	/// <summary>
	/// Specifies a generator provider of random values.
	///</summary>
	public interface RandomProvider
	{
		///<summary>
		/// Return the Double random value.
		///</summary>
		double NextDouble();
	}
}
