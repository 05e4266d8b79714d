using App.Expressions;
using BlockExpressions;
using BlockComputations;
using Core;
using Expressions;
using Operands;
using Synchronization;

namespace Blocks
{
	/// <summary>
	/// This is a class that represents the unit which denotes the integ(diff, init).
	/// </summary>
	public class IntegBlock : ExpressionTranslator
	{
		private static long SourceIDToken = 1;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public IntegBlock (Operand arg1, Operand arg2)
		{
			Arg1 = arg1;
			Arg2 = arg2;
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// Translate yields only the translated initial value (Arg2). The integration machinery
			// is built only by TranslateDirect.
			return this.Arg2.Translate (specs);
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			Space space = specs.GetSpace ();
			string name = "(integ-" + (SourceIDToken++) + ")";

			// The delay and synch spaces are named after the derived space, for example
			// "(integ-1).(delay)" and "(integ-1).(singular)", which ties them to one integral.
			DerivedSpace proxySpace = new DerivedSpace (space, name);
			DelaySpace delaySpace = new DelaySpace (specs.GetSpace (), proxySpace.GetName () + ".(delay)");
			SynchSpace synchSpace = new SynchSpace (specs.GetSpace (), proxySpace.GetName () + ".(singular)");

			EvalContext proxy = proxySpace.GetEntityPrototype ().Field ("(value)");
			EvalContext delay = delaySpace.GetEntityPrototype ().Field ("(diff)");
			EvalContext synch = synchSpace.GetEntityPrototype ().Field ("(synch)");

			EvalContext entity = proxySpace.GetEntityPrototype ().Field ("(entity)");

			// The proxy is resolved before it is registered as a child. The result of Resolve is
			// not used.
			proxy.Resolve ();
			specs.GetChildren ().Add (proxy);

			// The main computation gets all four fields and the initial value. Both steps refer
			// back to it.
			IntegComputation eproxy = new IntegComputation (proxy, delay, synch, entity, Arg2);
			IntegComputation.SynchStep eproxy1 = new IntegComputation.SynchStep (eproxy, Arg1);
			IntegComputation.EntityStep eproxy2 = new IntegComputation.EntityStep (eproxy);

			// The delay field holds the derivative. The cast requires Arg1 to be an
			// ExpressionNode.
			delay.SetEntity ((ExpressionNode)Arg1);
			synch.SetEntity (eproxy1);
			entity.SetEntity (eproxy2);

			// The proxy is set up last, after every field its computation refers to has an entity.
			proxy.SetKind (ScalarKind.Direct);
			proxy.SetEntity (eproxy);

			return new ExpressionWrapper (proxy);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString ()
		{
			return "integ (" + Arg1 + ", " + Arg2 + ")";
		}

		/// <summary>
		/// The derivative.
		/// </summary>
		private Operand Arg1;

		/// <summary>
		/// The initial value.
		/// </summary>
		private Operand Arg2;
	}
}
