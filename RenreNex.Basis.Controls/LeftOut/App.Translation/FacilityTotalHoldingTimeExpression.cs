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
	/// Represents a Facility.totalHoldingTime function.
	/// </summary>
	public class FacilityTotalHoldingTimeExpression : ComputationBase
	{
		/// <summary>
		/// Both fields are fixed at construction; Specialize creates a separate instance rather
		/// than assigning the context here.
		/// </summary>
		private readonly EvalContext fContext;
		private readonly Operand fEntity;

		/// <summary>
		/// Creates a new Facility.totalHoldingTime function.
		/// @param entity
		/// </summary>
		protected FacilityTotalHoldingTimeExpression (EvalContext context, Operand entity)
		{
			fContext = context;
			fEntity = entity;
		}

		/// <summary>
		/// Creates a new Facility.totalHoldingTime function.
		/// @param entity
		/// </summary>
		public FacilityTotalHoldingTimeExpression (Operand entity)
		{
			// The context starts null here, and the emitters and the builders get that null unless
			// they are reached through the copy that Specialize returns.
			fContext = null;
			fEntity = entity;
		}

		/// <summary>
		/// Compute an expression for this expression within the specified context.
		/// </summary>
		public override ExpressionNode Generate (EvalContext context)
		{
			// Compile never evaluates the entity and always gives the double 0.0, so every
			// facility reports a total holding time of zero here.
			return new TranslationExpression (new DoubleConstant (0.0))
				.Compile (context);
		}

		/// <summary>
		/// Specialize this expression within the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained (EvalContext context)
		{
			return new FacilityTotalHoldingTimeExpression (context, fEntity.TranslateDirect (context));
		}

		/// <summary>
		/// Return the reference type of this expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity ()
		{
			// TypeRef.Nothing signals a non-facility result kind without failing;
			// GetRequiredRequirement applies the same test to RequireKind and throws
			// CompilationError.
			if (ActionShape.IsFacilityType (fEntity.ResultKind ().Resolve ())) {
				return new TypeRef (ActionShape.FacilityTotalHoldingTime);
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
				return new TypeRef (ActionShape.FacilityTotalHoldingTime);
			} else {
				throw new CompilationError (fEntity, "Expected the facility entity");
			}
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		public override string BuildBindScript (string prefix)
		{
			// The doubled braces are escapes that string.Format turns into single braces, and only
			// {0} is filled, with the entity script; for an entity script "f" the text begins
			// "simulation.Bind(f, function(r) {".
			return string.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.FacilityTotalHoldingTimeDynamicsExpression (r);\n" +
				"}})",
				fEntity.ToScript (prefix));
		}

		/// <summary>
		/// Create the value binder.
		/// </summary>
		public override ValueExpression CreateExpression ()
		{
			return new TotalHoldingTimeCodeBuilder (this);
		}

		/// <summary>
		/// Create the value binder with the transient arguments.
		/// </summary>
		public override ValueExpression CreateExpression (CodeExpression[] transientArgs)
		{
			return new TotalHoldingTimeCodeBuilder (this, transientArgs);
		}

		/// <summary>
		/// Generate the static members within the class.
		/// </summary>
		public override void EmitTypeMembers (
			CodeTypeMemberCollection members,
			GenOptions options)
		{
			TotalHoldingTimeCodeEmitter.EmitMembers (
				members, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the code within the specified activity.
		/// </summary>
		public override void EmitStatements (
			CodeStatementCollection statements,
			GenOptions options)
		{
			TotalHoldingTimeCodeEmitter.EmitStatements (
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
			// Here varId is passed ahead of the context and entity, unlike every other emitter
			// call in this class.
			TotalHoldingTimeCodeEmitter.EmitStatementsAt (
				statements, options, varId, fContext, fEntity);
		}

		/// <summary>
		/// Generate the initialization code.
		/// </summary>
		public override void EmitDeclarations (
			CodeStatementCollection methodStmts,
			GenOptions options)
		{
			TotalHoldingTimeCodeEmitter.EmitInitialization (
				methodStmts, options, fContext, fEntity);
		}

		/// <summary>
		/// Generate the cleanup code.
		/// </summary>
		public override void EmitPostStatements (
			CodeStatementCollection methodStmts,
			GenOptions options)
		{
			TotalHoldingTimeCodeEmitter.EmitCleanup (
				methodStmts, options, fContext, fEntity);
		}

		/// <summary>
		/// Convert to the plain expression.
		/// </summary>
		public override Operand ResolveBlock ()
		{
			return new FacilityTotalHoldingTimeOperand (fEntity);
		}

		public override string ToString ()
		{
			// Concatenating the null from the null-conditional call adds nothing, so a null entity
			// prints as "Facility.totalHoldingTime()".
			return "Facility.totalHoldingTime(" + fEntity?.ToString () + ")";
		}

		/// <summary>
		/// Represents the code builder of the expression.
		/// </summary>
		protected class TotalHoldingTimeCodeBuilder : ArgumentExpression, ValueExpression
		{
			private global::ExpressionSemantics.EvalContext fContext;
			public TotalHoldingTimeCodeBuilder (FacilityTotalHoldingTimeExpression expr)
			{
				// Only the context reaches the builder, so a builder made from an unspecialized
				// expression holds null.
				this.fContext = expr.fContext;
			}

			public TotalHoldingTimeCodeBuilder (FacilityTotalHoldingTimeExpression expr, CodeExpression[] transientArgs)
			{
				this.fContext = expr.fContext;
			}

			/// <summary>
			/// Generate the value expression.
			/// </summary>
			public virtual CodeExpression GetValueExpression ()
			{
				return TotalHoldingTimeCodeEmitter.GetValueExpression (this.fContext);
			}

			/// <summary>
			/// Generate the setter expression.
			/// </summary>
			public virtual CodeExpression GetSetterExpression ()
			{
				return TotalHoldingTimeCodeEmitter.GetSetterExpression (this.fContext);
			}

			/// <summary>
			/// Generate the reset expression.
			/// </summary>
			public virtual CodeExpression GetResetExpression ()
			{
				return TotalHoldingTimeCodeEmitter.GetResetExpression (this.fContext);
			}
		}
	}
}
