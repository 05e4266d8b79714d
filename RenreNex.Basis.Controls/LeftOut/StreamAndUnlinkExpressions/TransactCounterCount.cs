/*
 * Builds a count expression over a transact counter entity for the translation pipeline. An
 * instance made from an operand alone carries no context. GenerateChained translates the operand
 * in a given context and returns a new instance that holds both, and the emit methods and
 * CountBuilder then pass that context and operand on to TransactCounterCountCode. Generate ignores
 * the operand and yields a time-bound integer zero. Entity resolution checks the operand's shape:
 * the target side reports NotDefined on a mismatch, while the source side throws a
 * CompilationError.
 */
using System;
using System.CodeDom;

namespace StreamAndUnlinkExpressions
{
	/// <summary>
	/// Counts the number of incoming transacts of a Transact Counter.
	/// </summary>
	public partial class TransactCounterCount : Translation.ComputationBase
	{
		/// <summary>
		/// Operand that names the transact counter. Every code helper receives it, and ToString
		/// prints it as the argument.
		/// </summary>
		private global::ExpressionTree.Operand countEntity;
		/// <summary>
		/// Context this instance is bound to. It is null for instances made through the public
		/// constructor until GenerateChained produces a bound copy.
		/// </summary>
		private global::ExpressionSemantics.EvalContext countUnit;
		/// <summary>
		/// Creates an extension.
		/// </summary>
		protected TransactCounterCount (ExpressionSemantics.EvalContext unit, ExpressionTree.Operand value)
		{
			// GenerateChained uses this constructor to pair an already translated operand with its
			// context.
			this.countUnit = unit;
			this.countEntity = value;
		}
		
		/// <summary>
		/// Creates an extension.
		/// </summary>
		public TransactCounterCount (ExpressionTree.Operand value)
		{
			// The public form is unbound, so emit calls on it hand a null context to the code
			// helpers.
			this.countUnit = null;
			this.countEntity = value;
		}
		
		public override ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
		{
			// The result does not depend on countEntity. Any counter produces the integer constant
			// 0, wrapped in TimeBound and resolved in the given context.
			return new TimeBound (new TypedExpressions.IntConstantExpression (0)).Resolve (unit);
		}
		
		public override ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
		{
			// The operand is translated first and then stored together with the same context, so
			// the returned copy is consistent with that context.
			return new TransactCounterCount (unit, countEntity.TranslateDirect (unit));
		}
		
		public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// Uses ResultKind, and a non-counter shape yields NotDefined rather than an error, so
			// callers can use this as a probe.
			if (ExpressionSemantics.ActionShape.IsTransactCounter (countEntity.ResultKind ().GetShape ())) {
				return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.BaseTransactCounterEntity);
			} else {
				return ExpressionSemantics.TypeRef.NotDefined;
			}
		}
		
		public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
		{
			// Uses RequireKind instead of ResultKind. A non-counter shape here is a compile error
			// attached to the operand itself.
			if (ExpressionSemantics.ActionShape.IsTransactCounter (countEntity.RequireKind ().GetShape ())) {
				return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.BaseTransactCounterEntity);
			} else {
				throw new ExpressionCompilation.CompilationError (countEntity, "Expected the TransactCounter entity");
			}
		}
		
		/// <summary>
		/// Write a code for the given directive name.
		/// </summary>
		public override string BuildBindScript (string directive)
		{
			// Doubled braces are literal braces for String.Format. {0} is the operand's script, so
			// an operand script "c1" gives simulation.Bind(c1, function(r) {...}).
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.TransactCounterCountDynamicsExpression (r);\n}})", countEntity.ToScript (directive));
		}
		
		public override CodeExpressions.ValueExpression CreateExpression ()
		{
			// The builder reads the bound context from this instance, so it should be created
			// after GenerateChained.
			return new CountBuilder (this);
		}
		
		public override CodeExpressions.ValueExpression CreateExpression (CodeExpression [] args)
		{
			return new CountBuilder (this, args);
		}
		
		/// <summary>
		/// Add some code that should be present at the level of the code outside of all members.
		/// </summary>
		public override void EmitTypeMembers (CodeTypeMemberCollection collection, ExpressionSemantics.GenOptions owner)
		{
			// Each emit hook forwards to the matching TransactCounterCountCode helper.
			// EmitDeclarations maps to AddInitialStatements and EmitPostStatements maps to
			// AddFinalStatements.
			Translation.TransactCounterCountCode.AddMembers (collection, owner, countUnit, countEntity);
		}
		
		public override void EmitStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterCountCode.AddStatements (collection, owner, countUnit, countEntity);
		}

		public override void EmitStatementsAt (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner, int experimentLevel)
		{
			// experimentLevel passes through unchanged and comes before the context and operand in
			// the helper's argument order.
			Translation.TransactCounterCountCode.AddStatementsAt (collection, owner, experimentLevel, countUnit, countEntity);
		}
		
		public override void EmitDeclarations (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterCountCode.AddInitialStatements (collection, owner, countUnit, countEntity);
		}
		
		public override void EmitPostStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
			Translation.TransactCounterCountCode.AddFinalStatements (collection, owner, countUnit, countEntity);
		}
		
		public override ExpressionTree.Operand ResolveBlock ()
		{
			// The block dispatcher receives only the operand, not the bound context.
			return new BlockExpressions.TransactCounterCountDispatcher (countEntity);
		}
		
		/// <summary>
		/// Return a source code that represents this object.
		/// </summary>
		public override string ToString ()
		{
			// The concatenation calls the operand's ToString.
			return "TransactCounter.count(" + countEntity + ")";
		}
		
		/// <summary>
		/// Exposes the bound context through ValueExpression. The value, assign and increment forms
		/// all come from the static helper.
		/// </summary>
		protected class CountBuilder : ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Copied once at construction, so the builder does not follow later rebinding of the
			/// outer instance.
			/// </summary>
			private global::ExpressionSemantics.EvalContext Owner;
			public CountBuilder (TransactCounterCount ext)
			{
				this.Owner = ext.countUnit;
			}
			
			public CountBuilder (TransactCounterCount ext, CodeExpression [] args)
			{
				this.Owner = ext.countUnit;
			}
			
			public virtual CodeExpression GetValueExpression ()
			{
				return Translation.TransactCounterCountCode.GetValueExpression (this.Owner);
			}
			
			public virtual CodeExpression GetAssignExpression ()
			{
				return Translation.TransactCounterCountCode.GetAssignExpression (this.Owner);
			}
			
			public virtual CodeExpression GetIncrementExpression ()
			{
				return Translation.TransactCounterCountCode.GetIncrementExpression (this.Owner);
			}
		}
	}
}
