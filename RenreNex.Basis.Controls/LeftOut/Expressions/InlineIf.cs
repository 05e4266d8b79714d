using System.CodeDom;
using CodeDomAdapters;

namespace Expressions
{
	/// <summary>
	/// Represents the inline if-then-else expression.
	/// </summary>
	public class InlineIf : ExpressionNode
	{
		/// <summary>
		/// Create an instance of the if-then-else expression.
		/// </summary>
		/// <param name="condExpr">The conditional expression.</param>
		/// <param name="trueExpr">The true expression.</param>
		/// <param name="elseExpr">The else expression.</param>
		public InlineIf(Expression condExpr, Expression trueExpr, Expression elseExpr) : base()
		{
			this.condExpr = condExpr;
			this.trueExpr = trueExpr;
			this.elseExpr = elseExpr;
		}
		
		/// <summary>
		/// Translates the expression in the forward direction.
		/// </summary>
		public override Expression Forward(CodeContext curr)
		{
			return new InlineIf(condExpr.Forward(curr), trueExpr.Forward(curr), elseExpr.Forward(curr));
		}
		
		/// <summary>
		/// Translates the expression in the backward direction.
		/// </summary>
		public override Expression Backward(CodeContext curr)
		{
			return new InlineIf(condExpr.Backward(curr), trueExpr.Backward(curr), elseExpr.Backward(curr));
		}
		
		private ScalarKind substituteTypeSpec(ScalarKind typeSpec1, ScalarKind typeSpec2, ScalarKind typeSpec3)
		{
			if (!ScalarKind.IsScalar(typeSpec1)) {
				return InvalidExpression.ErrorKind;
			}
			// The condition decides the starting kind: a simple condition starts from a simple
			// scalar, any other scalar from a computed scalar; both branches are then unified into
			// it.
			ScalarKind simpleTypeSpec = (ScalarKind.IsSimpleScalar(typeSpec1)) ? (ScalarKind.SimpleScalar) : (ScalarKind.ComputedScalar);
			// Unification stops at the first non-scalar result and returns the error kind instead
			// of throwing.
			if (!ScalarKind.IsScalar(simpleTypeSpec = simpleTypeSpec.Unify(typeSpec2))) {
				return InvalidExpression.ErrorKind;
			}
			if (!ScalarKind.IsScalar(simpleTypeSpec = simpleTypeSpec.Unify(typeSpec3))) {
				return InvalidExpression.ErrorKind;
			} else {
				return simpleTypeSpec;
			}
		}
		
		private ScalarKind substituteTypeSpec(ScalarKind typeSpec1, ScalarKind typeSpec2, ScalarKind typeSpec3, bool raiseError)
		{
			if (!ScalarKind.IsScalar(typeSpec1)) {
				// The checked variant reports the failing sub-expression: the condition, then the
				// true branch, then the else branch.
				throw new ExpressionException(condExpr, "Expected a scalar expression");
			}
			ScalarKind simpleTypeSpec = (ScalarKind.IsSimpleScalar(typeSpec1)) ? (ScalarKind.SimpleScalar) : (ScalarKind.ComputedScalar);
			if (!ScalarKind.IsScalar(simpleTypeSpec = simpleTypeSpec.Unify(typeSpec2))) {
				throw new ExpressionException(trueExpr, "Expected a scalar expression");
			}
			if (!ScalarKind.IsScalar(simpleTypeSpec = simpleTypeSpec.Unify(typeSpec3))) {
				throw new ExpressionException(elseExpr, "Expected a scalar expression");
			}
			return simpleTypeSpec;
		}
		
		/// <summary>
		/// Infer the output type if presumes that the expression is not constrained to a specific type.
		/// </summary>
		public override CodeExpressionInfo InferType()
		{
			return new CodeExpressionInfo(substituteTypeSpec(condExpr.Simplify().GetKind(), trueExpr.Simplify().GetKind(), elseExpr.Simplify().GetKind()));
		}
				
		/// <summary>
		/// Infer the output type and raise an error if the expression is not a scalar one.
		/// </summary>
		public override CodeExpressionInfo InferTypeChecked()
		{
			// The flag only selects the throwing overload; its value is not read.
			return new CodeExpressionInfo(substituteTypeSpec(condExpr.InferTypeChecked().GetKind(), trueExpr.InferTypeChecked().GetKind(), elseExpr.InferTypeChecked().GetKind(), true));
		}
		
		/// <summary>
		/// Translate an expression to the simulation code.
		/// </summary>
		public override string ToSimulationCode(string scope)
		{
			// Braces are doubled to escape string.Format; the condition is bound first, then both
			// branches are evaluated before IfThenElse chooses, so neither branch is skipped.
			return string.Format("simulation.Bind({0}, function(c) {{\n  var t = {1};\n  var f = {2};\n  return TranslationOptionModule.IfThenElse(c, t, f);\n}})", 
			                     condExpr.Describe(scope), 
			                     trueExpr.Describe(scope), 
			                     elseExpr.Describe(scope));
		}
		
