/*
 * Produces the Ref.changed signal for a reference operand. Type queries accept only reference
 * shapes and give Signal. The script form binds the inner script and calls
 * ReferenceComputationChangedBlockExpression. The code builder casts the inner builder to
 * d.ReferenceExpression and hands it to D.ReferenceChangedCode. Both translation paths assert that
 * the unit is in a transaction space.
 */
using System.CodeDom;

namespace App.Expressions
{
	/// <summary>
	/// Represents a signal that notifies about changing the reference.
	/// </summary>
	/// <remarks>
	/// Ref.changed (expr).
	/// </remarks>
	public class ReferenceChanged : global::Expressions.ComputedExpression
	{
		private global::ExpressionTree.Operand inner;
		
		public ReferenceChanged(global::ExpressionTree.Operand inner)
		{
			this.inner = inner;
		}
		
		#pragma warning disable 1591
		public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext unit)
		{
			// Trace.Assert only reports when TRACE is defined. The Translate path then replaces
			// the whole call with a rewritten F.NoopExpression, leaving inner out.
			System.Diagnostics.Trace.Assert(unit.Space().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new global::F.NoopExpression().Rewrite(unit);
		}
		
		public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext unit)
		{
			System.Diagnostics.Trace.Assert(unit.Space().IsTransactSpace(), "unit.Space.IsTransactSpace");
			// The direct path keeps the signal and only translates its operand.
			return new ReferenceChanged(inner.TranslateDirect(unit));
		}
		
		/// <summary>
		/// Lenient query: a non-reference operand yields TypeRef.None instead of an error.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResultKind()
		{
			if (global::ExpressionSemantics.ActionShape.IsReference(inner.ResultKind().Shape()))
			{
				return new global::ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.Signal);
			}
			return global::ExpressionSemantics.TypeRef.None;
		}
		
		/// <summary>
		/// Strict query: throws a CompilationError pointing at inner when its shape is not a
		/// reference.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef RequireKind()
		{
			if (global::ExpressionSemantics.ActionShape.IsReference(inner.RequireKind().Shape()))
			{
				return new global::ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.Signal);
			}
			throw new global::ExpressionCompilation.CompilationError(inner, "Expected the reference entity");
		}
		
		public override string ToScript(string s)
		{
			// The \n inside the format string places the returned function body on its own line in
			// the emitted script. Doubled braces stand for literal braces.
			return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationChangedBlockExpression (r));\n}})", inner.ToScript(s));
		}
		
		public override global::CodeExpressions.ValueExpression CreateCodeExpression()
		{
			return new ReferenceChanged.ReferenceChangedCodeBuilder(this);
		}
		
		public override global::CodeExpressions.ValueExpression CreateCodeExpression(CodeExpression[] e)
		{
			return new ReferenceChanged.ReferenceChangedCodeBuilder(this, e);
		}
		#pragma warning restore 1591
		
		public override string ToString()
		{
			return "Ref.changed(" + inner + ")";
		}
		
		/// <summary>
		/// Builds the code of the reference change signal.
		/// </summary>
		protected class ReferenceChangedCodeBuilder : global::d.IEmptySignal, global::CodeExpressions.ValueExpression
		{
			private global::d.ReferenceExpression reference;
			
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ReferenceChangedCodeBuilder(ReferenceChanged owner)
			{
				// The cast runs at construction, so an inner builder that is not a
				// d.ReferenceExpression fails with InvalidCastException before BuildExpression is
				// ever called.
				this.reference = (global::d.ReferenceExpression)owner.inner.CreateCodeExpression();
			}
			
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ReferenceChangedCodeBuilder(ReferenceChanged owner, CodeExpression[] args)
			{
				this.reference = (global::d.ReferenceExpression)owner.inner.CreateCodeExpression(args);
			}
			
			#pragma warning disable 1591
			public virtual CodeExpression BuildExpression()
			{
				return global::D.ReferenceChangedCode.Build(this.reference);
			}
			#pragma warning restore 1591
		}
	}
}
