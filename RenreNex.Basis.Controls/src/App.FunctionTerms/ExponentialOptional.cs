/*
 * Handles exponential with an optional generator expression, which goes to the ContextualNode base
 * and is read back as Argument. In a transact space, Derivative and Gradient use a plain
 * Exponential over the value. A nested transact sub-space yields an ErrorMessage, and other
 * contexts fall through to the base class. CreateOptionalInstance and ToString both branch on
 * whether Argument is null.
 */
namespace App.FunctionTerms
{
	using ModelGraph = global::ModelGraph;
	public class ExponentialOptional : App.Facility.ContextualNode
	{
		public ExponentialOptional(CodeDomAdapters.Expression value)
		{
			this.Arg = value;
		}

		public ExponentialOptional(CodeDomAdapters.Expression value, CodeDomAdapters.Expression generator) : base(generator)
		{
			this.Arg = value;
		}

		public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit info)
		{
			// The optional generator is ignored here; only Arg reaches Exponential.
			if (info.GetContext().IsTransactSpace())
				return (new Exponential(this.Arg)).Derivative(info);
			if (info.GetContext().IsNestedTransactSubSpace())
				return new App.Evaluation.ErrorMessage("The exponential function can be used only on the top level of block computations");
			return base.Derivative(info);
		}

		public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit info)
		{
			if (info.GetContext().IsTransactSpace())
				return (new Exponential(this.Arg)).Gradient(info);
			if (info.GetContext().IsNestedTransactSubSpace())
				return new App.Evaluation.ErrorMessage("The exponential function can be used only on the top level of block computations");
			return base.Gradient(info);
		}

		protected override CodeDomAdapters.CodeGenerator CreateOptionalInstance()
		{
			// A null Argument gives ExponentialWithInitExpression(Arg). Otherwise the generator is
			// passed as a second argument, as in exponential(v, g).
			if (this.Argument == null) {
				return new global::Simulation.Expressions.ExponentialWithInitExpression(this.Arg);
			} else {
				return new global::Simulation.Expressions.ExponentialWithInitExpression(this.Arg, this.Argument);
			}
		}

		public override string ToString()
		{
			if (this.Argument == null) {
				return "exponential(" + this.Arg + ")";
			} else {
				return "exponential(" + this.Arg + ", " + this.Argument + ")";
			}
		}

		private CodeDomAdapters.Expression Arg;
	}
}
