namespace ShapeParameters.Commands
{
	/// <summary>
	/// The undo record of the vertical radius of the corners of a shape.
	/// </summary>
	public class UpdateRadiusYCommand : ShapeCommand<double>
	{
		public UpdateRadiusYCommand(double value, StockFlow.Labels.ShapeBase shape)
			: base(value, shape)
		{
		}

		public UpdateRadiusYCommand(StockFlow.Labels.ShapeBase shape, double value)
			: base(shape, value)
		{
		}

		protected override void Write(StockFlow.Labels.ShapeBase shape, double value)
		{
			shape.SetRadiusY(value);
		}
	}
}
