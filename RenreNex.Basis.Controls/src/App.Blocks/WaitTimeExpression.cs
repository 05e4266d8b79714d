namespace App.Blocks
{
	using Core = global::Core;
	using System;
	using System.CodeDom;

	using global::ModelGraph;
	using CodeDomAdapters;
	using CacheMetricExpressions;
	using App.CodeGeneration;

	/// <summary>
	/// Represents the link chain wait time.
	/// </summary>
	public class WaitTimeExpression : ComputeNodeBase
	{
		#region Fields

		/// <summary>
		/// Null unless the node was produced by Rebind. The generator hooks below receive it either
		/// way.
		/// </summary>
		private readonly DataUnit scope;
		private readonly Expression operand;

		#endregion

		#region Compilable Fragment

		/// <summary>
		/// The compilable fragment.
		/// </summary>
		protected class WaitTimeBuilder : IMultiplyOperator, Core.ICodeGenerator
		{
			private global::ModelGraph.DataUnit Scope;
			/// <summary>
			/// Initializes a new instance of the Fragment.
			/// </summary>
			public WaitTimeBuilder (WaitTimeExpression owner, SimulationCodeTypes codeTypes)
			{
				// Only the owner's scope is captured, and Render4 builds the delay value from it
				// alone.
				this.Scope = owner.scope;
			}

			/// <summary>
			/// Initializes a new instance of the Fragment.
			/// </summary>
			public WaitTimeBuilder (WaitTimeExpression owner, SimulationCodeTypes codeTypes, CodeExpression[] arguments)
			{
				this.Scope = owner.scope;
			}

			/// <summary>
			/// Return the expression that generates the delay value.
			/// </summary>
			public virtual CodeExpression Render4 (SimulationCodeTypes codeTypes)
			{
				return WaitTimeGenerator.GenerateDelayValue (codeTypes, this.Scope);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected WaitTimeExpression (DataUnit scope, Expression operand)
		{
			this.scope = scope;
			this.operand = operand;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public WaitTimeExpression (Expression operand)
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
			// The default is an empty computation and never depends on the operand.
			return new ComputeNodes.IExpressionEmitter (
				new App.Evaluation.EmptyComputation ())
				.Append (unit);
		}

		/// <summary>
		/// Clone the expression with substitution.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			// Scope and rebound operand both come from unit, so the two fields always describe the
			// same unit.
			return new WaitTimeExpression (unit, this.operand.Gradient (unit));
		}

		/// <summary>
		/// Return the expression type for inner clock.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// Inner-clock typing falls back to Marker.Tertiary for an operand that fails IsCached
			// after Simplify. GlobalNested marks acceptance.
			if (TypeMask.IsCached (this.operand.Simplify ().Options ())) {
				return new Marker (TypeMask.GlobalNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Return the expression type for simulation run.
		/// </summary>
		public override Marker ToReference ()
		{
			// Run typing applies the check after Normalize and throws InvalidTermException on
			// failure instead of falling back.
			if (TypeMask.IsCached (this.operand.Normalize ().Options ())) {
				return new Marker (TypeMask.GlobalNested);
			} else {
				throw new InvalidTermException (this.operand, "Expected the LinkChain entity");
			}
		}

		/// <summary>
		/// Substitute the expression without typechecking.
		/// </summary>
		public override string Translate (string name)
		{
			// Doubled braces emit literal braces from String.Format. Only {0}, the operand
			// described under name, is replaced.
			return String.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.LinkChainWaitTimeDynamicsExpression (r);\n" +
				"}})",
				this.operand.Describe (name));
		}

		/// <summary>
		/// Return the fragment.
		/// </summary>
		public override Core.ICodeGenerator CreateExpression (SimulationCodeTypes codeTypes)
		{
			return new WaitTimeBuilder (this, codeTypes);
		}

		/// <summary>
		/// Return the fragment.
		/// </summary>
		public override Core.ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] arguments)
		{
			return new WaitTimeBuilder (this, codeTypes, arguments);
		}

		/// <summary>
		/// Add the necessary definitions.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection members, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			WaitTimeGenerator.AddCounterMember (members, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary statements.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			WaitTimeGenerator.AddCounterStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary statements.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options, int index)
		{
			// The indexed overload differs only by forwarding index with the same scope and
			// operand.
			WaitTimeGenerator.AddIndexedCounterStatement (statements, codeTypes, options, index, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary initialization statements.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			WaitTimeGenerator.AddCounterReferenceStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary finalization statements.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			WaitTimeGenerator.AddCounterDirectStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Partially evaluate the expression.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new global::ModelExpressions.WaitTimeComputation (this.operand);
		}

		/// <summary>
		/// Show the expression for debugging purposes.
		/// </summary>
		public override String ToString ()
		{
			return "LinkChain.waitTime(" + this.operand + ")";
		}

		#endregion
	}
}
