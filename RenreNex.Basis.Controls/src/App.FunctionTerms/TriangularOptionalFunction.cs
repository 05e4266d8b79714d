/*
 * Represents the triangular random-value term as three bound expressions plus an optional
 * generator that is handed to the base class. Derivative and Gradient return an error expression
 * instead of a result when the term sits inside a nested transact subspace, and otherwise defer to
 * the base. CreateOptionalInstance and ToString each pick the three- or four-argument form by
 * whether the inherited Argument is null.
 */
namespace App.FunctionTerms
{
	using ModelGraph = global::ModelGraph;

	/// <summary>
	/// The random value of the triangular distribution, optionally drawn from the specified
	/// generator: <c>triangular</c>.
	/// </summary>
	public class TriangularOptionalFunction : App.Facility.ContextualNode
	{
		public TriangularOptionalFunction(CodeDomAdapters.Expression minimum, CodeDomAdapters.Expression median, CodeDomAdapters.Expression maximum)
		{
			this.Minimum = minimum;
			this.Median = median;
			this.Maximum = maximum;
		}

		/// <summary>
		/// The generator is not stored in a field here but passed to the base constructor.
		/// </summary>
		public TriangularOptionalFunction(CodeDomAdapters.Expression minimum, CodeDomAdapters.Expression median, CodeDomAdapters.Expression maximum, CodeDomAdapters.Expression generator) : base(generator)
		{
			this.Minimum = minimum;
			this.Median = median;
			this.Maximum = maximum;
		}

		public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit info)
		{
			// Derivative and Gradient share this same check, so the same message comes back
			// whichever is asked for.
			if (info.GetContext().IsNestedTransactSubSpace())
				return new App.Evaluation.ErrorMessage("The triangular function can be used only on the top level of block computations");
			return base.Derivative(info);
		}

		public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit info)
		{
			if (info.GetContext().IsNestedTransactSubSpace())
				return new App.Evaluation.ErrorMessage("The triangular function can be used only on the top level of block computations");
			return base.Gradient(info);
		}

		protected override CodeDomAdapters.CodeGenerator CreateOptionalInstance()
		{
			// A null Argument means no generator is used, so the three-argument expression is
			// built.
			if (this.Argument == null)
				return new global::BlockComputations.TriangularExpression(this.Minimum, this.Median, this.Maximum);
			return new global::BlockComputations.TriangularExpression(this.Minimum, this.Median, this.Maximum, this.Argument);
		}

		public override string ToString()
		{
			if (this.Argument == null) {
				// Each operand is rendered by its own ToString; operands a, b and c give
				// triangular(a, b, c).
				return "triangular(" + this.Minimum + ", " + this.Median + ", " + this.Maximum + ")";
			} else {
				return "triangular(" + this.Minimum + ", " + this.Median + ", " + this.Maximum + ", " + this.Argument + ")";
			}
		}

		private CodeDomAdapters.Expression Minimum;
		private CodeDomAdapters.Expression Median;
		private CodeDomAdapters.Expression Maximum;
	}
}
