using App.Layout;
using Factories;

namespace ShapeParameters.Commands
{
	/// <summary>
	/// The undo record of one parameter of a shape. The (value, shape) constructor keeps the value
	/// from before the change, which Attach writes back; the (shape, value) constructor keeps the
	/// value from after it, which Detach writes back. A change is a pair of these records, and
	/// records of the same parameter merge into the first earlier and the last later value.
	/// </summary>
	public abstract class ShapeCommand<T> : UndoableCommand
	{
		private readonly StockFlow.Labels.ShapeBase shape;
		private bool hasFirstValue;
		private bool hasSecondValue;
		private T firstValue;
		private T secondValue;

		protected ShapeCommand(T value, StockFlow.Labels.ShapeBase shape)
		{
			this.shape = shape;
			hasFirstValue = true;
			firstValue = value;
		}

		protected ShapeCommand(StockFlow.Labels.ShapeBase shape, T value)
		{
			this.shape = shape;
			hasSecondValue = true;
			secondValue = value;
		}

		/// <summary>
		/// Writes the value to the shape.
		/// </summary>
		protected abstract void Write(StockFlow.Labels.ShapeBase shape, T value);

		public override void Attach()
		{
			base.Attach();
			if (hasFirstValue)
			{
				Write(shape, firstValue);
			}
		}

		public override void Detach()
		{
			base.Detach();
			if (hasSecondValue)
			{
				Write(shape, secondValue);
			}
		}

		public override void CopyFrom(ChangeRecord record)
		{
			ShapeCommand<T> other = record as ShapeCommand<T>;
			if (other != null && other.GetType() == GetType() && other.shape == shape)
			{
				hasSecondValue = other.hasSecondValue;
				secondValue = other.secondValue;
			}
		}

		public override bool HasSameValue()
		{
			return hasFirstValue && hasSecondValue && Equals(firstValue, secondValue);
		}
	}
}
