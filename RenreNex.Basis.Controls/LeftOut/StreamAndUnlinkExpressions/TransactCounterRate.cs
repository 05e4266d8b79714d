/*
 * Builds a rate expression over a transact counter entity. It follows the same pattern as the
 * count form but resolves to a different entity type and uses a floating-point default. An unbound
 * instance holds only the operand. GenerateChained translates the operand and returns a copy bound
 * to the context, and that copy supplies both to TransactCounterRateCode through the emit hooks
 * and RateBuilder. Generate returns a time-bound 0.0 regardless of the operand.
 */
using System;
using System.CodeDom;

namespace StreamAndUnlinkExpressions
{
	/// <summary>
	/// Counts the rate of incoming transacts of a Transact Counter.
	/// </summary>
	public partial class TransactCounterRate : Translation.ComputationBase
	{
		/// <summary>
		/// Operand that names the transact counter. It is forwarded to every code helper and shown
		/// in ToString.
		/// </summary>
		private global::ExpressionTree.Operand rateEntity;
		/// <summary>
		/// Bound context. It is null for instances from the public constructor until
		/// GenerateChained returns a bound copy.
		/// </summary>
		private global::ExpressionSemantics.EvalContext rateUnit;
		/// <summary>
		/// Creates an extension.
		/// </summary>
		protected TransactCounterRate (ExpressionSemantics.EvalContext unit, ExpressionTree.Operand value)
		{
			// GenerateChained uses this constructor to combine the translated operand with its
			// context.
			this.rateUnit = unit;
			this.rateEntity = value;
		}
		
		/// <summary>
		/// Creates an extension.
		/// </summary>
		public TransactCounterRate (ExpressionTree.Operand value)
		{
			// The public form is unbound, so emit calls on it pass a null context along.
			this.rateUnit = null;
			this.rateEntity = value;
		}
		
		public override ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
		{
			// A double 0.0, not an integer 0, because a rate is fractional. It is wrapped in
			// TimeBound and resolved in the given context.
			return new TimeBound (new DoubleConstant (0.0)).Resolve (unit);
		}
		
		public override ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
		{
			// Translates the operand in the context, then binds the copy to that same context.
			return new TransactCounterRate (unit, rateEntity.TranslateDirect (unit));
		}
		
		public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// The matching entity here is BaseTransactCounterRateEntity, unlike the count forms. A
			// non-counter shape yields NotDefined.
			if (ExpressionSemantics.ActionShape.IsTransactCounter (rateEntity.ResultKind ().GetShape ())) {
				return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.BaseTransactCounterRateEntity);
			} else {
				return ExpressionSemantics.TypeRef.NotDefined;
			}
		}
		
		public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
		{
			// Uses RequireKind, and a non-counter operand becomes a compile error attached to that
			// operand.
			if (ExpressionSemantics.ActionShape.IsTransactCounter (rateEntity.RequireKind ().GetShape ())) {
				return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.BaseTransactCounterRateEntity);
			} else {
				throw new ExpressionCompilation.CompilationError (rateEntity, "Expected the TransactCounter entity");
			}
		}
		
		/// <summary>
		/// Write a code for the given directive name.
		/// </summary>
		public override string BuildBindScript (string directive)
		{
			// The escaped braces survive String.Format as literal braces. {0} is replaced by the
			// operand's script for the given directive.
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.TransactCounterRateDynamicsExpression (r);\n}})", rateEntity.ToScript (directive));
		}
		
		public override CodeExpressions.ValueExpression CreateExpression ()
		{
			// RateBuilder reads rateUnit, so builders made before chaining hold a null context.
			return new RateBuilder (this);
		}
		
		public override CodeExpressions.ValueExpression CreateExpression (CodeExpression [] args)
		{
			return new RateBuilder (this, args);
		}
		
		/// <summary>
		/// Add some code that should be present at the level of the code outside of all members.
		/// </summary>
		public override void EmitTypeMembers (CodeTypeMemberCollection collection, ExpressionSemantics.GenOptions owner)
		{
			// Each emit hook delegates to the TransactCounterRateCode helper of the same role,
			// with the same context and operand.
			Translation.TransactCounterRateCode.AddMembers (collection, owner, rateUnit, rateEntity);
		}
		
		public override void EmitStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterRateCode.AddStatements (collection, owner, rateUnit, rateEntity);
		}

		public override void EmitStatementsAt (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner, int experimentLevel)
		{
			// The experiment level is passed before the context and operand.
			Translation.TransactCounterRateCode.AddStatementsAt (collection, owner, experimentLevel, rateUnit, rateEntity);
		}
		
		public override void EmitDeclarations (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterRateCode.AddInitialStatements (collection, owner, rateUnit, rateEntity);
		}
		
		public override void EmitPostStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterRateCode.AddFinalStatements (collection, owner, rateUnit, rateEntity);
		}
		
		public override ExpressionTree.Operand ResolveBlock ()
		{
			// The dispatcher is built from the operand alone.
			return new BlockExpressions.TransactCounterRateDispatcher (rateEntity);
		}
		
		/// <summary>
		/// Return a source code that represents this object.
		/// </summary>
		public override string ToString ()
		{
			// Prints the operand's ToString inside the rate call syntax.
			return "TransactCounter.rate(" + rateEntity + ")";
		}
		
		/// <summary>
		/// Adapts the captured context to ValueExpression. Each accessor delegates to the static
		/// rate helper.
		/// </summary>
		protected class RateBuilder : ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Captured at construction from rateUnit.
			/// </summary>
			private global::ExpressionSemantics.EvalContext Owner;
			public RateBuilder (TransactCounterRate ext)
			{
				this.Owner = ext.rateUnit;
			}
			
			public RateBuilder (TransactCounterRate ext, CodeExpression [] args)
			{
				this.Owner = ext.rateUnit;
			}
			
			public virtual CodeExpression GetValueExpression ()
			{
				return Translation.TransactCounterRateCode.GetValueExpression (this.Owner);
			}
			
			public virtual CodeExpression GetAssignExpression ()
			{
				return Translation.TransactCounterRateCode.GetAssignExpression (this.Owner);
			}
			
			public virtual CodeExpression GetIncrementExpression ()
			{
				return Translation.TransactCounterRateCode.GetIncrementExpression (this.Owner);
			}
		}
	}
}
