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
using Translation;
using StreamAndUnlinkExpressions;
using TypedExpressions;
using Blocks;

namespace App.Translation
{
	/// <summary>
	/// Represents a Facility.queueLength function.
	/// </summary>
	public class FacilityQueueLengthExpression : ComputationBase
	{
		/// <summary>
		/// Readonly fields: Specialize builds a fresh instance holding the context and the
		/// translated entity instead of changing this one.
		/// </summary>
		private readonly EvalContext fContext;
		private readonly Operand fEntity;

		/// <summary>
		/// Creates a new Facility.queueLength function.
		/// @param entity
		/// </summary>
		protected FacilityQueueLengthExpression (EvalContext context, Operand entity)
		{
			fContext = context;
			fEntity = entity;
		}

		/// <summary>
		/// Creates a new Facility.queueLength function.
		/// @param entity
		/// </summary>
		public FacilityQueueLengthExpression (Operand entity)
		{
			// With the public constructor the context stays null; only the copy made by Specialize
			// has one to pass to QueueLengthCodeEmitter and to the builders.
			fContext = null;
			fEntity = entity;
		}

		/// <summary>
		/// Compute an expression for this expression within the specified context.
		/// </summary>
		public override ExpressionNode Generate (EvalContext context)
		{
			// The entity is not consulted when compiling; the result is always the integer
			// constant 0, an empty queue.
			return new TranslationExpression (new IntConstantExpression (0))
				.Compile (context);
		}

		/// <summary>
		/// Specialize this expression within the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained (EvalContext context)
		{
			return new FacilityQueueLengthExpression (context, fEntity.TranslateDirect (context));
		}

		/// <summary>
		/// Return the reference type of this expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity ()
		{
			// TryGetRequirement checks ResultKind and answers TypeRef.Nothing for a non-facility,
			// while GetRequiredRequirement checks RequireKind and raises CompilationError.
			if (ActionShape.IsFacilityType (fEntity.ResultKind ().Resolve ())) {
				return new TypeRef (ActionShape.FacilityQueueLength);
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
				return new TypeRef (ActionShape.FacilityQueueLength);
			} else {
				throw new CompilationError (fEntity, "Expected the facility entity");
			}
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		public override string BuildBindScript (string prefix)
		{
			// The double braces survive string.Format as single braces; the entity's script text
			// fills {0} and becomes the first argument of Bind, with r as the callback parameter.
			return string.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.FacilityQueueLengthDynamicsExpression (r);\n" +
				"}})",
				fEntity.ToScript (prefix));
		}

		/// <summary>
		/// Create the value binder.
		/// </summary>
		public override ValueExpression CreateExpression ()
		{
			return new QueueLengthCodeBuilder (this);
		}

		/// <summary>
		/// Create the value binder with the transient arguments.
		/// </summary>
		public override ValueExpression CreateExpression (CodeExpression[] transientArgs)
		{
			return new QueueLengthCodeBuilder (this, transientArgs);
		}

		/// <summary>
		/// Generate the static members within the class.
		/// </summary>
		public override void EmitTypeMembers (
			CodeTypeMemberCollection members,
			GenOptions options)
		{
			QueueLengthCodeEmitter.EmitMembers (
				members, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the code within the specified activity.
		/// </summary>
		public override void EmitStatements (
			CodeStatementCollection statements,
			GenOptions options)
		{
			QueueLengthCodeEmitter.EmitStatements (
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
			// varId precedes the context and entity here, in contrast to the other
			// QueueLengthCodeEmitter calls.
			QueueLengthCodeEmitter.EmitStatementsAt (
				statements, options, varId, fContext, fEntity);
		}

		/// <summary>
		/// Generate the initialization code.
		/// </summary>
		public override void EmitDeclarations (
			CodeStatementCollection methodStmts,
			GenOptions options)
		{
			QueueLengthCodeEmitter.EmitInitialization (
				methodStmts, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the cleanup code.
		/// </summary>
		public override void EmitPostStatements (
			CodeStatementCollection methodStmts,
			GenOptions options)
		{
			QueueLengthCodeEmitter.EmitCleanup (
				methodStmts, options, fContext, fEntity);
		}

		/// <summary>
		/// Convert to the plain expression.
		/// </summary>
		public override Operand ResolveBlock ()
		{
			return new FacilityQueueLengthOperand (fEntity);
		}

		public override string ToString ()
		{
			// A null entity prints as "Facility.queueLength()" because the null-conditional result
			// concatenates as an empty string.
			return "Facility.queueLength(" + fEntity?.ToString () + ")";
		}

		/// <summary>
		/// Represents the code builder of the expression.
		/// </summary>
		protected class QueueLengthCodeBuilder : ArgumentExpression, ValueExpression
		{
			private global::ExpressionSemantics.EvalContext fContext;
			public QueueLengthCodeBuilder (FacilityQueueLengthExpression expr)
			{
				// Only the context is copied into the builder; the three getters pass nothing else
				// to the emitter.
				this.fContext = expr.fContext;
			}

			public QueueLengthCodeBuilder (FacilityQueueLengthExpression expr, CodeExpression[] transientArgs)
			{
				this.fContext = expr.fContext;
			}

			/// <summary>
			/// Generate the value expression.
			/// </summary>
			public virtual CodeExpression GetValueExpression ()
			{
				return QueueLengthCodeEmitter.GetValueExpression (this.fContext);
			}

			/// <summary>
			/// Generate the setter expression.
			/// </summary>
			public virtual CodeExpression GetSetterExpression ()
			{
				return QueueLengthCodeEmitter.GetSetterExpression (this.fContext);
			}

			/// <summary>
			/// Generate the reset expression.
			/// </summary>
			public virtual CodeExpression GetResetExpression ()
			{
				return QueueLengthCodeEmitter.GetResetExpression (this.fContext);
			}
		}
	}
}
