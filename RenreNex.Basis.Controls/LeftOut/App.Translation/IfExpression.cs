using System.Linq;
using System.CodeDom;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using D;
using F;
using a;
using ExpressionSemantics;
using d;
using ExpressionCompilation;
using Expressions;
using Translation;
using Blocks;
using Model;

namespace App.Translation
{
	/// <summary>
	/// Represents a conditional expression.
	/// </summary>
	public class IfExpression : ComputationBase
	{
		private EvalContext context;
		private Operand xexp;
		private Operand texp;
		private Operand fexp;

		/// <summary>
		/// Creates a new conditional expression.
		/// </summary>
		/// <param name="context">The evaluation context.</param>
		/// <param name="xexp">The condition expression.</param>
		/// <param name="texp">The expression to execute then the condition is 'true'.</param>
		/// <param name="fexp">The expression to execute then the condition is 'false'.</param>
		protected IfExpression(EvalContext context, Operand xexp, Operand texp, Operand fexp)
		{
			this.context = context;
			this.xexp = xexp;
			this.texp = texp;
			this.fexp = fexp;
		}

		/// <summary>
		/// Creates a new conditional expression.
		/// </summary>
		/// <param name="xexp">The condition expression.</param>
		/// <param name="texp">The expression to execute when the condition is 'true'.</param>
		/// <param name="fexp">The expression to execute when the condition is 'false'.</param>
		public IfExpression(Operand xexp, Operand texp, Operand fexp)
		{
			// Leaves context null. The Emit methods then pass null, and Simplify takes the plain
			// branch.
			this.context = null;
			this.xexp = xexp;
			this.texp = texp;
			this.fexp = fexp;
		}

		/// <summary>
		/// Substitutes the expression within the specified context.
		/// </summary>
		/// <param name="context">The evaluation context.</param>
		public override ExpressionNode Generate(EvalContext context)
		{
			// Returns a new node bound to the given context with reordered operands. This
			// instance's fields are not modified.
			return new IfExpression(context,
				this.xexp.Reorder(context),
				this.texp.Reorder(context),
				this.fexp.Reorder(context));
		}

		/// <summary>
		/// Substitutes the expression locally within the specified context.
		/// </summary>
		/// <param name="context">The evaluation context.</param>
		public override ExpressionNode GenerateChained(EvalContext context)
		{
			// Like Substitute, but the operands are flattened rather than reordered.
			return new IfExpression(context,
				this.xexp.Flatten(context),
				this.texp.Flatten(context),
				this.fexp.Flatten(context));
		}

		/// <summary>
		/// Returns ComputationNothing.Shape instead of throwing when a part is not scalar. The
		/// checks run in order: condition, then branch, else branch.
		/// </summary>
		private ActionShape TranslateIfThenElse(ActionShape x, ActionShape t, ActionShape f)
		{
			if (!ActionShape.IsScalar(x)) {
				return ComputationNothing.Shape;
			}
			// A query condition starts the accumulated shape as Comprehension, any other scalar
			// condition as Scalar. Each branch is then appended to it, and the result must stay
			// scalar after every append.
			ActionShape r = ActionShape.IsQuery(x) ? ActionShape.Comprehension : ActionShape.Scalar;
			// The assignment inside the test is deliberate. r carries the then-branch into the
			// else-branch append, so reordering the two checks changes the final shape.
			if (!ActionShape.IsScalar(r = r.Append(t))) {
				return ComputationNothing.Shape;
			}
			if (!ActionShape.IsScalar(r = r.Append(f))) {
				return ComputationNothing.Shape;
			}
			return r;
		}

