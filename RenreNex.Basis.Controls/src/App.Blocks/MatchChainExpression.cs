namespace App.Blocks
{
	using Core = global::Core;
	using System;
	using System.CodeDom;

	using global::ModelGraph;
	using CodeDomAdapters;
	using CacheMetricExpressions;
	using App.CodeGeneration;
	using CacheHoldingMetrics;

	/// <summary>
	/// Represents a match chain.
	/// </summary>
	public class MatchChainExpression : ComputeNodeBase
	{
		#region Fields

		private readonly DataUnit scope;
		private readonly Expression operand;

		#endregion

		#region Compilable Fragment

		/// <summary>
		/// The compilable fragment.
		/// </summary>
		protected class MatchChainBuilder : ISubtractOperator, Core.ICodeGenerator
		{
			private global::CacheMetricExpressions.INegateOperator Operand;
			/// <summary>
			/// Initializes a new instance of the Fragment.
			/// </summary>
			public MatchChainBuilder (MatchChainExpression owner, SimulationCodeTypes codeTypes)
			{
				// Unlike the LinkChain nodes, this builder keeps the operand's generated
				// expression, not the scope. The cast throws InvalidCastException if that
				// expression is not an INegateOperator.
				this.Operand = (INegateOperator) owner.operand.CreateExpression (codeTypes);
			}

			/// <summary>
			/// Initializes a new instance of the Fragment.
			/// </summary>
			public MatchChainBuilder (MatchChainExpression owner, SimulationCodeTypes codeTypes, CodeExpression[] arguments)
			{
				// The same cast rule applies to the indexed expression built from arguments.
				this.Operand = (INegateOperator) owner.operand.CreateIndexedExpression (codeTypes, arguments);
			}

			/// <summary>
			/// Return the expression that builds the match transact delegate.
			/// </summary>
			public virtual CodeExpression Render (SimulationCodeTypes codeTypes)
			{
				// The match transact delegate is built from the operand captured at construction.
				return CacheHoldingMetrics.MatchTransactDelegateBuilder.BuildMatchTransactDelegate (codeTypes, this.Operand);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected MatchChainExpression (DataUnit scope, Expression operand)
		{
			this.scope = scope;
			this.operand = operand;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public MatchChainExpression (Expression operand)
		{
			this.scope = null;
			this.operand = operand;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Return a default instance.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			return new ExpressionBuilder().Append (unit);
		}

		/// <summary>
		/// Clone the expression with substitution.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			// Operand and scope are rebound to the same unit. A rebound node always has a non-null
			// scope for WrapOperand to inspect.
			return new MatchChainExpression (unit, this.operand.Gradient (unit));
		}

		// simplify the type
		private TypeMask SimplifyType (TypeMask type)
		{
			// Inner-clock typing never throws here. A non-dynamic operand maps to
			// CounterDefaults.Error.
			if (TypeMask.IsDynamic (type)) {
				return TypeMask.TaggedOptional;
			} else {
				return CounterDefaults.Error;
			}
		}

		// check the type
		private TypeMask CheckType (TypeMask type)
		{
			// Run typing accepts the same dynamic operands as SimplifyType, but rejects the rest
			// with InvalidTermException.
			if (TypeMask.IsDynamic (type)) {
				return TypeMask.TaggedOptional;
			} else {
				throw new InvalidTermException (this.operand, "Expected the match chain entity");
			}
		}

		/// <summary>
		/// Return the expression type for inner clock.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			return new Marker (this.SimplifyType (this.operand.Simplify ().Options ()));
		}

		/// <summary>
		/// Return the expression type for simulation run.
		/// </summary>
		public override Marker ToReference ()
		{
			return new Marker (this.CheckType (this.operand.Normalize ().Options ()));
		}

		/// <summary>
		/// Substitute the expression without typechecking.
		/// </summary>
		public override string Translate (string name)
		{
			// Unlike the LinkChain nodes, the block is wrapped in simulation.Return before being
			// handed back from the bound function.
			return String.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return simulation.Return (TranslationOptionModule.MatchChainBlock(r));\n" +
				"}})",
				this.operand.Describe (name));
		}

		/// <summary>
		/// Return the fragment.
		/// </summary>
		public override Core.ICodeGenerator CreateExpression (SimulationCodeTypes codeTypes)
		{
			return new MatchChainBuilder (this, codeTypes);
		}

		/// <summary>
		/// Return the fragment.
		/// </summary>
		public override Core.ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] arguments)
		{
			return new MatchChainBuilder (this, codeTypes, arguments);
		}

		/// <summary>
		/// Add the necessary definitions.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection members, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Add the necessary statements.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Add the necessary statements.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options, int index)
		{
		}

		/// <summary>
		/// Add the necessary initialization statements.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Add the necessary finalization statements.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Partially evaluate the expression.
		/// </summary>
		public override Expression GetStatements ()
		{
			// A null scope counts as not an init unit and also gets the wrapper. Only a rebound
			// node whose scope is an init unit gets IdentityBlock, which drops the operand.
			if (this.scope == null || !this.scope.IsInitUnit ()) {
				return new App.Evaluation.ReverseComputation (this.operand);
			} else {
				return new App.Facility.IdentityBlock ();
			}
		}

		/// <summary>
		/// Show the expression for debugging purposes.
		/// </summary>
		public override String ToString ()
		{
			return "Block.matchChain(" + this.operand + ")";
		}

		#endregion
	}
}