		/// <summary>
		/// Get the code emitter.
		/// </summary>
		public override CodeExpressionResult CreateEmitter()
		{
			return new InlineIfEmitter(this);
		}
		
		/// <summary>
		/// Get the code emitter with arguments.
		/// </summary>
		public override CodeExpressionResult CreateEmitter(CodeExpression[] args)
		{
			return new InlineIfEmitter(this, args);
		}
		
		public override string ToString()
		{
			return "inline if " + condExpr + " then " + trueExpr + " else " + elseExpr;
		}
		
		readonly Expression condExpr;
		readonly Expression trueExpr;
		readonly Expression elseExpr;
		
		/// <summary>
		/// Emits the inline if-then-else construction.
		/// </summary>
		protected class InlineIfEmitter : CodeEmitterBase, CodeExpressionResult
		{
			/// <summary>
			/// Create an emitter by the specified expression.
			/// </summary>
			/// <param name="expr">Provides the base for the emitter.</param>
			public InlineIfEmitter(InlineIf expr) : this(expr, null)
			{
			}
			
			/// <summary>
			/// Create an emitter by the specified expression and arguments.
			/// </summary>
			/// <param name="expr">The expression.</param>
			/// <param name="args">The arguments.</param>
			public InlineIfEmitter(InlineIf expr, CodeExpression[] args) : base()
			{
				this.expr = expr;
				this.args = args;
			}
			
			/// <summary>
			/// Each access builds a new emitter; when arguments were supplied they are passed to
			/// every sub-expression.
			/// </summary>
			private CodeExpressionResult condExpr
			{
				get
				{
					if (args == null) {
						return expr.condExpr.CreateEmitter();
					} else {
						return expr.condExpr.CreateEmitter(args);
					}
				}
			}
			
			private CodeExpressionResult trueExpr
			{
				get
				{
					if (args == null) {
						return expr.trueExpr.CreateEmitter();
					} else {
						return expr.trueExpr.CreateEmitter(args);
					}
				}
			}
			
			private CodeExpressionResult elseExpr
			{
				get
				{
					if (args == null) {
						return expr.elseExpr.CreateEmitter();
					} else {
						return expr.elseExpr.CreateEmitter(args);
					}
				}
			}
			
			public virtual CodeExpression EmitExpression()
			{
				// The condition is always emitted flat, whatever form the branches use, so the
				// ternary tests a plain value.
				string runCondExpr = global::Core.CodeGenerator.GenerateExpression(((CodeEmitterBase)condExpr).EmitFlat());
				CodeExpression trueCDExpr = ((CodeEmitterBase)trueExpr).EmitExpression();
				CodeExpression falseCDExpr = ((CodeEmitterBase)elseExpr).EmitExpression();
				string runTrueExpr = global::Core.CodeGenerator.GenerateExpression(trueCDExpr);
				string runFalseExpr = global::Core.CodeGenerator.GenerateExpression(falseCDExpr);
				// Every part is parenthesised, so the snippet is safe to embed inside any
				// surrounding operator.
				return new CodeSnippetExpression("((" + runCondExpr + ") ? (" + runTrueExpr + ") : (" + runFalseExpr + "))");
			}
			
			public virtual CodeExpression EmitValue()
			{
				string runCondExpr = global::Core.CodeGenerator.GenerateExpression(((CodeEmitterBase)condExpr).EmitFlat());
				CodeExpression trueCDExpr = ((CodeEmitterBase)trueExpr).EmitValue();
				CodeExpression falseCDExpr = ((CodeEmitterBase)elseExpr).EmitValue();
				string runTrueExpr = global::Core.CodeGenerator.GenerateExpression(trueCDExpr);
				string runFalseExpr = global::Core.CodeGenerator.GenerateExpression(falseCDExpr);
				return new CodeSnippetExpression("((" + runCondExpr + ") ? (" + runTrueExpr + ") : (" + runFalseExpr + "))");
			}
			
			public virtual CodeExpression EmitFlat()
			{
				string runCondExpr = global::Core.CodeGenerator.GenerateExpression(((CodeEmitterBase)condExpr).EmitFlat());
				CodeExpression trueCDExpr = ((CodeEmitterBase)trueExpr).EmitFlat();
				CodeExpression falseCDExpr = ((CodeEmitterBase)elseExpr).EmitFlat();
				string runTrueExpr = global::Core.CodeGenerator.GenerateExpression(trueCDExpr);
				string runFalseExpr = global::Core.CodeGenerator.GenerateExpression(falseCDExpr);
				return new CodeSnippetExpression("((" + runCondExpr + ") ? (" + runTrueExpr + ") : (" + runFalseExpr + "))");
			}
			
			readonly InlineIf expr;
			readonly CodeExpression[] args;
		}
	}
}
