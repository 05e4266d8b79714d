using System.CodeDom;

using App.Queueing;
using CodeModel;
using Compilation;
using Core;
using Operands;

namespace TypedExpressions
{
	/// <summary>
	/// The unit represents the inline if clause: if ... then ... else ...
	/// </summary>
	public class InlineIfExpression : TypedExpression
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public InlineIfExpression (Operand arg1, Operand arg2, Operand arg3)
		{
			// Arg1 is the condition, Arg2 the then-branch and Arg3 the else-branch.
			Arg1 = arg1;
			Arg2 = arg2;
			Arg3 = arg3;
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// All three parts are translated into the same context, in order: condition,
			// then-branch, else-branch.
			return new InlineIfExpression (Arg1.Translate (specs), Arg2.Translate (specs), Arg3.Translate (specs));
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			return new InlineIfExpression (Arg1.TranslateDirect (specs), Arg2.TranslateDirect (specs), Arg3.TranslateDirect (specs));
		}

		/// <summary>
		/// Check returns Untyped for a non-scalar part instead of throwing. Check1 applies the same
		/// rules but throws at the offending part, so the two must stay in step.
		/// </summary>
		private ActionShape Check (ActionShape a, ActionShape b, ActionShape c)
		{
			if (!ActionShape.IsScalar (a))
				return ComputationNothing.Untyped;

			// The start shape depends only on the condition: Vector if it is a vector, otherwise
			// Matrix. It is then widened by each branch in turn.
			ActionShape r = ActionShape.IsVector (a) ? ActionShape.Vector : ActionShape.Matrix;

			// The assignment runs before the test, so the else-branch is combined with the shape
			// already widened by the then-branch.
			if (!ActionShape.IsScalar ((r = r.Maximum (b))))
				return ComputationNothing.Untyped;

			if (!ActionShape.IsScalar ((r = r.Maximum (c))))
				return ComputationNothing.Untyped;

			return r;
		}

		private ActionShape Check1 (ActionShape a, ActionShape b, ActionShape c)
		{
			if (!ActionShape.IsScalar (a))
				throw new CompilationError (Arg1, "Expected a scalar expression");

			ActionShape r = ActionShape.IsVector (a) ? ActionShape.Vector : ActionShape.Matrix;

			if (!ActionShape.IsScalar ((r = r.Maximum (b))))
				throw new CompilationError (Arg2, "Expected a scalar expression");

			if (!ActionShape.IsScalar ((r = r.Maximum (c))))
				throw new CompilationError (Arg3, "Expected a scalar expression");

			return r;
		}

		/// <summary>
		/// Gets the result dimensionality.
		/// </summary>
		public override TypeRef ResultKind ()
		{
			return new TypeRef (Check (Arg1.ResultKind ().GetShape (), Arg2.ResultKind ().GetShape (), Arg3.ResultKind ().GetShape ()));
		}

		/// <summary>
		/// Gets the arguments dimensionality.
		/// </summary>
		public override TypeRef RequireKind ()
		{
			return new TypeRef (Check1 (Arg1.RequireKind ().GetShape (), Arg2.RequireKind ().GetShape (), Arg3.RequireKind ().GetShape ()));
		}

		/// <summary>
		/// Generate the expression for the specified life cycle monad.
		/// </summary>
		public override string ToScript (string monad)
		{
			// Doubled braces escape string.Format. Only the condition is bound. Both branch
			// scripts are placed in t and f before IfThenElse picks one.
			return string.Format ("simulation.Bind({0}, function(c) {{\n" +
			"  var t = {1};\n" +
			"  var f = {2};\n" +
			"  return TranslationOptionModule.IfThenElse(c, t, f);\n" +
			"}})", Arg1.ToScript (monad), Arg2.ToScript (monad), Arg3.ToScript (monad));
		}

		/// <summary>
		/// Return a code expression to invoke the entity.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression ()
		{
			return new InlineIfValue (this);
		}

