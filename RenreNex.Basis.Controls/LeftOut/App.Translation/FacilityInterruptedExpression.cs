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
using Blocks;

namespace App.Translation
{
	/// <summary>
	/// Represents a Facility.isInterrupted function.
	/// </summary>
	public class FacilityInterruptedExpression : ComputationBase
	{
		/// <summary>
		/// Both fields are readonly, so specializing never changes this instance; Specialize
		/// returns a new one that holds the context and the translated entity.
		/// </summary>
		private readonly EvalContext fContext;
		private readonly Operand fEntity;

		/// <summary>
		/// Creates a new Facility.isInterrupted function.
		/// @param entity
		/// </summary>
		protected FacilityInterruptedExpression (EvalContext context, Operand entity)
		{
			fContext = context;
			fEntity = entity;
		}

		/// <summary>
		/// Creates a new Facility.isInterrupted function.
		/// @param entity
		/// </summary>
		public FacilityInterruptedExpression (Operand entity)
		{
			// The public constructor leaves the context null, so the emitters and the binders
			// built from this instance receive null until Specialize has produced the copy with a
			// context.
			fContext = null;
			fEntity = entity;
		}

		/// <summary>
		/// Compute an expression for this expression within the specified context.
		/// </summary>
		public override ExpressionNode Generate (EvalContext context)
		{
			// Compile ignores the entity and always yields the constant false, so every facility
			// reports no interruption here.
			return new TranslationExpression (new BoolVal (false))
				.Compile (context);
		}

		/// <summary>
		/// Specialize this expression within the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained (EvalContext context)
		{
			return new FacilityInterruptedExpression (context, fEntity.TranslateDirect (context));
		}

		/// <summary>
		/// Return the reference type of this expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity ()
		{
			// A non-facility argument yields TypeRef.Nothing here rather than an error;
			// GetRequiredRequirement below checks RequireKind instead and throws.
			if (ActionShape.IsFacilityType (fEntity.ResultKind ().Resolve ())) {
				return new TypeRef (ActionShape.FacilityInterrupted);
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
				return new TypeRef (ActionShape.FacilityInterrupted);
			} else {
				throw new CompilationError (fEntity, "Expected the facility entity");
			}
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		public override string BuildBindScript (string prefix)
		{
			// Doubled braces come out of string.Format as single braces, and only {0} is replaced
			// by the entity script; for an entity script "f" the text begins "simulation.Bind(f,
			// function(r) {".
			return string.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.FacilityInterruptedDynamicsExpression (r);\n" +
				"}})",
				fEntity.ToScript (prefix));
		}

		/// <summary>
		/// Create the value binder.
		/// </summary>
		public override ValueExpression CreateExpression ()
		{
			return new InterruptedCodeBuilder (this);
		}

		/// <summary>
		/// Create the value binder with the transient arguments.
		/// </summary>
		public override ValueExpression CreateExpression (CodeExpression[] transientArgs)
		{
			return new InterruptedCodeBuilder (this, transientArgs);
		}

		/// <summary>
		/// Generate the static members within the class.
		/// </summary>
		public override void EmitTypeMembers (
			CodeTypeMemberCollection members,
			GenOptions options)
		{
			InterruptedCodeEmitter.EmitMembers (
				members, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the code within the specified activity.
		/// </summary>
		public override void EmitStatements (
			CodeStatementCollection statements,
			GenOptions options)
		{
			InterruptedCodeEmitter.EmitStatements (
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
			// Unlike the other emitter calls, this one takes varId before the context and entity;
			// it names the new transient variable that receives the value.
			InterruptedCodeEmitter.EmitStatementsAt (
				statements, options, varId, fContext, fEntity);
		}

		/// <summary>
		/// Generate the initialization code.
		/// </summary>
		public override void EmitDeclarations (
			CodeStatementCollection methodStmts,
			GenOptions options)
		{
			InterruptedCodeEmitter.EmitInitialization (
				methodStmts, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the cleanup code.
		/// </summary>
		public override void EmitPostStatements (
			CodeStatementCollection methodStmts,
			GenOptions options)
		{
			InterruptedCodeEmitter.EmitCleanup (
				methodStmts, options, fContext, fEntity);
		}

		/// <summary>
		/// Convert to the plain expression.
		/// </summary>
		public override Operand ResolveBlock ()
		{
			return new FacilityInterruptedOperand (fEntity);
		}

		public override string ToString ()
		{
			// The null-conditional keeps a null entity from throwing, and concatenating null adds
			// nothing, so the text is then "Facility.isInterrupted()".
			return "Facility.isInterrupted(" + fEntity?.ToString () + ")";
		}

		/// <summary>
		/// Represents the code builder of the expression.
		/// </summary>
		protected class InterruptedCodeBuilder : ArgumentExpression, ValueExpression
		{
			private global::ExpressionSemantics.EvalContext fContext;
			public InterruptedCodeBuilder (FacilityInterruptedExpression expr)
			{
				// The builder copies only the context, so one created before Specialize carries
				// null.
				this.fContext = expr.fContext;
			}

			public InterruptedCodeBuilder (FacilityInterruptedExpression expr, CodeExpression[] transientArgs)
			{
				this.fContext = expr.fContext;
			}

			/// <summary>
			/// Generate the value expression.
			/// </summary>
			public virtual CodeExpression GetValueExpression ()
			{
				return InterruptedCodeEmitter.GetValueExpression (this.fContext);
			}

			/// <summary>
			/// Generate the setter expression.
			/// </summary>
			public virtual CodeExpression GetSetterExpression ()
			{
				return InterruptedCodeEmitter.GetSetterExpression (this.fContext);
			}

			/// <summary>
			/// Generate the reset expression.
			/// </summary>
			public virtual CodeExpression GetResetExpression ()
			{
				return InterruptedCodeEmitter.GetResetExpression (this.fContext);
			}
		}
	}
}
