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
	/// Represents the queue length statistics built from the link chains.
	/// </summary>
	public class MetaLinkWrapper : ComputeNodeBase
	{
		#region Fields

		/// <summary>
		/// Stays null until Rebind supplies a unit, because the public constructor leaves it unset.
		/// Generator calls made on an unbound node therefore receive a null scope.
		/// </summary>
		private readonly DataUnit scope;
		private readonly Expression operand;

		#endregion

		#region Compilable Fragment

		/// <summary>
		/// The compilable fragment.
		/// </summary>
		protected class ExpressionBuilder : IRangeNode, Core.ICodeGenerator
		{
			private global::ModelGraph.DataUnit Scope;
			/// <summary>
			/// Initializes a new instance of the Fragment.
			/// </summary>
			public ExpressionBuilder (MetaLinkWrapper owner, SimulationCodeTypes codeTypes)
			{
				// The fragment keeps only the owner's scope, and ToCodeExpression builds its
				// result from that scope alone.
				this.Scope = owner.scope;
			}

			/// <summary>
			/// Initializes a new instance of the Fragment.
			/// </summary>
			public ExpressionBuilder (MetaLinkWrapper owner, SimulationCodeTypes codeTypes, CodeExpression[] arguments)
			{
				this.Scope = owner.scope;
			}

			/// <summary>
			/// Return the expression that creates a queue length statistics.
			/// </summary>
			public virtual CodeExpression GetPointerExpression (SimulationCodeTypes codeTypes)
			{
				return QueueCountStatsGenerator.GenerateDelayValue (codeTypes, this.Scope);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected MetaLinkWrapper (DataUnit scope, Expression operand)
		{
			this.scope = scope;
			this.operand = operand;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public MetaLinkWrapper (Expression operand)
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
			// The default value never looks at the operand. It is a choice between empty
			// statistics and the constant 0.
			return new ComputeNodes.IExpressionEmitter (
				new App.Facility.ChoiceExpression (
					new App.Evaluation.EmptyValueTerm (),
					new App.FunctionTerms.ConstantReturn (0)))
				.Append (unit);
		}

		/// <summary>
		/// Clone the expression with substitution.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			// The operand is rewritten through Gradient with the same unit, so the clone's scope
			// and operand both come from that one unit.
			return new MetaLinkWrapper (unit, this.operand.Gradient (unit));
		}

		/// <summary>
		/// Return the expression type for inner clock.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// Inner-clock typing is lenient. An operand that fails IsCached after Simplify yields
			// Marker.Tertiary instead of an exception.
			if (TypeMask.IsCached (this.operand.Simplify ().Options ())) {
				return new Marker (TypeMask.LazyNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Return the expression type for simulation run.
		/// </summary>
		public override Marker ToReference ()
		{
			// Run typing is strict. After Normalize the operand must pass IsCached, otherwise the
			// term is rejected with InvalidTermException.
			if (TypeMask.IsCached (this.operand.Normalize ().Options ())) {
				return new Marker (TypeMask.LazyNested);
			} else {
				throw new InvalidTermException (this.operand, "Expected the LinkChain entity");
			}
		}

		/// <summary>
		/// Substitute the expression without typechecking.
		/// </summary>
		public override string Translate (string name)
		{
			// Doubled braces come out as literal braces from String.Format, and only {0} is
			// substituted. For example, if Describe returns "q", the text begins
			// "simulation.Bind(q, function(r) {".
			return String.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.LinkChainQueueLengthStatsDynamicsExpression (r);\n" +
				"}})",
				this.operand.Describe (name));
		}

		/// <summary>
		/// Return the fragment.
		/// </summary>
		public override Core.ICodeGenerator CreateExpression (SimulationCodeTypes codeTypes)
		{
			return new ExpressionBuilder (this, codeTypes);
		}

		/// <summary>
		/// Return the fragment.
		/// </summary>
		public override Core.ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] arguments)
		{
			return new ExpressionBuilder (this, codeTypes, arguments);
		}

		/// <summary>
		/// Add the necessary definitions.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection members, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			// Every generator hook passes this same scope and operand pair. Keep both fields in
			// step when changing either one.
			QueueCountStatsGenerator.AddCounterMember (members, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary statements.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountStatsGenerator.AddCounterStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary statements.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options, int index)
		{
			// The indexed overload passes index ahead of scope and operand.
			QueueCountStatsGenerator.AddIndexedCounterStatement (statements, codeTypes, options, index, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary initialization statements.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountStatsGenerator.AddCounterReferenceStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Add the necessary finalization statements.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountStatsGenerator.AddCounterDirectStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		/// <summary>
		/// Partially evaluate the expression.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new App.Streams.QueueLengthStatsRouter (this.operand);
		}

		/// <summary>
		/// Show the expression for debugging purposes.
		/// </summary>
		public override String ToString ()
		{
			return "LinkChain.queueLengthStats(" + this.operand + ")";
		}

		#endregion
	}
}
