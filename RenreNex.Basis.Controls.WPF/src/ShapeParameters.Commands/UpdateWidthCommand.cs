namespace ShapeParameters.Commands
{
	/// <summary>
	/// The undo record of the width of a shape.
	/// </summary>
	public class UpdateWidthCommand : ShapeCommand<double>
	{
		public UpdateWidthCommand(double value, StockFlow.Labels.ShapeBase shape)
			: base(value, shape)
		{
		}

		public UpdateWidthCommand(StockFlow.Labels.ShapeBase shape, double value)
			: base(shape, value)
		{
		}

		protected override void Write(StockFlow.Labels.ShapeBase shape, double value)
		{
			shape.SetWidth(value);
		}
	}
}
