using App.Blocks;
using App.Expressions;
using App.Translation;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;

namespace App.Evaluation
{
	/// <summary>
	/// Defines the property <c>MatchChain.create</c> which is a function
	/// without parameters that returns an instance of the 'MatchChain' type.
	/// </summary>
	public class MatchChainCreateTerm : ComputationFunction
	{
		/// <summary>
		/// Shared across instances and both modes; names look like "(create-match-chain-1)".
		/// </summary>
		private static long counter;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public MatchChainCreateTerm()
		{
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
		/// Each call creates a new chain node, so every use yields its own match chain.
		/// </summary>
		private Expression Create(DataUnit unit)
		{
			var context = unit.GetContext();
			var index = counter++;
			var name = string.Concat("(create-match-chain-", index.ToString(), ")");
			var builder = new TimerNode(context, name);
			var value = builder.Value().Lookup("(value)");
			
			unit.GetInputs().AddUnit(value);
			// The chain is built through the init unit of the value.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new MatchChainOption()));

			return new MapReference(value);
		}

		public override string ToString()
		{
			return "MatchChain.create()";
		}

		static MatchChainCreateTerm()
		{
			counter = 1L;
		}
	}
}
