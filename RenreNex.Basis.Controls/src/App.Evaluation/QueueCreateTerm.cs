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
	/// Defines the property <c>Queue.create</c> which is a function
	/// without parameters that returns a queue.
	/// </summary>
	public class QueueCreateTerm : ComputationFunction
	{
		/// <summary>
		/// Shared across instances and both modes; names look like "(create-queue-1)".
		/// </summary>
		private static long counter;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public QueueCreateTerm()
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
		/// Each call creates a new queue node, so every use yields its own queue.
		/// </summary>
		private Expression Create(DataUnit unit)
		{
			var context = unit.GetContext();
			var index = counter++;
			var name = string.Concat("(create-queue-", index.ToString(), ")");
			var builder = new TimerNode(context, name);
			var value = builder.Value().Lookup("(value)");
			
			unit.GetInputs().AddUnit(value);
			// The queue is built through the init unit of the value.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new QueueOption()));

			return new MapReference(value);
		}

		public override string ToString()
		{
			return "Queue.create()";
		}

		static QueueCreateTerm()
		{
			counter = 1L;
		}
	}
}
