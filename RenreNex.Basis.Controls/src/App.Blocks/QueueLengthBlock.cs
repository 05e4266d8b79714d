/*
 * Models the queue length of a link chain as a term that checks its type, turns into script text,
 * and emits .NET code. The type checks test whether the operand's options are cached. Prepend
 * builds a copy bound to a unit, and that scope is then passed with the operand to every
 * QueueCountGenerator emit phase. The code writer keeps only the scope, so what it renders depends
 * on how this term was bound.
 */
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
	/// Represents the queue length of a link chain, kept in a state field of the model.
	/// </summary>
	public class QueueLengthBlock : ComputeNodeBase
	{
		/// <summary>
		/// Null for a term made by the public constructor until Prepend builds a bound copy through
		/// the protected constructor.
		/// </summary>
		private readonly DataUnit scope;
		private readonly Expression operand;

		/// <summary>
		/// The compilable fragment.
		/// </summary>
		protected class QueueLengthCodeWriter : IRoundOperator, Core.ICodeGenerator
		{
			private readonly DataUnit scope;

			/// <summary>
			/// Only the scope is copied, so writers from CreateExpression and
			/// CreateIndexedExpression render identical code.
			/// </summary>
			public QueueLengthCodeWriter (QueueLengthBlock owner)
			{
				this.scope = owner.scope;
			}

			/// <summary>
			/// All three renderings pass the stored scope to QueueCountGenerator unchanged, even
			/// when it is null.
			/// </summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes codeTypes)
			{
				return QueueCountGenerator.GenerateDelayValue (codeTypes, this.scope);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes codeTypes)
			{
				return QueueCountGenerator.GetCounterValueExpression (codeTypes, this.scope);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes codeTypes)
			{
				return QueueCountGenerator.GetCounterTypeExpression (codeTypes, this.scope);
			}
		}

		protected QueueLengthBlock (DataUnit scope, Expression operand)
		{
			this.scope = scope;
			this.operand = operand;
		}

		public QueueLengthBlock (Expression operand)
		{
			this.scope = null;
			this.operand = operand;
		}

		/// <summary>
		/// Return a default instance: the queue is empty.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			return new ComputeNodes.IExpressionEmitter (new App.FunctionTerms.ConstantReturn (0)).Append (unit);
		}

		public override CodeGenerator Prepend (DataUnit unit)
		{
			// The operand's gradient is taken in the same unit as the copy, so both refer to one
			// scope.
			return new QueueLengthBlock (unit, this.operand.Gradient (unit));
		}

		public override Marker ToDescriptor ()
		{
			// This lenient check tests the Simplify form, and a non-cached operand yields
			// Marker.Tertiary rather than an error.
			if (TypeMask.IsCached (this.operand.Simplify ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			} else {
				return Marker.Tertiary;
			}
		}

		public override Marker ToReference ()
		{
			// This strict check normalizes the operand and throws, naming the operand, unless its
			// options are cached.
			if (TypeMask.IsCached (this.operand.Normalize ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			} else {
				throw new InvalidTermException (this.operand, "Expected the LinkChain entity");
			}
		}

		public override string Translate (string name)
		{
			// Doubled braces are literal braces for String.Format, and only {0} is replaced with
			// the operand described under name. The script result is not wrapped in
			// simulation.Return.
			return String.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.LinkChainQueueLengthDynamicsExpression (r);\n" +
				"}})",
				this.operand.Describe (name));
		}

		public override Core.ICodeGenerator CreateExpression (SimulationCodeTypes codeTypes)
		{
			return new QueueLengthCodeWriter (this);
		}

		public override Core.ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] arguments)
		{
			// The arguments are ignored, which is why indexed and plain rendering match.
			return new QueueLengthCodeWriter (this);
		}

		public override void EmitMember (CodeTypeMemberCollection members, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountGenerator.AddCounterMember (members, codeTypes, options, this.scope, this.operand);
		}

		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountGenerator.AddCounterStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options, int index)
		{
			// Here the index comes before the scope and operand.
			QueueCountGenerator.AddIndexedCounterStatement (statements, codeTypes, options, index, this.scope, this.operand);
		}

		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			// Initialization emits a reference statement, while finalization emits a direct
			// statement from the same scope and operand.
			QueueCountGenerator.AddCounterReferenceStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountGenerator.AddCounterDirectStatement (statements, codeTypes, options, this.scope, this.operand);
		}

		public override Expression GetStatements ()
		{
			// The function form carries only the operand, so the scope binding is dropped.
			return new App.Evaluation.SwishComputation (this.operand);
		}

		public override String ToString ()
		{
			// For example, an operand printing as c gives "LinkChain.queueLength(c)", and a null
			// operand prints as empty text.
			return "LinkChain.queueLength(" + this.operand + ")";
		}
	}
}
