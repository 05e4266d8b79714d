using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using BlockComputations;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using F;
using System.CodeDom;
using Translation;

namespace App.Translation
{
	/// <summary>
	/// Represents the Block.advance computation.
	/// </summary>
	public class AdvanceBlock : ComputationBase
	{
		/// <summary>
		/// The underlying scope.
		/// </summary>
		protected readonly EvalContext S;

		/// <summary>
		/// The block.
		/// </summary>
		protected readonly Operand B;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvanceBlock"/> class.
		/// </summary>
		protected AdvanceBlock(EvalContext s, Operand b)
		{
			S = s;
			B = b;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvanceBlock"/> class.
		/// </summary>
		public AdvanceBlock(Operand b)
		{
			// Without a scope, Reduce always lifts B.
			S = null;
			B = b;
		}

		/// <summary>
		/// Transforms itself into the computational expression of type `CE a`.
		/// </summary>
		public override ExpressionNode Forward(EvalContext scope)
		{
			// The forward form ignores B and comes entirely from ForwardBuilder.
			return new ForwardBuilder().Forward(scope);
		}

		/// <summary>
		/// Transforms itself into the event computational expression of type `Event (CE a)`.
		/// </summary>
		public override ExpressionNode Apply(EvalContext scope)
		{
			// This returns a new node holding the scope and B evaluated in that scope; the current
			// instance is left unchanged.
			return new AdvanceBlock(scope, B.Evaluate(scope));
		}

		/// <summary>
		/// Resolves the shape of the result.
		/// </summary>
		private ActionShape ResolveShape(ActionShape shape)
		{
			// A non-scalar shape yields the nothing shape here, whereas the strict variant below
			// throws instead.
			if (ActionShape.IsScalar(shape)) {
				return ActionShape.BlockUnit;
			}
			return ComputationNothing.Shape;
		}

		/// <summary>
		/// Resolves the shape of the result, which must be scalar.
		/// </summary>
		private ActionShape ResolveScalarShape(ActionShape shape)
		{
			if (ActionShape.IsScalar(shape)) {
				return ActionShape.BlockUnit;
			}
			// The error is reported against B, because the shape comes from B's strict type.
			throw new CompilationError(B, "Expected a scalar expression");
		}

		/// <summary>
		/// Gets the result type.
		/// </summary>
		public override TypeRef GetValue()
		{
			return new TypeRef(ResolveShape(B.InferType().GetShape()));
		}

		/// <summary>
		/// Gets the scalar result type.
		/// </summary>
		public override TypeRef GetSequence()
		{
			return new TypeRef(ResolveScalarShape(B.InferStrictType().GetShape()));
		}

		/// <summary>
		/// Returns the script representation.
		/// </summary>
		public override string ToScript(string simulation)
		{
			// The doubled braces give literal braces in the output; B's script becomes the first
			// argument of Bind, and its result d is passed to AdvanceBlock.
			return string.Format("simulation.Bind({0}, function(d) {{\n  return simulation.Return (TranslationOptionModule.AdvanceBlock(d));\n}})", B.ToScript(simulation));
		}

		/// <summary>
		/// Creates the code expression holder.
		/// </summary>
		public override ValueExpression CreateHolder()
		{
			return new ExpressionHolder(this);
		}

		/// <summary>
		/// Creates the code expression holder with the specified arguments.
		/// </summary>
		public override ValueExpression CreateHolder(CodeExpression[] expressions)
		{
			return new ExpressionHolder(this, expressions);
		}

		/// <summary>
		/// Code generation adds no members or statements; the holder's code expression carries the
		/// whole output.
		/// </summary>
		public override void AddMembers(CodeTypeMemberCollection members, GenOptions options)
		{
		}

		public override void AddStatements(CodeStatementCollection statements, GenOptions options)
		{
		}

		public override void AddStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
		{
		}

		public override void AddPreamble(CodeStatementCollection statements, GenOptions options)
		{
		}

		public override void AddEpilogue(CodeStatementCollection statements, GenOptions options)
		{
		}

		/// <summary>
		/// Transforms itself into the static computational expression.
		/// </summary>
		public override Operand Reduce()
		{
			// Reduce collapses to an identity block only when a scope is present and static; in
			// every other case B is lifted.
			if (S == null || !S.IsStatic()) {
				return new BlockLift(B);
			} else {
				return new Blocks.IdentityBlock();
			}
		}

		/// <summary>
		/// Gets the string representation.
		/// </summary>
		public override string ToString()
		{
			return "Block.advance (" + B + ")";
		}

		/// <summary>
		/// Holds the code expression of the block.
		/// </summary>
		protected class ExpressionHolder: CountExpressionBase, ValueExpression
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ExpressionHolder"/> class.
			/// </summary>
			public ExpressionHolder(AdvanceBlock e)
			{
				// B's code builder must be an ArgumentExpression, or the cast throws while the
				// holder is being built.
				expr = (ArgumentExpression)e.B.CreateCodeBuilder();
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ExpressionHolder"/> class.
			/// </summary>
			public ExpressionHolder(AdvanceBlock e, CodeExpression[] expressions)
			{
				expr = (ArgumentExpression)e.B.CreateCodeBuilder(expressions);
			}

			/// <summary>
			/// Returns an expression.
			/// </summary>
			public virtual CodeExpression ToCodeExpression()
			{
				return Conv.EvalE(expr.ExprS());
			}
		}
	}
}