		/// <summary>
		/// Same shape rules as TranslateIfThenElse, but a failure throws CompilationError naming
		/// the first failing part: the condition, then the then-branch, then the else-branch.
		/// </summary>
		private ActionShape TranslateDependentIfThenElse(ActionShape x, ActionShape t, ActionShape f)
		{
			if (!ActionShape.IsScalar(x)) {
				throw new CompilationError(xexp, "Expected a scalar expression");
			}
			ActionShape r = ActionShape.IsQuery(x) ? ActionShape.Comprehension : ActionShape.Scalar;
			if (!ActionShape.IsScalar(r = r.Append(t))) {
				throw new CompilationError(texp, "Expected a scalar expression");
			}
			if (!ActionShape.IsScalar(r = r.Append(f))) {
				throw new CompilationError(fexp, "Expected a scalar expression");
			}
			return r;
		}

		/// <summary>
		/// Gets the monadic query representation.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef(
				this.TranslateIfThenElse(
					xexp.MonadApplicativeQueryRepresentation().QueryRep(),
					texp.MonadApplicativeQueryRepresentation().QueryRep(),
					fexp.MonadApplicativeQueryRepresentation().QueryRep()));
		}

		/// <summary>
		/// Gets the dependent monadic query representation.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef(
				this.TranslateDependentIfThenElse(
					xexp.DependentMonadApplicativeQueryRepresentation().QueryRep(),
					texp.DependentMonadApplicativeQueryRepresentation().QueryRep(),
					fexp.DependentMonadApplicativeQueryRepresentation().QueryRep()));
		}

		/// <summary>
		/// Returns the script text that represents this instance.
		/// </summary>
		public override string BuildBindScript(string ctx)
		{
			// Doubled braces are literal braces in string.Format. Both branches are rendered into
			// t and f before IfThenElse picks one. For operands X, T and F the output is
			// "simulation.Bind(X, function(c) {\n  var t = T;\n  var f = F;\n  return ...(c, t,
			// f);\n})".
			return string.Format("simulation.Bind({0}, function(c) {{\n" +
				"  var t = {1};\n  var f = {2};\n" +
				"  return TranslationOptionModule.IfThenElse(c, t, f);\n}})",
				this.xexp.RenderJavaScript(ctx),
				this.texp.RenderJavaScript(ctx),
				this.fexp.RenderJavaScript(ctx));
		}

		/// <summary>
		/// Returns the reference to this expression.
		/// </summary>
		public override ValueExpression CreateExpression()
		{
			return new Reference(this);
		}

		/// <summary>
		/// Returns the reference to this expression with the specified nested simulation expressions.
		/// </summary>
		public override ValueExpression CreateExpression(CodeExpression[] nestedSimulationExpr)
		{
			return new Reference(this, nestedSimulationExpr);
		}

		/// <summary>
		/// Generates the code and adds it to the specified collection.
		/// </summary>
		/// <param name="xx">The collection of type members.</param>
		/// <param name="ctx">The current context.</param>
		public override void EmitTypeMembers(CodeTypeMemberCollection xx, GenOptions ctx)
		{
			// Only the context is passed here; the operands are not involved in emitting members.
			Emitter.Emit(xx, ctx, context);
		}

		/// <summary>
		/// Generates the code and adds it to the specified collection.
		/// </summary>
		/// <param name="xx">The collection of statements.</param>
		/// <param name="ctx">The current context.</param>
		public override void EmitStatements(CodeStatementCollection xx, GenOptions ctx)
		{
			Emitter.Emit(xx, ctx, context, xexp, texp, fexp);
		}

		/// <summary>
		/// Generates the code and adds it to the specified collection.
		/// </summary>
		/// <param name="xx">The collection of statements.</param>
		/// <param name="ctx">The current context.</param>
		/// <param name="subscriptCount">The total number of subscripts used in all binary expressions, including this one.</param>
		public override void EmitStatementsAt(CodeStatementCollection xx, GenOptions ctx, int subscriptCount)
		{
			Emitter.Emit(xx, ctx, subscriptCount, context, xexp, texp, fexp);
		}

		/// <summary>
		/// Generates the code and adds it to the specified collection.
		/// </summary>
		/// <param name="xx">The collection of statements.</param>
		/// <param name="ctx">The current context.</param>
		public override void EmitDeclarations(CodeStatementCollection xx, GenOptions ctx)
		{
			Emitter.EmitAssignments(xx, ctx, context, xexp, texp, fexp);
		}

		/// <summary>
		/// Generates the code and adds it to the specified collection.
		/// </summary>
		/// <param name="xx">The collection of statements.</param>
		/// <param name="ctx">The current context.</param>
		public override void EmitPostStatements(CodeStatementCollection xx, GenOptions ctx)
		{
			Emitter.EmitInitialization(xx, ctx, context, xexp, texp, fexp);
		}

		/// <summary>
		/// Gets the simplified expression.
		/// </summary>
		public override Operand ResolveBlock()
		{
			// context is null when built through the public constructor, so such instances always
			// simplify to a plain Conditional.
			if (context == null || !context.IsQuery())
			{
				return new Conditional (xexp, texp, fexp);
			}
			else
			{
				// In a query context each part is wrapped as a ConstantPlan, and the whole
				// conditional is lifted with ComputationLift.
				return 
					new ComputationLift (
						new Conditional (
							new ConstantPlan (xexp),
							new ConstantPlan (texp),
							new ConstantPlan (fexp)));
			}
		}

		/// <summary>
		/// Returns the string representation.
		/// </summary>
		public override string ToString()
		{
			// A null part renders as empty text, e.g. "if  then  else " when all three are null.
			return "if " + (xexp == null ? "" : xexp.ToString()) + " then " +
				(texp == null ? "" : texp.ToString()) + " else " +
				(fexp == null ? "" : fexp.ToString());
		}

		/// <summary>
		/// Represents a reference to a conditional expression.
		/// </summary>
		protected class Reference : ArgumentExpression, ValueExpression
		{
			private IfExpression expression;
			private CodeExpression[] nestedSimulationExpr;

			/// <summary>
			/// Creates a new reference.
			/// </summary>
			/// <param name="e">The represented expression.</param>
			public Reference(IfExpression e) : this(e, null)
			{
			}

			/// <summary>
			/// Creates a new reference.
			/// </summary>
			/// <param name="e">The represented expression.</param>
			/// <param name="nestedSimulationExpr">The nested simulation expressions.</param>
			public Reference(IfExpression e, CodeExpression[] nestedSimulationExpr)
			{
				this.expression = e;
				this.nestedSimulationExpr = nestedSimulationExpr;
			}

			private bool Nested {
				get {
					// Holds only when nested expressions were supplied and the context's scope has
					// an anchor. Otherwise the three accessors use the context-only factory
					// overloads.
					return (nestedSimulationExpr != null && this.expression.context != null && this.expression.context.GetScope().GetAnchor() != null);
				}
			}

			/// <summary>
			/// Returns the code expression for the represented expression.
			/// </summary>
			public virtual CodeExpression GetExpression()
			{
				if (!Nested)
				{
					return CodeFactory.SimulationExpr (this.expression.context);
				}
				else
				{
					return CodeFactory.SimulationExpr (nestedSimulationExpr, this.expression.context);
				}
			}

			/// <summary>
			/// Returns the code expression for the represented expression.
			/// </summary>
			public virtual CodeExpression SetExpression()
			{
				if (!Nested)
				{
					return CodeFactory.EventQueueExpr (this.expression.context);
				}
				else
				{
					return CodeFactory.EventQueueExpr (nestedSimulationExpr, this.expression.context);
				}
			}

			/// <summary>
			/// Returns the code expression for the represented expression.
			/// </summary>
			public virtual CodeExpression ReferenceExpression()
			{
				if (!Nested)
				{
					return CodeFactory.ParamExpr (this.expression.context);
				}
				else
				{
					return CodeFactory.ParamExpr (nestedSimulationExpr, this.expression.context);
				}
			}
		}
	}
}
