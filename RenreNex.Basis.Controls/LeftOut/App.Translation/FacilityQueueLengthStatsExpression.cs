using System;
using System.CodeDom;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using F;
using Translation;
using StreamAndUnlinkExpressions;
using TypedExpressions;
using Blocks;
using App.Evaluation;

namespace App.Translation
{
	/// <summary>
	/// Represents the queueLengthStats dynamics.
	/// </summary>
	public class FacilityQueueLengthStatsExpression : ComputationBase
	{
		/// <summary>
		/// Neither field changes after construction; Specialize yields a new expression with the
		/// context and the translated entity.
		/// </summary>
		private readonly EvalContext fContext;
		private readonly Operand fEntity;

		/// <summary>
		/// Creates a new queueLengthStats dynamics that will return the statistics.
		/// @param entity
		/// </summary>
		protected FacilityQueueLengthStatsExpression (EvalContext context, Operand entity)
		{
			fContext = context;
			fEntity = entity;
		}

		/// <summary>
		/// Creates a new queueLengthStats dynamics that will return the statistics.
		/// @param entity
		/// </summary>
		public FacilityQueueLengthStatsExpression (Operand entity)
		{
			// Without a context the emitters and the builder receive null; Specialize supplies one
			// on a new instance.
			fContext = null;
			fEntity = entity;
		}

		/// <summary>
		/// Compute an expression for this expression within the specified context.
		/// </summary>
		public override ExpressionNode Generate (EvalContext context)
		{
			// Compiling never reads the entity: the value is always built by
			// IntTimingStatsAddBlock from EmptyTimingStats and the integer constant 0.
			return new TranslationExpression (
				new IntTimingStatsAddBlock (
					new EmptyTimingStats (),
					new IntConstantExpression (0)))
				.Compile (context);
		}

		/// <summary>
		/// Specialize this expression within the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained (EvalContext context)
		{
			return new FacilityQueueLengthStatsExpression (context, fEntity.TranslateDirect (context));
		}

		/// <summary>
		/// Return the reference type of this expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity ()
		{
			// A non-facility result kind gives TypeRef.Nothing here; only the required check below
			// turns that into a CompilationError.
			if (ActionShape.IsFacilityType (fEntity.ResultKind ().Resolve ())) {
				return new TypeRef (ActionShape.FacilityQueueLengthStats);
			} else {
				return TypeRef.Nothing;
			}
		}

		/// <summary>
		/// Return the required reference type of this expression.
		/// </summary>
		public override TypeRef ResolveSourceEntity ()
		{
			if (ActionShape.IsFacilityType (fEntity.RequireKind ().Resolve ())) {
				return new TypeRef (ActionShape.FacilityQueueLengthStats);
			} else {
				throw new CompilationError (fEntity, "Expected the facility entity");
			}
		}

		/// <summary>
		/// Generate JavaScript code.
		/// </summary>
		public override string BuildBindScript (string prefix)
		{
			// In the format string "{{" and "}}" produce single braces and {0} becomes the entity
			// script, so the callback body is the call to
			// FacilityQueueLengthStatsDynamicsExpression with r.
			return string.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.FacilityQueueLengthStatsDynamicsExpression (r);\n" +
				"}})",
				fEntity.ToScript (prefix));
		}

		/// <summary>
		/// Create the value binder.
		/// </summary>
		public override ValueExpression CreateExpression ()
		{
			return new QueueLengthStatsCodeBuilder (this);
		}

		/// <summary>
		/// Create the value binder with the transient arguments.
		/// </summary>
		public override ValueExpression CreateExpression (CodeExpression[] transientArgs)
		{
			return new QueueLengthStatsCodeBuilder (this, transientArgs);
		}

		/// <summary>
		/// Generate the static members within the class.
		/// </summary>
		public override void EmitTypeMembers (
			CodeTypeMemberCollection members,
			GenOptions options)
		{
			QueueLengthStatsCodeEmitter.EmitMembers (
				members, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the code within the specified activity.
		/// </summary>
		public override void EmitStatements (
			CodeStatementCollection statements,
			GenOptions options)
		{
			QueueLengthStatsCodeEmitter.EmitStatements (
				statements, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the code within the specified activity in which 
		/// it is expected that its return value will be assigned to a new transient variable.
		/// </summary>
		public override void EmitStatementsAt (
			CodeStatementCollection statements,
			GenOptions options,
			int varId)
		{
			// The transient variable id comes before the context and entity in this call only.
			QueueLengthStatsCodeEmitter.EmitStatementsAt (
				statements, options, varId, fContext, fEntity);
		}

		/// <summary>
		/// Generate the initialization code.
		/// </summary>
		public override void EmitDeclarations (
			CodeStatementCollection methodStmts,
			GenOptions options)
		{
			QueueLengthStatsCodeEmitter.EmitInitialization (
				methodStmts, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the cleanup code.
		/// </summary>
		public override void EmitPostStatements (
			CodeStatementCollection methodStmts,
			GenOptions options)
		{
			QueueLengthStatsCodeEmitter.EmitCleanup (
				methodStmts, options, fContext, fEntity);
		}

		/// <summary>
		/// Convert to the plain expression.
		/// </summary>
		public override Operand ResolveBlock ()
		{
			return new FacilityQueueLengthStatsOperand (fEntity);
		}

		public override string ToString ()
		{
			// With a null entity this yields "Facility.queueLengthStats()", since the
			// null-conditional call concatenates as empty.
			return "Facility.queueLengthStats(" + fEntity?.ToString () + ")";
		}

		/// <summary>
		/// Represents the code builder of the expression.
		/// </summary>
		protected class QueueLengthStatsCodeBuilder : CodeBuilderStatsBase, ValueExpression
		{
			private global::ExpressionSemantics.EvalContext fContext;
			/// <summary>
			/// Unlike the other facility builders, this one derives from CodeBuilderStatsBase
			/// rather than ArgumentExpression and declares only GetValueExpression itself; it
			/// copies just the context.
			/// </summary>
			public QueueLengthStatsCodeBuilder (FacilityQueueLengthStatsExpression expr)
			{
				this.fContext = expr.fContext;
			}

			public QueueLengthStatsCodeBuilder (FacilityQueueLengthStatsExpression expr, CodeExpression[] transientArgs)
			{
				this.fContext = expr.fContext;
			}

			/// <summary>
			/// Generate the value expression.
			/// </summary>
			public virtual CodeExpression GetValueExpression ()
			{
				return QueueLengthStatsCodeEmitter.GetValueExpression (this.fContext);
			}
		}
	}
}
