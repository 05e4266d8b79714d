/*
 * Exposes an operand's transact counter as a computation. Status checks accept only operands whose
 * shape is a counter, references wrap the operand's own reference handle, and the block emits no
 * code of its own. GenerateChained translates the operand into a unit and stores that unit, which
 * ResolveBlock later uses to choose between a CountPlan and an IdentityBlock.
 */
namespace App.Translation
{
	/// <summary>
	/// Represents the block counter.
	/// </summary>
	public partial class CountBlock: global::Translation.ComputationBase
	{
		/// <summary>
		/// The counted operand; after GenerateChained it is the operand already translated into
		/// that unit.
		/// </summary>
		private global::ExpressionTree.Operand operand;
		/// <summary>
		/// Null for blocks made with the public constructor; ResolveBlock treats null like a unit
		/// that is not counting.
		/// </summary>
		private global::ExpressionSemantics.EvalContext unit;
		/// <summary>
		/// Represents the operation.
		/// </summary>
		protected class CountReference: d.CountExpressionBase, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			public CountReference (CountBlock block)
			{
				// The explicit cast throws InvalidCastException if the operand's reference is not
				// a d.ExpressionHandle.
				this.Handle = (d.ExpressionHandle)block.operand.CreateReference ();
			}

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			public CountReference (CountBlock block, System.CodeDom.CodeExpression[] indices) 
			{
				this.Handle = (d.ExpressionHandle)block.operand.CreateIndexedReference (indices);
			}

			/// <summary>
			/// Create a target expression.
			/// </summary>
			public virtual System.CodeDom.CodeExpression GetCountExpression ()
			{
				return global::c.CountEmitter.CreateExpression (this.Handle);
			}
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected CountBlock (ExpressionSemantics.EvalContext unit, ExpressionTree.Operand operand)
		{
			this.unit = unit;
			this.operand = operand;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public CountBlock (ExpressionTree.Operand operand)
		{
			this.unit = null;
			this.operand = operand;
		}

		public override ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
		{
			// Ignores this block and its operand entirely; the result comes from a new
			// ForwardBuilder.
			return new global::BlockComputations.ForwardBuilder ().Generate (unit);
		}

		public override ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
		{
			return new CountBlock (unit, this.operand.Translate (unit));
		}

		private ExpressionSemantics.ActionShape ProbeCounter (ExpressionSemantics.ActionShape shape)
		{
			// A non-counter shape yields ComputationNothing.Instance, so probing does not fail.
			if (ExpressionSemantics.ActionShape.IsCounter (shape))
				return ExpressionSemantics.ActionShape.Counter;
			else
				return ExpressionTree.ComputationNothing.Instance;
		}

		private ExpressionSemantics.ActionShape RequireCounter (ExpressionSemantics.ActionShape shape)
		{
			// A non-counter shape raises CompilationError attached to the operand.
			if (ExpressionSemantics.ActionShape.IsCounter (shape))
				return ExpressionSemantics.ActionShape.Counter;
			else
				throw new ExpressionCompilation.CompilationError (this.operand, "Expected the transact counter");
		}

		public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			return new ExpressionSemantics.TypeRef (this.ProbeCounter (this.operand.Probe ().Shape ()));
		}

		public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
		{
			return new ExpressionSemantics.TypeRef (this.RequireCounter (this.operand.Require ().Shape ()));
		}

		public override string BuildBindScript (string scope)
		{
			// The doubled braces are format escapes. For an operand script "x" the output is
			// simulation.Bind(x, function(c) { ... TranslationOptionModule.CountBlock(c) ... }).
			return string.Format ("simulation.Bind({0}, function(c) {{\n  return simulation.Return (TranslationOptionModule.CountBlock(c));\n}})", this.operand.ToScript (scope));
		}

		public override CodeExpressions.ValueExpression CreateExpression ()
		{
			return new CountBlock.CountReference (this);
		}

		public override CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] indices)
		{
			return new CountBlock.CountReference (this, indices);
		}

		/// <summary>
		/// All emit hooks are empty, so the value comes only from CountReference.
		/// </summary>
		public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options) 
		{
		}

		public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options) 
		{
		}

		public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index) 
		{
		}

		public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options) 
		{
		}

		public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options) 
		{
		}

		/// <summary>
		/// Represents the corresponding constructing expression type.
		/// </summary>
		public override ExpressionTree.Operand ResolveBlock ()
		{
			// Returns CountPlan when there is no unit or the unit is not counting, and
			// IdentityBlock otherwise.
			if (this.unit == null || !this.unit.IsCounting ())
				return new F.CountPlan (this.operand);
			else
				return new global::Blocks.IdentityBlock ();
		}

		public override string ToString ()
		{
			// A null operand concatenates as empty, giving "Block.count()".
			return "Block.count(" + operand + ")";
		}
	}
}
