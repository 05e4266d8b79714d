using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// A flow of a conveyor (its inflow, outflow, overflow or leakage flow), chosen by the
	/// operation applied to the conveyor's reference. Its translation is a mapper, which applies
	/// the operation once the type of the conveyor is known.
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
			global::Model.Mapper mapper = global::Model.Mapper.Create(unit, this.operation, this.conveyor);
			unit.GetInputs().AddUnit(mapper.Result());
			return new global::Expressions.MapReference(mapper.Result());
		}

		public override Expression Gradient(DataUnit unit)
		{
			global::Model.Mapper mapper = global::Model.Mapper.CreateUnscaled(unit, this.operation, this.conveyor);
			unit.GetInputs().AddUnit(mapper.Result());
			return new global::Expressions.MapReference(mapper.Result());
		}

		public override string ToString()
		{
			return this.operation + " (" + this.conveyor + ")";
		}
	}
}
