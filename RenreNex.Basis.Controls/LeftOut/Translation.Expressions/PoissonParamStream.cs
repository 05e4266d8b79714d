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
	/// Represents the Poisson random parameter that depends on the mean parameter.
	/// </summary>
	public class PoissonParamStream: BlockComputations.SpaceScopedExpression
	{
		readonly Operand arg;
		/// <summary>
		/// Both constructors set this to null, so the shared PoissonCode calls always receive a
		/// null second argument.
		/// </summary>
		readonly Operand arg2;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected PoissonParamStream(EvalContext unit, Operand arg):
			base(unit)
		{
			this.arg = arg;
			this.arg2 = null;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public PoissonParamStream(Operand arg)
		{
			this.arg = arg;
			this.arg2 = null;
		}

		/// <summary>
		/// Instantiate the expression in the specified context.
		/// </summary>
		public override ExpressionNode Instantiate(EvalContext filter)
		{
			// Instantiate flows the argument into the filter, while Reduce takes its value. Both
			// build a new node bound to that context.
			return new PoissonParamStream (filter, arg.Flow (filter));
		}

		/// <summary>
		/// Reduce the expression in the specified context.
		/// </summary>
		public override ExpressionNode Reduce(EvalContext filter)
		{
			return new PoissonParamStream (filter, arg.Val (filter));
		}

		/// <summary>
		/// Infer the value type of the expression.
		/// </summary>
		public override TypeRef InferValueType()
		{
			// A non-scalar argument gives Void in the lenient path. Otherwise the base class
			// infers the type.
			if (!arg.ProductionTypeR ().IsScalar ())
			{
				return TypeRef.Void;
			}
			return base.InferValueType ();
		}

		/// <summary>
		/// Infer the type of the expression, requiring a scalar argument.
		/// </summary>
		public override TypeRef InferScalarType()
		{
			if (!arg.ProductionTypeL ().IsScalar ())
			{
				// The argument check runs before the base class's scalar inference.
				throw new CompilationError (arg, "The argument must be a scalar expression");
			}
			return base.InferScalarType ();
		}

		/// <summary>
		/// Get the simulation source code.
		/// </summary>
		public override string ToSimulationCode(string format)
		{
			// The argument's computation is bound to mu and passed to
			// TranslationOptionModule.PoissonParam.
			return string.Format ("simulation.Bind({0}, function(mu) {{ return {1}; }})", arg.GenerateADL (format), ParamCode ());
		}

		string ParamCode()
		{
			return "simulation.Return(TranslationOptionModule.PoissonParam(mu))";
		}

		/// <summary>
		/// Return a binding.
		/// </summary>
		public override ValueExpression CreateBinding ()
		{
			return new PoissonParamBinding (this);
		}

		/// <summary>
		/// Return a binding by taking into account the additional arguments.
		/// </summary>
		public override ValueExpression CreateBinding (CodeExpression[] args)
		{
			return new PoissonParamBinding (this, args);
		}

		/// <summary>
		/// Generate the members.
		/// </summary>
		public override void EmitMembers (CodeTypeMemberCollection members, GenOptions types)
		{
			// Shares the PoissonCode generator with PoissonInitialized and passes the same unit
			// and arguments.
			PoissonCode.EmitMembers (members, types, unit, arg, arg2);
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statements, GenOptions types)
		{
			PoissonCode.EmitStatements (statements, types, unit, arg, arg2);
		}

		/// <summary>
		/// Generate the code at the specified level of indentation.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statements, GenOptions types, int ind)
		{
		}

		/// <summary>
		/// Generate the initialization nodes.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statements, GenOptions types)
		{
		}

		/// <summary>
		/// Generate the finalization nodes.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statements, GenOptions types)
		{
			PoissonCode.EmitFinalization (statements, types, unit, arg, arg2);
		}

		/// <summary>
		/// Return the computation that the expression stands for.
		/// </summary>
		public override Operand Materialize()
		{
			// Only the mean argument is passed, and the function is not lifted, whatever the
			// space.
			return new Functions.PoissonParamFunction (arg);
		}

		/// <summary>
		/// Return the string representation of the object.
		/// </summary>
		public override string ToString()
		{
			return "poissonParam(" + arg + ")";
		}

		/// <summary>
		/// Each form picks the argument-taking overload only when HasArguments holds.
		/// </summary>
		protected class PoissonParamBinding: CallFrameBase, ArgumentExpression, ValueExpression
		{
			readonly PoissonParamStream owner;
			readonly CodeExpression[] args;

			public PoissonParamBinding(PoissonParamStream owner):
				this(owner, null)
			{
			}

			public PoissonParamBinding(PoissonParamStream owner, CodeExpression[] args)
			{
				this.owner = owner;
				this.args = args;
			}

			/// <summary>
			/// Requires both extra arguments and a parameterized space for the unit.
			/// </summary>
			bool HasArguments()
			{
				return args != null && owner.unit.Space ().Parameters () != null;
			}

			public virtual CodeExpression ToValueExpression()
			{
				if (!HasArguments ())
				{
					return PoissonCode.Value (owner.unit);
				}
				return PoissonCode.Value (args, owner.unit);
			}

			public virtual CodeExpression ToInitExpression()
			{
				if (!HasArguments ())
				{
					return PoissonCode.Init (owner.unit);
				}
				return PoissonCode.Init (args, owner.unit);
			}

			public virtual CodeExpression ToFinalExpression()
			{
				if (!HasArguments ())
				{
					return PoissonCode.Final (owner.unit);
				}
				return PoissonCode.Final (args, owner.unit);
			}

			public virtual CodeExpression ToNextExpression()
			{
				if (!HasArguments ())
				{
					return PoissonCode.Next (owner.unit);
				}
				return PoissonCode.Next (args, owner.unit);
			}
		}
	}
}
