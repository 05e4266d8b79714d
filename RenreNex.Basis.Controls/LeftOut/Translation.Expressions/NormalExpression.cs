using System;
using System.Diagnostics;
using System.CodeDom;

namespace Translation.Expressions
{
	/// <summary>
	/// Represents the normal random distribution.
	/// </summary>
	public class NormalExpression: XmDistribution
	{
		private readonly Operand m_c1;
		private readonly Operand m_c2;

		/// <summary>
		/// Initializes a new instance of the <see cref="NormalExpression"/> class.
		/// </summary>
		/// <param name="context">Specifies the evaluation context.</param>
		/// <param name="c1">Specifies the first argument of the distribution.</param>
		/// <param name="c2">Specifies the second argument of the distribution.</param>
		protected NormalExpression (EvalContext context, Operand c1, Operand c2) : base (context)
		{
			this.m_c1 = c1;
			this.m_c2 = c2;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NormalExpression"/> class.
		/// </summary>
		/// <param name="c1">Specifies the first argument of the distribution.</param>
		/// <param name="c2">Specifies the second argument of the distribution.</param>
		public NormalExpression (Operand c1, Operand c2)
		{
			// No context is passed here, so the base class is constructed with its defaults; only
			// the transform methods supply a context.
			this.m_c1 = c1;
			this.m_c2 = c2;
		}
		
		/// <summary>
		/// Return a copy of the expression by the specified context in the transact space.
		/// </summary>
		public override ExpressionNode TransformTransact (EvalContext context)
		{
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			// Each operand is cloned into the new context, so the copy never shares operand nodes
			// with this expression.
			return new NormalExpression (context, m_c1.CloneTransact (context), m_c2.CloneTransact (context));
		}
		
		/// <summary>
		/// Return a copy of the expression by the specified context.
		/// </summary>
		public override ExpressionNode TransformPlain (EvalContext context)
		{
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new NormalExpression (context, m_c1.Clone (context), m_c2.Clone (context));
		}
		
		/// <summary>
		/// Analyze the static semantic and returns the expression type.
		/// </summary>
		public override TypeRef Validate ()
		{
			// Static validation reports a bad operand by returning InvalidType instead of
			// throwing, so the caller decides how to report it.
			if (!m_c1.GetStaticType ().IsScalar ()) {
				return TypeRef.InvalidType;
			}
			if (!m_c2.GetStaticType ().IsScalar ()) {
				return TypeRef.InvalidType;
			}
			return new TypeRef (MtScalar.InstanceType);
		}
		
		/// <summary>
		/// Analyze the dynamic static semantic and returns the expression type.
		/// </summary>
		public override TypeRef ValidateScalar ()
		{
			// Dynamic validation throws and attaches the offending operand, so the error points at
			// that argument. The first argument is checked first, so if both are wrong only it is
			// reported.
			if (!m_c1.GetDynamicType ().IsScalar ()) {
				throw new XmCompilerException (m_c1, "The argument must be a scalar expression");
			}
			if (!m_c2.GetDynamicType ().IsScalar ()) {
				throw new XmCompilerException (m_c2, "The argument must be a scalar expression");
			}
			return new TypeRef (MtScalar.InstanceType);
		}
		
		/// <summary>
		/// Translate self.
		/// </summary>
		public override string Translate (string indent)
		{
			// The first argument is evaluated first and bound to a, then the second is bound to b
			// inside it. TranslateExpression refers to these names, so the lambda parameters here
			// must stay a and b.
			return String.Format (
				"simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
				m_c1.Translate (indent),
				m_c2.Translate (indent),
				TranslateExpression ());
		}
		
		// It returns the self expression
		private string TranslateExpression () {
			// This text only works inside the two lambdas built by Translate, where a and b are in
			// scope; on its own it is not a valid expression.
			return "simulation.Return(TranslationOptionModule.NormalBlockExpression(a, b))";
		}
		
		/// <summary>
		/// Creates the code builder of the expression.
		/// </summary>
		public override ValueExpression CreateCodeBuilder ()
		{
			return new CodeBuilder (this);
		}
		
		/// <summary>
		/// Creates the code builder of the expression.
		/// </summary>
		/// <param name="arguments">It contains the initialized output arguments, which index is smaller.</param>
		public override ValueExpression CreateArgumentCodeBuilder (CodeExpression[] arguments)
		{
			return new CodeBuilder (this, arguments);
		}
		
		/// <summary>
		/// Translate self.
		/// </summary>
		/// <param name="members">The members of the class.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitTypeMembers (CodeTypeMemberCollection members, GenOptions options)
		{
			// Every emit method passes the operands in the same order, first then second, so the
			// generated code keeps the argument positions of normal(c1, c2).
			SimulationUtils.TranslateLocalContinuationPutModeExpression (members, options, m_Space, m_c1, m_c2);
		}
		
		/// <summary>
		/// Translate self.
		/// </summary>
		/// <param name="statements">The statements of translation.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitStatements (CodeStatementCollection statements, GenOptions options)
		{
			SimulationUtils.TranslateLocalContinuationPutModeExpression (statements, options, m_Space, m_c1, m_c2);
		}
		
		/// <summary>
		/// Translate self.
		/// </summary>
		/// <param name="statements">The statements of translation.</param>
		/// <param name="options">The generation options.</param>
		/// <param name="i">The lag of time for calculation of the variables in the dynamic expression.</param>
		public override void EmitStatementsAt (CodeStatementCollection statements, GenOptions options, int i)
		{
			// Same as EmitStatements, but with the time lag i passed through to the helper.
			SimulationUtils.TranslateLocalContinuationPutModeExpression (statements, options, i, m_Space, m_c1, m_c2);
		}
		
		/// <summary>
		/// Translate the initialization.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statements, GenOptions options)
		{
			// Initialization uses the unchangeable continuation variant, while the per-step
			// methods use the local one.
			SimulationUtils.TranslateContinuationUnchangablePutModeExpression (statements, options, m_Space, m_c1, m_c2);
		}
		
		/// <summary>
		/// Translate the finalization.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statements, GenOptions options)
		{
			SimulationUtils.TranslateFinalPutModeExpression (statements, options, m_Space, m_c1, m_c2);
		}
		
		/// <summary>
		/// Converts the expression to the kernel form.
		/// </summary>
		public override Operand ToKernel ()
		{
			// The kernel node gets these same operand instances, not clones.
			return new NormalKernelExpression (m_c1, m_c2);
		}
		
		/// <summary>
		/// Returns the text representation of the expression.
		/// </summary>
		public override string ToString ()
		{
			// For operands printing as x and 1, this gives "normal(x, 1)".
			return "normal(" + m_c1 + ", " + m_c2 + ")";
		}
		
		/// <summary>
		/// Builds the value, lag, preserve and argument code for a normal expression. It reads the
		/// operands from the expression when it is constructed.
		/// </summary>
		protected class CodeBuilder: XmExpressionArgument2, I_Argument, ValueExpression {
			
			private readonly NormalExpression m_Expression;
			private readonly Operand m_Argument1;
			private readonly Operand m_Argument2;
			private readonly CodeExpression[] m_Arguments;
			
			/// <summary>
			/// Initialize an instance of the class.
			/// </summary>
			/// <param name="expr">Specifies the expression that defines the argument.</param>
			public CodeBuilder (NormalExpression expr): this (expr, null)
			{
			}
			
			/// <summary>
			/// Initialize an instance of the class.
			/// </summary>
			/// <param name="expr">Specifies the expression that defines the argument.</param>
			/// <param name="arguments">It contains the initialized output arguments, which index is smaller.</param>
			public CodeBuilder (NormalExpression expr, CodeExpression[] arguments)
			{
				this.m_Expression = expr;
				// The operands are copied once here. Since the expression's fields are readonly,
				// they cannot drift from the expression afterwards.
				this.m_Argument1 = expr.m_c1;
				this.m_Argument2 = expr.m_c2;
				this.m_Arguments = arguments;
			}
			
			private bool HasArguments ()
			{
				// Both conditions must hold: the arguments must have been supplied, and the space
				// must have a transact space. Otherwise BuildArgument falls back to the overload
				// without arguments.
				return m_Arguments != null && m_Expression.m_Space.GetSpace ().GetTransactSpace () != null;
			}
			
			/// <summary>
			/// Translate the get-value part.
			/// </summary>
			public virtual CodeExpression BuildValue ()
			{
				// BuildValue, BuildCheck and BuildAssign differ only in which helper they call;
				// all three use the same space and operands.
				return SimulationUtils.TranslateNormalGetExpression (m_Expression.m_Space, m_Argument1, m_Argument2);
			}
			
			/// <summary>
			/// Translate the lag-value part.
			/// </summary>
			public virtual CodeExpression BuildCheck ()
			{
				return SimulationUtils.TranslateNormalLagExpression (m_Expression.m_Space, m_Argument1, m_Argument2);
			}
			
			/// <summary>
			/// Translate the preserve-value part.
			/// </summary>
			public virtual CodeExpression BuildAssign ()
			{
				return SimulationUtils.TranslateNormalPreserveExpression (m_Expression.m_Space, m_Argument1, m_Argument2);
			}
			
			/// <summary>
			/// Translate the argument.
			/// </summary>
			public virtual CodeExpression BuildArgument ()
			{
				// Builders made through CreateCodeBuilder pass null arguments, so they always take
				// this branch.
				if (!HasArguments ()) {
					return SimulationUtils.TranslateArgumentExpression (m_Expression.m_Space);
				}
				return SimulationUtils.TranslateArgumentExpression (m_Arguments, m_Expression.m_Space);
			}
		}
	}
}
