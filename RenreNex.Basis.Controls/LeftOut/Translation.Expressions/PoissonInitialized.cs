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
	/// Represents the Poisson random value with an optional second argument.
	/// </summary>
	public class PoissonInitialized: BlockComputations.DoubleSpaceExpression
	{
		/// <summary>
		/// The optional second argument lives in the base class as arg2. Instantiate and Reduce
		/// treat a null arg2 as absent.
		/// </summary>
		readonly Operand arg;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected PoissonInitialized(EvalContext unit, Operand arg, Operand arg2):
			base(unit, arg2)
		{
			this.arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public PoissonInitialized(Operand arg)
		{
			this.arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public PoissonInitialized(Operand arg, Operand arg2):
			base(arg2)
		{
			this.arg = arg;
		}

		/// <summary>
		/// Instantiate the expression in the specified context.
		/// </summary>
		public override ExpressionNode Instantiate(EvalContext filter)
		{
			// The second argument is taken by value in both Instantiate and Reduce, while the
			// first is flowed in Instantiate. A null arg2 stays null.
			if (arg2 == null)
			{
				return new PoissonInitialized (filter, arg.Flow (filter), null);
			}
			return new PoissonInitialized (filter, arg.Flow (filter), arg2.Val (filter));
		}

		/// <summary>
		/// Reduce the expression in the specified context.
		/// </summary>
		public override ExpressionNode Reduce(EvalContext filter)
		{
			if (arg2 == null)
			{
				return new PoissonInitialized (filter, arg.Val (filter), null);
			}
			return new PoissonInitialized (filter, arg.Val (filter), arg2.Val (filter));
		}

		/// <summary>
		/// Infer the value type of the expression.
		/// </summary>
		public override TypeRef InferValueType()
		{
			// Only the first argument is checked here. The base class decides the rest of the
			// type.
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
			// A non-scalar first argument fails before the base class's own checks run.
			if (!arg.ProductionTypeL ().IsScalar ())
			{
				throw new CompilationError (arg, "The argument must be a scalar expression");
			}
			return base.InferScalarType ();
		}

		/// <summary>
		/// Get the simulation source code.
		/// </summary>
		public override string ToSimulationCode(string format)
		{
			// Only the first argument appears in the script, bound to mu. arg2 has no script form.
			return string.Format ("simulation.Bind({0}, function(mu) {{ return {1}; }})", arg.GenerateADL (format), PoissonCodeText ());
		}

		string PoissonCodeText()
		{
			return "simulation.Return(TranslationOptionModule.Poisson(mu))";
		}

		/// <summary>
		/// Return a binding.
		/// </summary>
		public override ValueExpression CreateBinding ()
		{
			return new PoissonInitializedBinding (this);
		}

		/// <summary>
		/// Return a binding by taking into account the additional arguments.
		/// </summary>
		public override ValueExpression CreateBinding (CodeExpression[] args)
		{
			return new PoissonInitializedBinding (this, args);
		}

		/// <summary>
		/// Generate the members.
		/// </summary>
		public override void EmitMembers (CodeTypeMemberCollection members, GenOptions types)
		{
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
			PoissonCode.EmitStatementsAt (statements, types, ind, unit, arg, arg2);
		}

		/// <summary>
		/// Generate the initialization nodes.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statements, GenOptions types)
		{
			PoissonCode.EmitInitialization (statements, types, unit, arg, arg2);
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
			// Reads unit, so the node must come from Instantiate or Reduce. In a transact space
			// the PoissonFunction is lifted with ComputationLift.
			if (unit.IsTransactSpace ())
			{
				return new Blocks.ComputationLift (new Functions.PoissonFunction (arg, arg2));
			}
			return new Functions.PoissonFunction (arg, arg2);
		}

		/// <summary>
		/// Return the string representation of the object.
		/// </summary>
		public override string ToString()
		{
			// For arguments x and y the text is "poisson (x, y)" without a unit. In a transact
			// space it is "init (poisson:name (x, y))". A unit with a source uses the source's
			// name.
			string args = arg2 != null ? "(" + arg + ", " + arg2 + ")" : "(" + arg + ")";
			if (unit == null)
			{
				return "poisson " + args;
			}
			if (unit.IsTransactSpace ())
			{
				return "init (poisson:" + unit.Name ().ToString () + " " + args + ")";
			}
			if (unit.HasSource ())
			{
				return "poisson:" + unit.Source ().Name ().ToString () + " " + args;
			}
			return "poisson:" + unit.Name ().ToString () + " " + args;
		}

		protected class PoissonInitializedBinding: CallFrameBase, ArgumentExpression, ValueExpression
		{
			readonly PoissonInitialized owner;
			readonly CodeExpression[] args;

			public PoissonInitializedBinding(PoissonInitialized owner):
				this(owner, null)
			{
			}

			public PoissonInitializedBinding(PoissonInitialized owner, CodeExpression[] args)
			{
				this.owner = owner;
				this.args = args;
			}

			/// <summary>
			/// The argument-taking forms are used only when extra arguments were given and the
			/// unit's space declares parameters.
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

			/// <summary>
			/// Next follows the same rule as the other forms, so all four agree on the use of extra
			/// arguments.
			/// </summary>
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
