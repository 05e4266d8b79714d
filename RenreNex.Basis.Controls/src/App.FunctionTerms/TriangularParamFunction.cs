/*
 * Represents the triangularParam term. It keeps three bound expressions and builds a
 * TriangularParamExpression from them when CreateParamInstance is called; unlike the optional form
 * it takes no generator.
 */
namespace App.FunctionTerms
{
	/// <summary>
	/// The random parameter of the triangular distribution, drawn once per run:
	/// <c>triangularParam</c>.
	/// </summary>
	public class TriangularParamFunction : App.Facility.DelegatingProcess
	{
		public TriangularParamFunction(CodeDomAdapters.Expression minimum, CodeDomAdapters.Expression median, CodeDomAdapters.Expression maximum)
		{
			this.Minimum = minimum;
			this.Median = median;
			this.Maximum = maximum;
		}

		protected override CodeDomAdapters.CodeGenerator CreateParamInstance()
		{
			return new global::BlockComputations.TriangularParamExpression(this.Minimum, this.Median, this.Maximum);
		}

		public override string ToString()
		{
			// Operands print in constructor order, so minimum a, median b and maximum c give
			// triangularParam(a, b, c).
			return "triangularParam(" + this.Minimum + ", " + this.Median + ", " + this.Maximum + ")";
		}

		private CodeDomAdapters.Expression Minimum;
		private CodeDomAdapters.Expression Median;
		private CodeDomAdapters.Expression Maximum;
	}
}
