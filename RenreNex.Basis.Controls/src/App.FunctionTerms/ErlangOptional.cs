/*
 * Handles erlang with an optional third expression, which is passed to the ContextualNode base and
 * read back as Argument. In a transact space, Derivative and Gradient hand off to a plain
 * two-argument Erlang. In a nested transact sub-space they return an ErrorMessage. Otherwise the
 * base class handles them. CreateOptionalInstance picks the ErlangApply constructor by whether
 * Argument is set, and ToString follows the same test.
 */
namespace App.FunctionTerms
{
	using ModelGraph = global::ModelGraph;
	public class ErlangOptional : App.Facility.ContextualNode
	{
		public ErlangOptional(CodeDomAdapters.Expression a1, CodeDomAdapters.Expression a2)
		{
			this.Arg1 = a1;
			this.Arg2 = a2;
		}

		/// <summary>
		/// a3 goes to the base constructor and is read back through Argument.
		/// </summary>
		public ErlangOptional(CodeDomAdapters.Expression a1, CodeDomAdapters.Expression a2, CodeDomAdapters.Expression a3) : base(a3)
		{
			this.Arg1 = a1;
			this.Arg2 = a2;
		}

		private CodeDomAdapters.Expression Arg1;

		private CodeDomAdapters.Expression Arg2;

		public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit info)
		{
			// In a transact space the third expression is dropped; only Arg1 and Arg2 reach
			// Erlang.
			if (info.GetContext().IsTransactSpace())
				return (new Erlang(this.Arg1, this.Arg2)).Derivative(info);
			if (info.GetContext().IsNestedTransactSubSpace())
				return new App.Evaluation.ErrorMessage("The erlang function can be used only on the top level of block computations");
			return base.Derivative(info);
		}

		public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit info)
		{
			if (info.GetContext().IsTransactSpace())
				return (new Erlang(this.Arg1, this.Arg2)).Gradient(info);
			if (info.GetContext().IsNestedTransactSubSpace())
				return new App.Evaluation.ErrorMessage("The erlang function can be used only on the top level of block computations");
			return base.Gradient(info);
		}

		protected override CodeDomAdapters.CodeGenerator CreateOptionalInstance()
		{
			// A null Argument selects the two-argument ErlangApply. Otherwise all three go in,
			// matching the forms erlang(a, b) and erlang(a, b, g) printed by ToString.
			if (this.Argument == null) {
				return new global::Simulation.Expressions.ErlangApply(this.Arg1, this.Arg2);
			} else {
				return new global::Simulation.Expressions.ErlangApply(this.Arg1, this.Arg2, this.Argument);
			}
		}

		public override string ToString()
		{
			if (this.Argument == null) {
				return "erlang(" + this.Arg1 + ", " + this.Arg2 + ")";
			} else {
				return "erlang(" + this.Arg1 + ", " + this.Arg2 + ", " + this.Argument + ")";
			}
		}
	}
}
