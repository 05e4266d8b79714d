using CodeDomAdapters;
using Core2;

namespace App.Evaluation
{
	/// <summary>
	/// A flow of a conveyor (its inflow, outflow, overflow or leakage flow), chosen by the
	/// operation applied to the conveyor's reference.
	/// </summary>
	public class BlockWrapper : App.Expressions.ComputationFunction
	{
		private readonly Operation operation;
		private readonly Expression conveyor;

		public BlockWrapper(Operation operation, Expression conveyor)
		{
			this.operation = operation;
			this.conveyor = conveyor;
		}

		public override Expression Derivative(DataUnit unit)
		{
			Expression flow = this.operation.Evaluate(this.conveyor.Simplify(), unit);
			if (flow == null)
			{
				return new ErrorMessage("The " + this.operation + " function expects a conveyor");
			}
			return flow.Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			Expression flow = this.operation.Evaluate(this.conveyor.Simplify(), unit);
			if (flow == null)
			{
				return new ErrorMessage("The " + this.operation + " function expects a conveyor");
			}
			return flow.Gradient(unit);
		}

		public override string ToString()
		{
			return this.operation + " (" + this.conveyor + ")";
		}
	}
}
