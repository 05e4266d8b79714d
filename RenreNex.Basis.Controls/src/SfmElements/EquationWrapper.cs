namespace SfmElements
{
	/// <summary>
	/// An object that stands for the equation of a variable, so that what selects it selects
	/// the equation.
	/// </summary>
	public class EquationWrapper
	{
		private readonly Equation variable;

		/// <summary>
		/// Wraps the equation.
		/// </summary>
		public EquationWrapper(Equation variable)
		{
			this.variable = variable;
		}

		/// <summary>
		/// Gets the equation.
		/// </summary>
		public Equation Variable
		{
			get { return variable; }
		}

		/// <summary>
		/// Returns the equation.
		/// </summary>
		public Equation GetEquation()
		{
			return variable;
		}
	}
}
