using System.CodeDom;

using A;
using CodeExpressions;
using C;
using ExpressionTree;
using D;
using a;
using ExpressionSemantics;
using d;
using ExpressionCompilation;
using Translation;

namespace BlockComputations
{
	/// <summary>
	/// Represents the normal random stream.
	/// </summary>
	public class NormalStream: ComputationBase
	{
		/// <summary>
		/// Null when built by the public constructor; only Reduce sets it. Materialize reads it to
		/// choose between a random stream and an empty one.
		/// </summary>
		readonly EvalContext filter;
		readonly Operand arg1;
		readonly Operand arg2;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected NormalStream(EvalContext filter, Operand arg1, Operand arg2)
		{
			this.filter = filter;
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public NormalStream(Operand arg1, Operand arg2)
		{
			this.filter = null;
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Instantiate the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext filter)
		{
			// Both arguments are dropped here. The result is an empty stream copied into the given
			// context, and no argument is flowed into it.
			return new App.Translation.EmptyStream ().CopyIntoSpace (filter);
		}

		/// <summary>
		/// Reduce the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext filter)
		{
			// The arguments are replaced by their values in this context, and the context is kept
			// so that Materialize can test for a transact space.
			return new NormalStream (filter, arg1.Val (filter), arg2.Val (filter));
		}

		/// <summary>
		/// Lenient shape check used by InferValueType. A non-scalar argument gives
		/// ComputationNothing.Value rather than an error.
		/// </summary>
		ActionShape Curr(ActionShape a1, ActionShape a2)
		{
			if (ActionShape.IsScalar (a1) && ActionShape.IsScalar (a2))
			{
				return ActionShape.VOID;
			}
			return ComputationNothing.Value;
		}

		/// <summary>
		/// Strict shape check used by InferScalarType. When both arguments are non-scalar, the
		/// error points at the first one.
		/// </summary>
		ActionShape Currt(ActionShape a1, ActionShape a2)
		{
			if (ActionShape.IsScalar (a1) && ActionShape.IsScalar (a2))
			{
				return ActionShape.VOID;
			}
			// The first argument is scalar here, so the fault can only be in the second.
			if (ActionShape.IsScalar (a1)) 
			{
				throw new CompilationError (
					arg2, "Expected the second argument to be a scalar expression");
			}
			throw new CompilationError (
				arg1, "Expected the first argument to be a scalar expression");
		}

		/// <summary>
		/// Infer the value type of the expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef(Curr (arg1.ProductionTypeR ().Unit (), arg2.ProductionTypeR ().Unit ()));
		}

		/// <summary>
		/// Infer the type of the expression, requiring scalar arguments.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef(Currt (arg1.ProductionTypeL ().Unit (), arg2.ProductionTypeL ().Unit ()));
		}

		/// <summary>
		/// Get the simulation source code.
		/// </summary>
		public override string BuildBindScript(string format)
		{
			// The doubled braces are string.Format escapes for literal braces in the script. The
			// first argument is bound to m1 before the second is bound to m2, so the first
			// computation runs first.
			return string.Format (
				"simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Return (TranslationOptionModule.NormalStream(m1, m2));\n  }})\n}})",
				arg1.GenerateADL (format),
				arg2.GenerateADL (format));
		}

		/// <summary>
		/// Return a binding.
		/// </summary>
		public override ValueExpression CreateExpression () 
		{
			return new OperandBinding (this);
		}

		/// <summary>
		/// Return a binding by taking into account the additional arguments.
		/// </summary>
		public override ValueExpression CreateExpression (CodeExpression[] args)
		{
			return new OperandBinding (this, args);
		}

		/// <summary>
		/// Generate the members.
		/// </summary>
		/// <param name="members">Where to add the members.</param>
		/// <param name="types">The generation options.</param>
		public override void EmitTypeMembers (CodeTypeMemberCollection members, GenOptions types)
		{
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		/// <param name="statements">Where to add the statements.</param>
		/// <param name="types">The generation options.</param>
		public override void EmitStatements (CodeStatementCollection statements, GenOptions types)
		{
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		/// <param name="statements">Where to add the statements.</param>
		/// <param name="types">The generation options.</param>
		/// <param name="ind">The level of indentation.</param>
		public override void EmitStatementsAt (CodeStatementCollection statements, GenOptions types, int ind)
		{
		}

		/// <summary>
		/// Generate the initialization nodes.
		/// </summary>
		/// <param name="statements">Where to add the statements.</param>
		/// <param name="types">The generation options.</param>
		public override void EmitDeclarations (CodeStatementCollection statements, GenOptions types)
		{
		}

		/// <summary>
		/// Generate the finalization nodes.
		/// </summary>
		/// <param name="statements">Where to add the statements.</param>
		/// <param name="types">The generation options.</param>
		public override void EmitPostStatements (CodeStatementCollection statements, GenOptions types)
		{
		}

		/// <summary>
		/// Return the computation that the expression stands for.
		/// </summary>
		public override Operand ResolveBlock()
		{
			// Outside a transact space, and before Reduce has supplied a context, this is a normal
			// random stream over both arguments. Inside a transact space it is an empty stream.
			if (filter == null || !filter.IsTransactSpace ()) {
				return new App.Queueing.NormalRandomStream (
					arg1, arg2);
			} 
			return new F.EmptyStream ();
		}

		/// <summary>
		/// Return the string representation of the object.
		/// </summary>
		public override string ToString() 
		{
			return "Stream.normal(" + arg1 + ", " + arg2 + ")";
		}

		/// <summary>
		/// Each argument's binding is cast to ArgumentExpression. A binding of any other kind makes
		/// the constructor throw InvalidCastException.
		/// </summary>
		protected class OperandBinding: IEmptyStream, ValueExpression
		{
			readonly ArgumentExpression first;
			readonly ArgumentExpression second;

			public OperandBinding(NormalStream owner)
			{
				first = (ArgumentExpression) owner.arg1.CreateBinding ();
				second = (ArgumentExpression) owner.arg2.CreateBinding ();
			}

			/// <summary>
			/// The same extra arguments are handed to both argument bindings.
			/// </summary>
			public OperandBinding(NormalStream owner, CodeExpression[] args)
			{
				first = (ArgumentExpression) owner.arg1.CreateBinding (args);
				second = (ArgumentExpression) owner.arg2.CreateBinding (args);
			}

			public virtual CodeExpression ToCodeExpression()
			{
				// The order is first, then second, matching the order of the script form.
				return NormalStreamCode.Create (first.ToValueExpression (), second.ToValueExpression ());
			}
		}
	}
}
