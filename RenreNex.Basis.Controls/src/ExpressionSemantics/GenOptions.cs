namespace ExpressionSemantics
{
	/// <summary>
	/// The integration method that the simulation iterator is generated for.
	/// </summary>
	public enum GenOptions
	{
		Euler,
		RungeKutta2,
		RungeKutta4
	}
}
