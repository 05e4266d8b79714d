namespace ShapeParameters.Commands
{
	/// <summary>
	/// The undo record of the height of a shape.
	/// </summary>
	public class UpdateHeightCommand : ShapeCommand<double>
	{
		public UpdateHeightCommand(double value, StockFlow.Labels.ShapeBase shape)
			: base(value, shape)
		{
		}

		public UpdateHeightCommand(StockFlow.Labels.ShapeBase shape, double value)
			: base(shape, value)
		{
		}

		protected override void Write(StockFlow.Labels.ShapeBase shape, double value)
		{
			shape.SetHeight(value);
		}
	}
}