		/// <summary>
		/// Return a code expression to invoke the entity with the specified arguments.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression (CodeExpression[] args)
		{
			return new InlineIfValue (this, args);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString ()
		{
			return "inline if " + Arg1 + " then " + Arg2 + " else " + Arg3;
		}

		/// <summary>
		/// A conditional expression.
		/// </summary>
		protected class InlineIfValue : ArgumentExpression, ValueExpression
		{
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public InlineIfValue (InlineIfExpression unit) : this (unit, null)
			{
			}

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public InlineIfValue (InlineIfExpression unit, CodeExpression[] args)
			{
				Unit = unit;
				Args = args;
			}

			/// <summary>
			/// Every access calls CreateCodeExpression again, so each use builds a fresh code
			/// expression. With null Args the parameterless overload is used.
			/// </summary>
			private ArgumentExpression Arg1 {
				get {
					return (ArgumentExpression)((null == Args) ? Unit.Arg1.CreateCodeExpression () : Unit.Arg1.CreateCodeExpression (Args));
				}
			}

			private ArgumentExpression Arg2 {
				get {
					return (ArgumentExpression)((null == Args) ? Unit.Arg2.CreateCodeExpression () : Unit.Arg2.CreateCodeExpression (Args));
				}
			}

			private ArgumentExpression Arg3 {
				get {
					return (ArgumentExpression)((null == Args) ? Unit.Arg3.CreateCodeExpression () : Unit.Arg3.CreateCodeExpression (Args));
				}
			}

			/// <summary>
			/// Get the code expression.
			/// </summary>
			public virtual CodeExpression ToCodeExpression ()
			{
				// The condition is always taken as a reference expression, whichever form the
				// branches take.
				CodeExpression c = Arg1.ToReferenceExpression ();
				CodeExpression t = Arg2.ToCodeExpression ();
				CodeExpression f = Arg3.ToCodeExpression ();

				string sc = CodeDomUtils.GenerateCode (c);
				string st = CodeDomUtils.GenerateCode (t);
				string sf = CodeDomUtils.GenerateCode (f);

				// Each part is rendered to source text and wrapped in parentheses, so precedence
				// inside a part cannot leak out. For example, "x > 0", "1" and "2" give "((x > 0)
				// ? (1) : (2))".
				return new CodeSnippetExpression ("((" + sc + ") ? (" + st + ") : (" + sf + "))");
			}

			/// <summary>
			/// Get the primitive code expression.
			/// </summary>
			public virtual CodeExpression ToPrimitiveExpression ()
			{
				CodeExpression c = Arg1.ToReferenceExpression ();
				CodeExpression t = Arg2.ToPrimitiveExpression ();
				CodeExpression f = Arg3.ToPrimitiveExpression ();

				string sc = CodeDomUtils.GenerateCode (c);
				string st = CodeDomUtils.GenerateCode (t);
				string sf = CodeDomUtils.GenerateCode (f);

				return new CodeSnippetExpression ("((" + sc + ") ? (" + st + ") : (" + sf + "))");
			}

			/// <summary>
			/// Get the reference code expression.
			/// </summary>
			public virtual CodeExpression ToReferenceExpression ()
			{
				CodeExpression c = Arg1.ToReferenceExpression ();
				CodeExpression t = Arg2.ToReferenceExpression ();
				CodeExpression f = Arg3.ToReferenceExpression ();

				string sc = CodeDomUtils.GenerateCode (c);
				string st = CodeDomUtils.GenerateCode (t);
				string sf = CodeDomUtils.GenerateCode (f);

				return new CodeSnippetExpression ("((" + sc + ") ? (" + st + ") : (" + sf + "))");
			}

			InlineIfExpression Unit;
			CodeExpression[] Args;
		}

		Operand Arg1;
		Operand Arg2;
		Operand Arg3;
	}
}
