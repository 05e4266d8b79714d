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
	/// Represents the Poisson random stream that depends on the mean parameter.
	/// </summary>
	public class PoissonStream: ComputationBase
	{
		/// <summary>
		/// Null until Reduce builds a node for a context. Materialize reads it to decide between a
		/// random stream and an empty one.
		/// </summary>
		readonly EvalContext filter;
		readonly Operand arg;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected PoissonStream(EvalContext filter, Operand arg)
		{
			this.filter = filter;
			this.arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public PoissonStream(Operand arg)
		{
			this.filter = null;
			this.arg = arg;
		}

		/// <summary>
		/// Instantiate the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext filter)
		{
			// The argument is dropped here. An empty stream copied into the context stands in for
			// the whole expression.
			return new App.Translation.EmptyStream ().CopyIntoSpace (filter);
		}

		/// <summary>
		/// Reduce the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext filter)
		{
			// The argument is replaced by its value in this context, and the context is kept for
			// the transact-space test in Materialize.
			return new PoissonStream (filter, arg.Val (filter));
		}

		/// <summary>
		/// Lenient check for InferValueType. A non-scalar argument yields ComputationNothing.Value
		/// instead of an error.
		/// </summary>
		ActionShape Curr(ActionShape a)
		{
			if (ActionShape.IsScalar (a))
			{
				return ActionShape.VOID;
			}
			return ComputationNothing.Value;
		}

		/// <summary>
		/// Strict check for InferScalarType. A non-scalar argument becomes a CompilationError
		/// located at the argument.
		/// </summary>
		ActionShape Currt(ActionShape a)
		{
			if (ActionShape.IsScalar (a))
			{
				return ActionShape.VOID;
			}
			throw new CompilationError (arg, "Expected the argument to be a scalar expression");
		}

		/// <summary>
		/// Infer the value type of the expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef(Curr (arg.ProductionTypeR ().Unit ()));
		}

		/// <summary>
		/// Infer the type of the expression, requiring a scalar argument.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef(Currt (arg.ProductionTypeL ().Unit ()));
		}

		/// <summary>
		/// Get the simulation source code.
		/// </summary>
		public override string BuildBindScript(string format)
		{
			// The doubled braces escape literal braces for string.Format. The argument's
			// computation is bound to mu and handed to TranslationOptionModule.PoissonStream.
			return string.Format (
				"simulation.Bind({0}, function(mu) {{\n  return simulation.Return (TranslationOptionModule.PoissonStream(mu));\n}})",
				arg.GenerateADL (format));
		}

		/// <summary>
		/// Return a binding.
		/// </summary>
		public override ValueExpression CreateExpression () 
		{
			return new PoissonStreamBinding (this);
		}

		/// <summary>
		/// Return a binding by taking into account the additional arguments.
		/// </summary>
		public override ValueExpression CreateExpression (CodeExpression[] args)
		{
			return new PoissonStreamBinding (this, args);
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
			// With no context, or a context outside a transact space, this becomes a Poisson
			// random stream over the argument. Otherwise it becomes an empty stream.
			if (filter == null || !filter.IsTransactSpace ()) {
				return new App.Queueing.PoissonRandomStream (arg);
			} 
			return new F.EmptyStream ();
		}

		/// <summary>
		/// Return the string representation of the object.
		/// </summary>
		public override string ToString() 
		{
			return "Stream.poisson(" + arg + ")";
		}

		/// <summary>
		/// The argument's binding is cast to ArgumentExpression. Any other binding kind throws
		/// InvalidCastException at construction.
		/// </summary>
		protected class PoissonStreamBinding: IEmptyStream, ValueExpression
		{
			readonly ArgumentExpression value;

			public PoissonStreamBinding(PoissonStream owner)
			{
				value = (ArgumentExpression) owner.arg.CreateBinding ();
			}

			/// <summary>
			/// The extra arguments are forwarded unchanged to the argument's binding.
			/// </summary>
			public PoissonStreamBinding(PoissonStream owner, CodeExpression[] args)
			{
				value = (ArgumentExpression) owner.arg.CreateBinding (args);
			}

			public virtual CodeExpression ToCodeExpression()
			{
				return PoissonStreamCode.Create (value.ToValueExpression ());
			}
		}
	}
}
