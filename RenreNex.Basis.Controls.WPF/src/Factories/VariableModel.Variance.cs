using SfmElements;

namespace Factories
{
	public partial class VariableModel
	{
		/// <summary>
		/// Returns the name the variance gives the variable.
		/// </summary>
		private static string GetVarianceName(EquationVariance variance)
		{
			return variance.Name;
		}

		/// <summary>
		/// Returns the expression of the variance.
		/// </summary>
		private static string GetVarianceExpression(EquationVariance variance)
		{
			return variance.Expression;
		}
	}
}
