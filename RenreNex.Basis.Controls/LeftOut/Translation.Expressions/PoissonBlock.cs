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

namespace Translation.Expressions
{
	/// <summary>
	/// Represents the Poisson random value computed within a block.
	/// </summary>
	public class PoissonBlock: BlockComputations.SingleSpaceExpression
	{
		/// <summary>
		/// The argument is the mean given to the Poisson block. Its result type is Double however
		/// the argument is typed.
		/// </summary>
		readonly Operand arg;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected PoissonBlock(EvalContext unit, Operand arg):
			base(unit)
		{
			this.arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public PoissonBlock(Operand arg)
		{
			this.arg = arg;
		}

		/// <summary>
		/// Instantiate the expression in the specified context.
		/// </summary>
		public override ExpressionNode Instantiate(EvalContext filter)
		{
			// Allowed only in a transact space; the assertion tests the space of the filter passed
			// in.
			System.Diagnostics.Trace.Assert (filter.Space.IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new PoissonBlock (filter, arg.Flow (filter));
		}

		/// <summary>
		/// Reduce the expression in the specified context.
		/// </summary>
		public override ExpressionNode Reduce(EvalContext filter)
		{
			System.Diagnostics.Trace.Assert (filter.Space.IsTransactSpace (), "unit.Space.IsTransactSpace");
			// Reduce takes the argument's value, whereas Instantiate flows it.
			return new PoissonBlock (filter, arg.Val (filter));
		}

		/// <summary>
		/// Infer the value type of the expression.
		/// </summary>
		public override TypeRef InferValueType()
		{
			// The result is Double whether the argument is integer or double. A non-scalar
			// argument gives Void in the lenient path.
			if (!arg.ProductionTypeR ().IsScalar ())
			{
				return TypeRef.Void;
			}
			return new TypeRef (ActionShape.Double);
		}

		/// <summary>
		/// Infer the type of the expression, requiring a scalar argument.
		/// </summary>
		public override TypeRef InferScalarType()
		{
			if (!arg.ProductionTypeL ().IsScalar ())
			{
				throw new CompilationError (arg, "The argument must be a scalar expression");
			}
			return new TypeRef (ActionShape.Double);
		}

		/// <summary>
		/// Get the simulation source code.
		/// </summary>
		public override string ToSimulationCode(string format)
		{
			// The argument's computation is bound to a and passed to
			// TranslationOptionModule.PoissonBlockExpression.
			return string.Format ("simulation.Bind({0}, function(a) {{ return {1}; }})", arg.GenerateADL (format), BlockCode ());
		}

		string BlockCode()
		{
			return "simulation.Return(TranslationOptionModule.PoissonBlockExpression(a))";
		}

		/// <summary>
		/// Return a binding.
		/// </summary>
		public override ValueExpression CreateBinding ()
		{
			return new PoissonBlockBinding (this);
		}

		/// <summary>
		/// Return a binding by taking into account the additional arguments.
		/// </summary>
		public override ValueExpression CreateBinding (CodeExpression[] args)
		{
			return new PoissonBlockBinding (this, args);
		}

		/// <summary>
		/// Generate the members.
		/// </summary>
		public override void EmitMembers (CodeTypeMemberCollection members, GenOptions types)
		{
			PoissonBlockCode.EmitMembers (members, types, unit, arg);
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statements, GenOptions types)
		{
			PoissonBlockCode.EmitStatements (statements, types, unit, arg);
		}

		/// <summary>
		/// Generate the code at the specified level of indentation.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statements, GenOptions types, int ind)
		{
			PoissonBlockCode.EmitStatementsAt (statements, types, ind, unit, arg);
		}

		/// <summary>
		/// Generate the initialization nodes.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statements, GenOptions types)
		{
			PoissonBlockCode.EmitInitialization (statements, types, unit, arg);
		}

		/// <summary>
		/// Generate the finalization nodes.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statements, GenOptions types)
		{
			PoissonBlockCode.EmitFinalization (statements, types, unit, arg);
		}

		/// <summary>
		/// Return the computation that the expression stands for.
		/// </summary>
		public override Operand Materialize()
		{
			// PoissonFunction is built from the argument alone and is not lifted, unlike
			// PoissonInitialized.
			return new Functions.PoissonFunction (arg);
		}

		/// <summary>
		/// Return the string representation of the object.
		/// </summary>
		public override string ToString()
		{
			return "poisson(" + arg + ")";
		}

		/// <summary>
		/// Only ToNextExpression varies with the extra arguments. The value, init and final forms
		/// are built from the unit and argument alone.
		/// </summary>
		protected class PoissonBlockBinding: CallFrameBase, ArgumentExpression, ValueExpression
		{
			readonly PoissonBlock owner;
			readonly Operand arg;
			readonly CodeExpression[] args;

			public PoissonBlockBinding(PoissonBlock owner):
				this(owner, null)
			{
			}

			public PoissonBlockBinding(PoissonBlock owner, CodeExpression[] args)
			{
				this.owner = owner;
				// The argument is captured from the owner when the binding is built.
				this.arg = owner.arg;
				this.args = args;
			}

			bool HasArguments()
			{
				return args != null && owner.unit.Space ().Parameters () != null;
			}

			public virtual CodeExpression ToValueExpression()
			{
				return PoissonBlockCode.Value (owner.unit, arg);
			}

			public virtual CodeExpression ToInitExpression()
			{
				return PoissonBlockCode.Init (owner.unit, arg);
			}

			public virtual CodeExpression ToFinalExpression()
			{
				return PoissonBlockCode.Final (owner.unit, arg);
			}

			public virtual CodeExpression ToNextExpression()
			{
				if (!HasArguments ())
				{
					return PoissonBlockCode.Next (owner.unit);
				}
				return PoissonBlockCode.Next (args, owner.unit);
			}
		}
	}
}
