using System;
using System.CodeDom;
using Core;
using ModelGraph;

namespace App.Expressions
{
	/// <summary>
	/// A function of the model language whose meaning depends on where it is applied. It has no
	/// type or code of its own: Derivative and Gradient translate it for a unit into the
	/// expression that stands for it there, and that expression is typed and generated.
	/// </summary>
	public abstract class ComputationFunction : SamplingTermBase
	{
		protected ComputationFunction()
		{
		}

		public override Marker Simplify()
		{
			throw new InvalidOperationException(this + " must be translated before its type is known.");
		}

		public override Marker Normalize()
		{
			throw new InvalidOperationException(this + " must be translated before its type is known.");
		}

		public override string Describe(string prefix)
		{
			throw new InvalidOperationException(this + " must be translated before it is written.");
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			throw new InvalidOperationException(this + " must be translated before its code is generated.");
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
		{
			throw new InvalidOperationException(this + " must be translated before its code is generated.");
		}
	}
}
