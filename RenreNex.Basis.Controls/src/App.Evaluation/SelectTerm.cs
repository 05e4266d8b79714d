using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The block that passes the transacts satisfying the predicate to the specified block and
	/// lets the others through unchanged: <c>Block.select</c> with one branch.
	/// </summary>
	public class SelectTerm : App.Expressions.ComputationFunction
	{
		private readonly Expression predicate;
		private readonly Expression block;

		public SelectTerm(Expression predicate, Expression block)
		{
			this.predicate = predicate;
			this.block = block;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return this.Select().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return this.Select().Gradient(unit);
		}

		private Expression Select()
		{
			return new global::Expressions.SelectBlock(this.predicate, this.block, new App.Facility.IdentityBlock());
		}

		public override string ToString()
		{
			return "Block.select (" + this.predicate + ", " + this.block + ")";
		}
	}
}
