namespace ModelGraph
{
	/// <summary>
	/// The integration method that a simulation iterator class is generated for.
	/// </summary>
	public enum CodeGenOptions
	{
		/// <summary>
		/// The Euler method.
		/// </summary>
		Euler,

		/// <summary>
		/// The second-order Runge-Kutta method.
		/// </summary>
		RungeKutta2,

		/// <summary>
		/// The fourth-order Runge-Kutta method.
		/// </summary>
		RungeKutta4,

		A = Euler,
		a = RungeKutta2,
		B = RungeKutta4
	}
}
