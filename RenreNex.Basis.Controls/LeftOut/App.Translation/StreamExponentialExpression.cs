using System;
using System.Linq;
using System.IO;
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
	/// Represents the "Stream.exponential" computation of producing the stream of exponentially distributed values.
	/// </summary>
	public class StreamExponentialExpression: ComputationBase
	{
		/// <summary>
		/// Null when built through the public constructor. Only Rebuild sets it, for the check in
		/// GetReplacement.
		/// </summary>
		private EvalContext evalContext;
		private Operand value;

		/// <summary>
		/// Create a new instance of the class by the specified context and value (parameter).
		/// </summary>
		protected StreamExponentialExpression (EvalContext evalContext, Operand value)
		{
			this.evalContext = evalContext;
			this.value = value;
		}

		/// <summary>
		/// Create a new instance of the class by the specified value (parameter).
		/// </summary>
		public StreamExponentialExpression (Operand value)
		{
			this.evalContext = null;
			this.value = value;
		}

		/// <summary>
		/// Reduces the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext from)
		{
			// The argument is discarded. The result is an empty stream placed in the given
			// context.
			return new EmptyStream().CopyIntoSpace(from);
		}

		/// <summary>
		/// Rebuilds the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext t)
		{
			// The context is kept so that GetReplacement can recognise an init context.
			return new StreamExponentialExpression(t, value.TranslateDirect(t));
		}

		private ActionShape InferShape(ActionShape shape)
		{
			// A static argument gives a static stream. Otherwise the nothing shape is returned;
			// the strict variant throws instead.
			if (ActionShape.IsStatic (shape))
				return ActionShape.StaticStream;
			else
				return ComputationNothing.Shape;
		}

		private ActionShape InferStrictShape(ActionShape shape)
		{
			if (ActionShape.IsStatic (shape))
				return ActionShape.StaticStream;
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
			return String.Format("simulation.Bind({0}, function(mu) {{\n  return simulation.Return (TranslationOptionModule.ExponentialStream(mu));\n}})", 
									value.ToScript(varName));
		}
			
		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression()
		{
			return new StreamExponentialCodeProvider(this);
		}

		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression(CodeExpression[] refs)
		{
			return new StreamExponentialCodeProvider(this, refs);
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
			// A null context counts as non-init and yields the real stream node. An init context
			// yields an empty stream.
			if (evalContext == null || !evalContext.IsInit()) {
				return new ExponentialStreamNode(value);
			} else {
				// The global::F qualification resolves the name to the type in namespace F,
				// whatever other EmptyStream types are imported.
				return new global::F.EmptyStream ();
			}
		}

		/// <summary>Returns a textual representation of the expression.</summary>
		public override string ToString()
		{
			return "Stream.exponential(" + value + ")";
		}

		/// <summary>Represents a target descriptor.</summary>
		protected class StreamExponentialCodeProvider: IEmptyStream, ValueExpression
		{
			private ArgumentExpression argument;

			/// <summary>Create a target descriptor.</summary>
			public StreamExponentialCodeProvider(StreamExponentialExpression target)
			{
				// The argument's code expression must implement ArgumentExpression, or the cast
				// throws InvalidCastException.
				this.argument = (ArgumentExpression)target.value.CreateCodeExpression();
			}

			/// <summary>Create a target descriptor.</summary>
			public StreamExponentialCodeProvider(StreamExponentialExpression target, CodeExpression[] refs)
			{
				this.argument = (ArgumentExpression)target.value.CreateCodeExpression(refs);
			}

			/// <summary>Generate the stream value expression.</summary>
			public virtual CodeExpression GetStreamValueExpression()
			{
				// Only the argument's initial value expression feeds the stream. Its start, step
				// and end expressions are not used.
				return GeneratorUtils.ReadOnlyStream (argument.GetInitialValueExpression());
			}
		}
	}
}
