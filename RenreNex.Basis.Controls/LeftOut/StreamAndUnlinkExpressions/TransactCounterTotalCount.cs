/*
 * Builds a total-count expression over a transact counter entity. An unbound instance holds only
 * the operand. GenerateChained translates it and returns a context-bound copy, whose context and
 * operand feed TransactCounterTotalCountCode through the emit hooks and TotalCountBuilder.
 * Generate yields a time-bound integer 0 regardless of the operand. Both entity checks accept only
 * a transact counter shape and resolve to BaseTransactCounterEntity, the same entity as the plain
 * count. The target check reports NotDefined on a mismatch, and the source check throws.
 */
using System;
using System.CodeDom;

namespace StreamAndUnlinkExpressions
{
	/// <summary>
	/// Counts the total number of incoming transacts of a Transact Counter.
	/// </summary>
	public partial class TransactCounterTotalCount : Translation.ComputationBase
	{
		/// <summary>
		/// Operand that names the counter. It goes to every helper and appears in ToString.
		/// </summary>
		private global::ExpressionTree.Operand totalEntity;
		/// <summary>
		/// Bound context. It stays null in instances built by the public constructor until
		/// GenerateChained makes a bound copy.
		/// </summary>
		private global::ExpressionSemantics.EvalContext totalUnit;
		/// <summary>
		/// Creates an extension.
		/// </summary>
		protected TransactCounterTotalCount (ExpressionSemantics.EvalContext unit, ExpressionTree.Operand value)
		{
			// GenerateChained uses this constructor to store a translated operand with its
			// context.
			this.totalUnit = unit;
			this.totalEntity = value;
		}
		
		/// <summary>
		/// Creates an extension.
		/// </summary>
		public TransactCounterTotalCount (ExpressionTree.Operand value)
		{
			// Unbound form, so emit hooks on such an instance pass null as the context.
			this.totalUnit = null;
			this.totalEntity = value;
		}
		
		public override ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
		{
			// An integer constant 0 in TimeBound, resolved in the given context. The operand is
			// not consulted.
			return new TimeBound (new TypedExpressions.IntConstantExpression (0)).Resolve (unit);
		}
		
		public override ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
		{
			// The operand is translated in the same context that the new copy is bound to.
			return new TransactCounterTotalCount (unit, totalEntity.TranslateDirect (unit));
		}
		
		public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// Resolves to BaseTransactCounterEntity, the same entity as the count form. Any other
			// shape reports NotDefined.
			if (ExpressionSemantics.ActionShape.IsTransactCounter (totalEntity.ResultKind ().GetShape ())) {
				return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.BaseTransactCounterEntity);
			} else {
				return ExpressionSemantics.TypeRef.NotDefined;
			}
		}
		
		public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
		{
			// RequireKind is used here, and any non-counter shape throws a CompilationError on the
			// operand.
			if (ExpressionSemantics.ActionShape.IsTransactCounter (totalEntity.RequireKind ().GetShape ())) {
				return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.BaseTransactCounterEntity);
			} else {
				throw new ExpressionCompilation.CompilationError (totalEntity, "Expected the TransactCounter entity");
			}
		}
		
		/// <summary>
		/// Write a code for the given directive name.
		/// </summary>
		public override string BuildBindScript (string directive)
		{
			// Doubled braces become literal braces. The operand's script for directive fills {0}.
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.TransactCounterTotalCountDynamicsExpression (r);\n}})", totalEntity.ToScript (directive));
		}
		
		public override CodeExpressions.ValueExpression CreateExpression ()
		{
			// The builder takes totalUnit from this instance, so it is null when the instance is
			// unbound.
			return new TotalCountBuilder (this);
		}
		
		public override CodeExpressions.ValueExpression CreateExpression (CodeExpression [] args)
		{
			return new TotalCountBuilder (this, args);
		}
		
		/// <summary>
		/// Add some code that should be present at the level of the code outside of all members.
		/// </summary>
		public override void EmitTypeMembers (CodeTypeMemberCollection collection, ExpressionSemantics.GenOptions owner)
		{
			// Every emit hook forwards to the TransactCounterTotalCountCode helper of the same
			// role. Declarations map to initial statements and post statements map to final
			// statements.
			Translation.TransactCounterTotalCountCode.AddMembers (collection, owner, totalUnit, totalEntity);
		}
		
		public override void EmitStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterTotalCountCode.AddStatements (collection, owner, totalUnit, totalEntity);
		}

		public override void EmitStatementsAt (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner, int experimentLevel)
		{
			// experimentLevel is placed before the context and operand in the helper call.
			Translation.TransactCounterTotalCountCode.AddStatementsAt (collection, owner, experimentLevel, totalUnit, totalEntity);
		}
		
		public override void EmitDeclarations (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterTotalCountCode.AddInitialStatements (collection, owner, totalUnit, totalEntity);
		}
		
		public override void EmitPostStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterTotalCountCode.AddFinalStatements (collection, owner, totalUnit, totalEntity);
		}
		
		public override ExpressionTree.Operand ResolveBlock ()
		{
			// The dispatcher gets the operand only.
			return new BlockExpressions.TransactCounterTotalCountDispatcher (totalEntity);
		}
		
		/// <summary>
		/// Return a source code that represents this object.
		/// </summary>
		public override string ToString ()
		{
			// Renders as the totalCount call around the operand's ToString.
			return "TransactCounter.totalCount(" + totalEntity + ")";
		}
		
		/// <summary>
		/// Gives the captured context ValueExpression behaviour. Value, assign and increment forms
		/// come from the total-count helper.
		/// </summary>
		protected class TotalCountBuilder : ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Copied from totalUnit when the builder is created.
			/// </summary>
			private global::ExpressionSemantics.EvalContext Owner;
			public TotalCountBuilder (TransactCounterTotalCount ext)
			{
				this.Owner = ext.totalUnit;
			}
			
			public TotalCountBuilder (TransactCounterTotalCount ext, CodeExpression [] args)
			{
				this.Owner = ext.totalUnit;
			}
			
			public virtual CodeExpression GetValueExpression ()
			{
				return Translation.TransactCounterTotalCountCode.GetValueExpression (this.Owner);
			}
			
			public virtual CodeExpression GetAssignExpression ()
			{
				return Translation.TransactCounterTotalCountCode.GetAssignExpression (this.Owner);
			}
			
			public virtual CodeExpression GetIncrementExpression ()
			{
				return Translation.TransactCounterTotalCountCode.GetIncrementExpression (this.Owner);
			}
		}
	}
}
