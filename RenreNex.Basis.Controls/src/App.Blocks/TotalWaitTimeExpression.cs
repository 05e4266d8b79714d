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
	/// Represents the link chain wait time statistics.
	/// </summary>
	public class TotalWaitTimeExpression : ComputeNodeBase
	{
		#region Fields

		/// <summary>
		/// Null for nodes built by the public constructor. Only Rebind sets it, through the
		/// protected constructor.
		/// </summary>
		private readonly DataUnit scope;
		private readonly Expression operand;

		#endregion

		#region Compilable Fragment

		/// <summary>
		/// The compilable fragment.
		/// </summary>
		protected class TotalWaitTimeBuilder : IRoundOperator, Core.ICodeGenerator
		{
			private global::ModelGraph.DataUnit Scope;
			/// <summary>
			/// Initializes a new instance of the Fragment.
			/// </summary>
			public TotalWaitTimeBuilder (TotalWaitTimeExpression owner, SimulationCodeTypes codeTypes)
			{
				// The fragment copies only the owner's scope. All three render methods build their
				// expressions from that scope.
				this.Scope = owner.scope;
			}

			/// <summary>
			/// Initializes a new instance of the Fragment.
			/// </summary>
			public TotalWaitTimeBuilder (TotalWaitTimeExpression owner, SimulationCodeTypes codeTypes, CodeExpression[] arguments)
			{
				this.Scope = owner.scope;
			}

			/// <summary>
			/// Return the expression that generates the delay value.
			/// </summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes codeTypes)
			{
				return TotalWaitTimeGenerator.GenerateDelayValue (codeTypes, this.Scope);
			}

			/// <summary>
			/// Return the expression that returns the counter value.
			/// </summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes codeTypes)
			{
				// The counter value and counter type are produced separately from the delay value,
				// each from the same scope.
				return TotalWaitTimeGenerator.GetCounterValueExpression (codeTypes, this.Scope);
			}

			/// <summary>
			/// Return the expression that returns the counter type.
			/// </summary>
			public virtual CodeExpression RenderAlt (SimulationCodeTypes codeTypes)
			{
				return TotalWaitTimeGenerator.GetCounterTypeExpression (codeTypes, this.Scope);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected TotalWaitTimeExpression (DataUnit scope, Expression operand)
		{
			this.scope = scope;
			this.operand = operand;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public TotalWaitTimeExpression (Expression operand)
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
			// The default is the double constant 0.0 and does not depend on the operand.
			return new ComputeNodes.IExpressionEmitter (
				new ComputeNodes.DoubleValueTerm (0d))
				.Append (unit);
		}

		/// <summary>
		/// Clone the expression with substitution.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			// Gradient and the new scope use the same unit, so a rebound node never mixes the
			// scope of one unit with an operand from another.
			return new TotalWaitTimeExpression (unit, this.operand.Gradient (unit));
		}

		/// <summary>
		/// Return the expression type for inner clock.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// When the check after Simplify fails, the result falls back to Marker.Tertiary rather
			// than throwing. OptionalNested marks an accepted operand.
			if (TypeMask.IsCached (this.operand.Simplify ().Options ())) {
				return new Marker (TypeMask.OptionalNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Return the expression type for simulation run.
		/// </summary>
		public override Marker ToReference ()
		{
			// The same IsCached check is applied after Normalize, but a failure here aborts with
			// InvalidTermException.
			if (TypeMask.IsCached (this.operand.Normalize ().Options ())) {
				return new Marker (TypeMask.OptionalNested);
			} else {
				throw new InvalidTermException (this.operand, "Expected the LinkChain entity");
			}
		}

		/// <summary>
		/// Substitute the expression without typechecking.
		/// </summary>
		public override string Translate (string name)
		{
			// Literal braces are written doubled because of String.Format. The operand's
			// description under name fills {0}.
			return String.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.LinkChainTotalWaitTimeDynamicsExpression (r);\n" +
				"}})",
				this.operand.Describe (name));
		}

		/// <summary>
		/// Return the fragment.
		/// </summary>
		public override Core.ICodeGenerator CreateExpression (SimulationCodeTypes codeTypes)
		{
			return new TotalWaitTimeBuilder (this, codeTypes);
		}

		/// <summary>
		/// Return the fragment.
		/// </summary>
		public override Core.ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] arguments)
		{
			return new TotalWaitTimeBuilder (this, codeTypes, arguments);
		}

		/// <summary>
		/// Add the necessary definitions.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection members, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			TotalWaitTimeGenerator.AddCounterMember (members, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary statements.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			TotalWaitTimeGenerator.AddCounterStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary statements.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options, int index)
		{
			// The indexed form forwards index to the generator together with the same scope and
			// operand as the plain form.
			TotalWaitTimeGenerator.AddIndexedCounterStatement (statements, codeTypes, options, index, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary initialization statements.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			TotalWaitTimeGenerator.AddCounterReferenceStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary finalization statements.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			TotalWaitTimeGenerator.AddCounterDirectStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Partially evaluate the expression.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new global::ModelExpressions.TotalWaitTimeComputation (this.operand);
		}

		/// <summary>
		/// Show the expression for debugging purposes.
		/// </summary>
		public override String ToString ()
		{
			return "LinkChain.totalWaitTime(" + this.operand + ")";
		}

		#endregion
	}
}
