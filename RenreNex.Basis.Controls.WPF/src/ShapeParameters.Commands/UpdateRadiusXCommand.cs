namespace ShapeParameters.Commands
{
	/// <summary>
	/// The undo record of the horizontal radius of the corners of a shape.
	/// </summary>
	public class UpdateRadiusXCommand : ShapeCommand<double>
	{
		public UpdateRadiusXCommand(double value, StockFlow.Labels.ShapeBase shape)
			: base(value, shape)
		{
		}

		public UpdateRadiusXCommand(StockFlow.Labels.ShapeBase shape, double value)
			: base(shape, value)
		{
		}

		protected override void Write(StockFlow.Labels.ShapeBase shape, double value)
		{
			shape.SetRadiusX(value);
		}
	}
}
