namespace ShapeParameters.Commands
{
	/// <summary>
	/// The undo record of the left edge of a shape.
	/// </summary>
	public class UpdateXCommand : ShapeCommand<double>
	{
		public UpdateXCommand(double value, StockFlow.Labels.ShapeBase shape)
			: base(value, shape)
		{
		}

		public UpdateXCommand(StockFlow.Labels.ShapeBase shape, double value)
			: base(shape, value)
		{
		}

		protected override void Write(StockFlow.Labels.ShapeBase shape, double value)
		{
			shape.SetLeft(value);
		}
	}
}
