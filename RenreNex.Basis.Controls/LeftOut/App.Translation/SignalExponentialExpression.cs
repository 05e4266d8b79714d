using System;
using System.Linq;
using System.CodeDom;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using c;
using d;
using ExpressionCompilation;
using F;
using Translation;

namespace App.Translation
{
	/// <summary>
	/// Represents the "Signal.exponential" computation of producing the signal of exponentially distributed values.
	/// </summary>
	public class SignalExponentialExpression: ComputationBase
	{
		/// <summary>
		/// Null when built through the public constructor. Rebuild is the only path that sets it,
		/// and GetReplacement checks it.
		/// </summary>
		private EvalContext evalContext;
		private Operand value;

		/// <summary>
		/// Create a new instance of the class by the specified context and value (parameter).
		/// </summary>
		protected SignalExponentialExpression (EvalContext evalContext, Operand value)
		{
			this.evalContext = evalContext;
			this.value = value;
		}

		/// <summary>
		/// Create a new instance of the class by the specified value (parameter).
		/// </summary>
		public SignalExponentialExpression (Operand value)
		{
			this.evalContext = null;
			this.value = value;
		}

		/// <summary>
		/// Reduces the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext from)
		{
			// The argument is discarded here. The result is an empty signal placed in the given
			// context.
			return new EmptySignal().CopyIntoSpace(from);
		}

		/// <summary>
		/// Rebuilds the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext t)
		{
			// The context is kept so that GetReplacement can tell an init context from others.
			return new SignalExponentialExpression(t, value.TranslateDirect(t));
		}

		private ActionShape InferShape(ActionShape shape)
		{
			// A static argument gives a static signal. Anything else falls back to the nothing
			// shape instead of an error; InferStrictShape throws for the same input.
			if (ActionShape.IsStatic (shape))
				return ActionShape.StaticSignal;
			else
				return ComputationNothing.Shape;
		}

		private ActionShape InferStrictShape(ActionShape shape)
		{
			if (ActionShape.IsStatic (shape))
				return ActionShape.StaticSignal;
			else
				throw new CompilationError(value, "Expected the argument to be a scalar expression");
		}
			
		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef(InferShape(value.ResultKind().GetShape()));
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef(InferStrictShape(value.RequireKind().GetShape()));
		}
			
		/// <summary>Generate a source code.</summary>
		public override string BuildBindScript(string varName)
		{
			// Braces are doubled for String.Format, and the emitted callback body spans two lines.
			return String.Format("simulation.Bind({0}, function(mu) {{\n  return simulation.Return (TranslationOptionModule.ExponentialSignal(mu));\n}})", 
									value.ToScript(varName));
		}
			
		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression()
		{
			return new SignalExponentialCodeProvider(this);
		}

		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression(CodeExpression[] refs)
		{
			return new SignalExponentialCodeProvider(this, refs);
		}
			
		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitTypeMembers(CodeTypeMemberCollection context, GenOptions state)
		{}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitStatements(CodeStatementCollection context, GenOptions state)
		{}
	
		/// <summary>Generate statements by the specified descriptor and the entity index.</summary>
		public override void EmitStatementsAt(CodeStatementCollection context, GenOptions state, int index)
		{}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitDeclarations(CodeStatementCollection context, GenOptions state)
		{}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitPostStatements(CodeStatementCollection context, GenOptions state)
		{}
		
		/// <summary>Returns the expression that replaces this one.</summary>
		public override Operand ResolveBlock()
		{
			// A null context is treated like a non-init one. Both produce the real signal node;
			// only an init context gives an empty signal value.
			if (evalContext == null || !evalContext.IsInit()) {
				return new ExponentialSignalNode(value);
			} else {
				return new EmptySignalValue ();
			}
		}

		/// <summary>Returns a textual representation of the expression.</summary>
		public override string ToString()
		{
			return "Signal.exponential(" + value + ")";
		}

		/// <summary>Represents a target descriptor.</summary>
		protected class SignalExponentialCodeProvider: IEmptySignal, ValueExpression
		{
			private ArgumentExpression argument;

			/// <summary>Create a target descriptor.</summary>
			public SignalExponentialCodeProvider(SignalExponentialExpression target)
			{
				// The argument's code expression must implement ArgumentExpression, or the cast
				// throws InvalidCastException.
				this.argument = (ArgumentExpression)target.value.CreateCodeExpression();
			}

			/// <summary>Create a target descriptor.</summary>
			public SignalExponentialCodeProvider(SignalExponentialExpression target, CodeExpression[] refs)
			{
				this.argument = (ArgumentExpression)target.value.CreateCodeExpression(refs);
			}

			/// <summary>Generate the signal value expression.</summary>
			public virtual CodeExpression GetValueExpression()
			{
				// The signal is built from the argument's descriptor alone. All Emit methods of
				// the outer class are empty.
				return SignalUtils.ReifyAsSignal(argument);
			}
		}
	}
}
