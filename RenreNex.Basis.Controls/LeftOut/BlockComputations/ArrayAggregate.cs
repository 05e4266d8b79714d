using System;
using System.CodeDom;
using System.Linq;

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
	/// Represents an aggregate (min, max, sum, product or mean) over the arguments.
	/// </summary>
	public class ArrayAggregate: ComputationBase
	{
		/// <summary>
		/// Null for a node built by the public constructor. Instantiate and Reduce always supply
		/// it, and Materialize and the Emit methods read it.
		/// </summary>
		readonly EvalContext unit;
		readonly AggregateKind kind;
		readonly Operand[] args;
		/// <summary>
		/// Overwritten on every call to ValueShape or ScalarShape, and left holding the shape of
		/// the last argument examined. The Emit methods pass on whatever was stored last.
		/// </summary>
		ActionShape shape;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected ArrayAggregate(EvalContext unit, AggregateKind kind, Operand[] args)
		{
			// At least one argument is required, and the check runs in both constructors.
			System.Diagnostics.Trace.Assert (args.Length > 0, "args.Length > 0");
			this.unit = unit;
			this.kind = kind;
			this.args = args;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public ArrayAggregate(AggregateKind kind, Operand[] args)
		{
			System.Diagnostics.Trace.Assert (args.Length > 0, "args.Length > 0");
			this.unit = null;
			this.kind = kind;
			this.args = args;
		}

		/// <summary>
		/// Instantiate the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext filter)
		{
			// Instantiate flows each argument into the filter, while Reduce takes each argument's
			// value. Both build a new node for that context and leave this one unchanged.
			Operand[] items = new Operand[args.Length];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = args[i].Flow (filter);
			}
			return new ArrayAggregate (filter, kind, items);
		}

		/// <summary>
		/// Reduce the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext filter)
		{
			Operand[] items = new Operand[args.Length];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = args[i].Val (filter);
			}
			return new ArrayAggregate (filter, kind, items);
		}

		/// <summary>
		/// Each argument's shape is combined into this starting shape. Mean starts from Double;
		/// min, max, sum and product start from Integer.
		/// </summary>
		ActionShape InitialShape()
		{
			switch (kind)
			{
				case AggregateKind.Min:
				case AggregateKind.Max:
				case AggregateKind.Sum:
				case AggregateKind.Prod:
					return ActionShape.Integer;
				case AggregateKind.Mean:
					return ActionShape.Double;
				default:
					// A new AggregateKind needs a case here and in AggregateCode, or both throw.
					throw new InvalidOperationException ();
			}
		}

		ActionShape ValueShape()
		{
			ActionShape result = InitialShape ();
			for (int i = 0; i < args.Length; i++)
			{
				shape = args[i].ProductionTypeR ().Unit ();
				// A single array argument is aggregated over its elements, so its element shape is
				// the one combined, as in max(xs). With two or more arguments each one is combined
				// as a whole, as in max(a, b, c).
				if (args.Length == 1 && (object) shape is ArrayShape arrayShape)
				{
					if (!ActionShape.IsScalar (result = result.Combine (arrayShape.ElementShape ())))
					{
						// The first non-scalar result stops the loop with
						// ComputationNothing.Value. No error is raised on this path.
						return ComputationNothing.Value;
					}
				}
				else if (!ActionShape.IsScalar (result = result.Combine (shape)))
				{
					return ComputationNothing.Value;
				}
			}
			return result;
		}

		ActionShape ScalarShape()
		{
			ActionShape result = InitialShape ();
			for (int i = 0; i < args.Length; i++)
			{
				shape = args[i].ProductionTypeL ().Unit ();
				if (args.Length == 1 && (object) shape is ArrayShape arrayShape)
				{
					if (!ActionShape.IsScalar (result = result.Combine (arrayShape.ElementShape ())))
					{
						// The message tells a bad array element apart from a bad scalar argument.
						throw new CompilationError (args[i], "Expected a scalar array: " + args[i]);
					}
				}
				else if (!ActionShape.IsScalar (result = result.Combine (shape)))
				{
					throw new CompilationError (args[i], "Expected a scalar: " + args[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// Infer the value type of the expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef (ValueShape ());
		}

		/// <summary>
		/// Infer the type of the expression, requiring scalar arguments.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef (ScalarShape ());
		}

		/// <summary>
		/// Get the simulation source code.
		/// </summary>
		public override string BuildBindScript(string format)
		{
			// Each argument's script is gathered into an array literal, lifted with
			// SimulationModule.OfArray and bound to xs for the aggregate call.
			string items = TextHelpers.ToArrayLiteral (args.Select (x => x.GenerateADL (format)).ToArray ());
			return string.Format (
				"simulation.Bind(SimulationModule.OfArray({0}), function(xs) {{ return {1}; }})",
				items, AggregateCode ());
		}

		string AggregateCode()
		{
			switch (kind)
			{
				case AggregateKind.Min:
					return "simulation.Return(TranslationOptionModule.Min(xs))";
				case AggregateKind.Max:
					return "simulation.Return(TranslationOptionModule.Max(xs))";
				case AggregateKind.Sum:
					return "simulation.Return(TranslationOptionModule.Sum(xs))";
				case AggregateKind.Prod:
					return "simulation.Return(TranslationOptionModule.Prod(xs))";
				case AggregateKind.Mean:
					return "simulation.Return(TranslationOptionModule.Mean(xs))";
				default:
					throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// Return a binding.
		/// </summary>
		public override ValueExpression CreateExpression ()
		{
			return new AggregateBinding (this);
		}

		/// <summary>
		/// Return a binding by taking into account the additional arguments.
		/// </summary>
		public override ValueExpression CreateExpression (CodeExpression[] args)
		{
			return new AggregateBinding (this, args);
		}

		/// <summary>
		/// Generate the members.
		/// </summary>
		public override void EmitTypeMembers (CodeTypeMemberCollection members, GenOptions types)
		{
			ArrayAggregateCode.EmitMembers (members, types, unit);
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statements, GenOptions types)
		{
			ArrayAggregateCode.EmitStatements (statements, types, unit, kind, args, shape);
		}

		/// <summary>
		/// Generate the code at the specified level of indentation.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statements, GenOptions types, int ind)
		{
			ArrayAggregateCode.EmitStatementsAt (statements, types, ind, unit, kind, args, shape);
		}

		/// <summary>
		/// Generate the initialization nodes.
		/// </summary>
		public override void EmitDeclarations (CodeStatementCollection statements, GenOptions types)
		{
			ArrayAggregateCode.EmitInitialization (statements, types, unit, kind, args, shape);
		}

		/// <summary>
		/// Generate the finalization nodes.
		/// </summary>
		public override void EmitPostStatements (CodeStatementCollection statements, GenOptions types)
		{
			ArrayAggregateCode.EmitFinalization (statements, types, unit, kind, args, shape);
		}

		/// <summary>
		/// Return the computation that the expression stands for.
		/// </summary>
		public override Operand ResolveBlock()
		{
			// In a transact space each argument is wrapped in a ConstantPlan and the aggregate is
			// lifted with ComputationLift. Elsewhere the arguments go in directly.
			if (unit != null && unit.IsTransactSpace ())
			{
				Operand[] plans = new Operand[args.Length];
				for (int i = 0; i < plans.Length; i++)
				{
					plans[i] = new F.ConstantPlan (args[i]);
				}
				return new Blocks.ComputationLift (new App.Queueing.ArrayAggregateComputation (kind, plans));
			}
			return new App.Queueing.ArrayAggregateComputation (kind, args);
		}

		/// <summary>
		/// Return the string representation of the object.
		/// </summary>
		public override string ToString()
		{
			return App.Queueing.ArrayAggregateComputation.Describe (kind, args);
		}

		/// <summary>
		/// A null args means no extra arguments. The binding reads owner.unit, so the owner must
		/// come from Instantiate or Reduce.
		/// </summary>
		protected class AggregateBinding: ArgumentExpression, ValueExpression
		{
			readonly ArrayAggregate owner;
			readonly CodeExpression[] args;

			public AggregateBinding(ArrayAggregate owner):
				this(owner, null)
			{
			}

			public AggregateBinding(ArrayAggregate owner, CodeExpression[] args)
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
					return CodeFactory.Value (owner.unit);
				}
				return CodeFactory.Value (args, owner.unit);
			}

			public virtual CodeExpression ToInitExpression()
			{
				if (!HasArguments ())
				{
					return CodeFactory.Init (owner.unit);
				}
				return CodeFactory.Init (args, owner.unit);
			}

			public virtual CodeExpression ToFinalExpression()
			{
				if (!HasArguments ())
				{
					return CodeFactory.Final (owner.unit);
				}
				return CodeFactory.Final (args, owner.unit);
			}
		}
	}
}
