using System;

using App.Blocks;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;

namespace App.Evaluation
{
	/// <summary>
	/// Defines the operator <c>LinkChain</c> which is a function
	/// without parameters returning an instance of the 'LinkChain' type.
	/// </summary>
	public class LinkChainCreateTerm : ComputationFunction
	{
		/// <summary>
		/// Shared across instances and both modes; names look like "(create-link-chain-1)".
		/// </summary>
		private static long counter;

		/// <summary>
		/// Selects the queueing discipline; only Value0 through Value3 have a display form.
		/// </summary>
		private readonly Option discipline;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public LinkChainCreateTerm(Option discipline)
		{
			this.discipline = discipline;
		}

		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			return this.Create(unit);
		}

		/// <summary>
		/// Provides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			return this.Create(unit);
		}

		/// <summary>
		/// Each call creates a new chain node, so repeated uses never share a chain.
		/// </summary>
		private Expression Create(DataUnit unit)
		{
			var context = unit.GetContext();
			var index = counter++;
			var name = string.Concat("(create-link-chain-", index.ToString(), ")");
			var builder = new TimerNode(context, name);
			var value = builder.Value().Lookup("(value)");
			
			unit.GetInputs().AddUnit(value);
			// The discipline is passed to the chain construction unchanged.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new App.Translation.LinkChainSpec(this.discipline)));

			return new MapReference(value);
		}

		public override string ToString()
		{
			switch (this.discipline)
			{
				case Option.Value0:
					return "LinkChain.createFIFO()";
				case Option.Value1:
					return "LinkChain.createLIFO()";
				case Option.Value2:
					return "LinkChain.createSIRO()";
				case Option.Value3:
					return "LinkChain.createByPriorities()";
			}

			// Any other discipline value makes ToString throw, even though construction and
			// translation accept it.
			throw new InvalidOperationException();
		}

		static LinkChainCreateTerm()
		{
			counter = 1L;
		}
	}
}
