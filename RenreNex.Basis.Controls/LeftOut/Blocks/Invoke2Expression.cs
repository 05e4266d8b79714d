using System;

using App.Expressions;
using BlockExpressions;
using Core;
using Expressions;
using Invocation;
using Operands;

namespace Blocks
{
	/// <summary>
	/// Represents the two-argument function.
	/// </summary>
	public class Invoke2Expression : ExpressionTranslator
	{
		private static long SourceIDToken = 1;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public Invoke2Expression (Func<Operand, Operand, Operand> invoker, Operand arg1, Operand arg2)
		{
			Invoker = invoker;
			Argument1 = arg1;
			Argument2 = arg2;
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			return Build (specs, true);
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			return Build (specs, false);
		}

		/// <summary>
		/// When resolve is true (Translate), the resolved proxy is registered and returned. When
		/// false (TranslateDirect), the proxy itself is used.
		/// </summary>
		private Operand Build (EvalContext specs, bool resolve)
		{
			Space space = specs.GetSpace ();
			string name = "(invoke2-" + (SourceIDToken++) + ")";

			DerivedSpace simulation = new DerivedSpace (space, name);
			// All four fields live in a derived space named "(invoke2-N)" from the shared counter.
			EvalContext arg1 = simulation.GetEntityPrototype ().Field ("(arg1)");
			EvalContext arg2 = simulation.GetEntityPrototype ().Field ("(arg2)");
			EvalContext result = simulation.GetEntityPrototype ().Field ("(result)");
			EvalContext proxy = simulation.GetEntityPrototype ().Field ("(proxy)");

			// Both arguments must be ExpressionNode; otherwise the cast throws
			// InvalidCastException.
			arg1.SetEntity ((ExpressionNode)Argument1);
			arg2.SetEntity ((ExpressionNode)Argument2);
			// The invoker is applied once here to wrappers over the argument fields, so the result
			// refers to those fields rather than to the original operands.
			result.SetEntity ((ExpressionNode)Invoker (new ExpressionWrapper (arg1), new ExpressionWrapper (arg2)));
			// The proxy step keeps the invoker and the original arguments as well as the result
			// field.
			proxy.SetEntity (new Invoke2Step (result, Invoker, Argument1, Argument2));

			EvalContext target = resolve ? proxy.Resolve () : proxy;
			specs.GetChildren ().Add (target);

			// The argument fields are sealed only after all entities are set and the target is
			// registered.
			arg1.Seal ();
			arg2.Seal ();

			return new ExpressionWrapper (target);
		}

		/// <summary>
		/// Flatten the lambda.
		/// </summary>
		public override Operand Expand ()
		{
			// Expand and every ApplyTo overload expand Argument1 together with Argument2 first.
			// The invoker is then applied to the expanded pair, and any further application is
			// applied to its result.
			return Argument1.ExpandWith ((Operand arg1, Operand arg2) => Eval (arg1, arg2), Argument2);
		}

		/// <summary>
		/// Flatten the lambda and apply it to the argument.
		/// </summary>
		public override Operand ApplyTo (Operand arg)
		{
			return Argument1.ExpandWith ((Operand arg1, Operand arg2) => Invoker (arg1, arg2).ApplyTo (arg), Argument2);
		}

		/// <summary>
		/// Arity reduction.
		/// </summary>
		public override Operand ApplyTo (Func<Operand, Operand> arg)
		{
			return Argument1.ExpandWith ((Operand arg1, Operand arg2) => Invoker (arg1, arg2).ApplyTo (arg), Argument2);
		}

		/// <summary>
		/// Arity reduction.
		/// </summary>
		public override Operand ApplyTo (Func<Operand, Operand, Operand> arg1, Operand arg2)
		{
			return Argument1.ExpandWith ((Operand x, Operand y) => Invoker (x, y).ApplyTo (arg1, arg2), Argument2);
		}

		/// <summary>
		/// Arity reduction.
		/// </summary>
		public override Operand ApplyTo (Func<Operand, Operand, Operand, Operand> arg1, Operand arg2, Operand arg3)
		{
			return Argument1.ExpandWith ((Operand x, Operand y) => Invoker (x, y).ApplyTo (arg1, arg2, arg3), Argument2);
		}

		/// <summary>
		/// Arity reduction.
		/// </summary>
		public override Operand ApplyTo (Func<Operand, Operand, Operand, Operand, Operand> arg1, Operand arg2, Operand arg3, Operand arg4)
		{
			return Argument1.ExpandWith ((Operand x, Operand y) => Invoker (x, y).ApplyTo (arg1, arg2, arg3, arg4), Argument2);
		}

		/// <summary>
		/// Arity reduction.
		/// </summary>
		public override Operand ApplyTo (Func<Operand, Operand, Operand, Operand, Operand, Operand> arg1, Operand arg2, Operand arg3, Operand arg4, Operand arg5)
		{
			return Argument1.ExpandWith ((Operand x, Operand y) => Invoker (x, y).ApplyTo (arg1, arg2, arg3, arg4, arg5), Argument2);
		}

		private Operand Eval (Operand arg1, Operand arg2)
		{
			return Invoker (arg1, arg2).Expand ();
		}

		/// <summary>
		/// Return the string representation of the lambda.
		/// </summary>
		public override string ToString ()
		{
			// The text is fixed and does not show the arguments.
			return "invoke2..";
		}

		/// <summary>
		/// The original invoker.
		/// </summary>
		protected Func<Operand, Operand, Operand> Invoker;

		/// <summary>
		/// The first construction argument.
		/// </summary>
		protected Operand Argument1;

		/// <summary>
		/// The second construction argument.
		/// </summary>
		protected Operand Argument2;
	}
}
