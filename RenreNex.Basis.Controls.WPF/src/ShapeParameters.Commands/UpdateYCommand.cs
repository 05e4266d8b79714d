namespace ShapeParameters.Commands
{
	/// <summary>
	/// The undo record of the top edge of a shape.
	/// </summary>
	public class UpdateYCommand : ShapeCommand<double>
	{
		public UpdateYCommand(double value, StockFlow.Labels.ShapeBase shape)
			: base(value, shape)
		{
		}

		public UpdateYCommand(StockFlow.Labels.ShapeBase shape, double value)
			: base(shape, value)
		{
		}

		protected override void Write(StockFlow.Labels.ShapeBase shape, double value)
		{
			shape.SetTop(value);
		}
	}
}
