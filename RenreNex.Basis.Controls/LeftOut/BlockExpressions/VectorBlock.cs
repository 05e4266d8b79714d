using a;
using ExpressionSemantics;
using App.Expressions;
using Blocks;
using BlockComputations;
using Expressions;
using StreamAndUnlinkExpressions;
using System;
using System.Text;

namespace BlockExpressions
{
	/// <summary>
	/// Represents a tuple of expressions.
	/// </summary>
	public class VectorBlock : ExpressionTranslator
	{
		/// <summary>
		/// Holds count.
		/// </summary>
		private static long uniqueSeq = 1;

		/// <summary>
		/// The items.
		/// </summary>
		protected readonly Operand[] Items;

		/// <summary>
		/// Initializes a new instance of the <see cref="VectorBlock"/> class.
		/// </summary>
		public VectorBlock(params Operand[] items)
		{
			// The params array is stored without a copy, so later changes to an array passed in
			// explicitly show up here.
			Items = items;
		}

		/// <summary>
		/// Transforms itself into the computational expression of type `CE a`.
		/// </summary>
		public override Operand EvaluateLazy(EvalContext scope)
		{
			// Every call takes a new number, so the lazy and event forms of the same tuple get
			// different space names.
			EvalContext tscope = new DerivedSpace(scope.GetSpace(), "(vect-" + (uniqueSeq++) + ")")
				.GetScope().RetainBindings("(value)");
			scope.Root().AddBinding(tscope);
			// The slot's current assigned value is read before Assign replaces it, and it is
			// wrapped together with the lifted tuple.
			tscope.Assign(new ReferenceComputation(tscope.ResolveAssigned(),
				new ForwardingExpression(Project(ProjectionMode.Lifted))));
			return new ExpressionWrapper(tscope);
		}

		/// <summary>
		/// Transforms itself into the event computational expression of type `Event (CE a)`.
		/// </summary>
		public override Operand Evaluate(EvalContext scope)
		{
			EvalContext tscope = new DerivedSpace(scope.GetSpace(), "(vect-" + (uniqueSeq++) + ")")
				.GetScope().RetainBindings("(value)");
			scope.Root().AddBinding(tscope);
			tscope.Assign(new ForwardingExpression(ToScalar()));
			return new ExpressionWrapper(tscope);
		}

		/// <summary>
		/// Gets the string representation.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append('(');
			// An empty tuple prints as "()", and one item prints without a comma.
			for (int i = 0; i < Items.Length; i++) {
				if (i > 0) {
					sb.Append(", ");
				}
				sb.Append(Items[i].ToString());
			}
			sb.Append(')');
			return sb.ToString();
		}

		/// <summary>
		/// Returns the tuple with the items taken as they are.
		/// </summary>
		public TupleBlock ToScalar()
		{
			return Project(ProjectionMode.Direct);
		}

		/// <summary>
		/// Returns the tuple for the specified projection mode.
		/// </summary>
		public TupleBlock Project(ProjectionMode tv)
		{
			Operand[] exprs = new Operand[Items.Length];
			for (int i = 0; i < Items.Length; i++) {
				// Nested tuples are projected recursively in the same mode, so they stay tuples
				// and are never lifted as a whole.
				if (Items [i] is VectorBlock) {
					exprs [i] = ((VectorBlock)Items [i]).Project (tv);
				} else {
					if (tv == ProjectionMode.Direct) {
						exprs [i] = Items [i];
					} else if (tv == ProjectionMode.Lifted) {
						exprs [i] = new ComputationLift (Items [i]);
					} else {
						// Only Direct and Lifted are handled; any other mode throws.
						throw new ArgumentException ();
					}
				}
			}
			return new TupleBlock (exprs);
		}
	}
}
