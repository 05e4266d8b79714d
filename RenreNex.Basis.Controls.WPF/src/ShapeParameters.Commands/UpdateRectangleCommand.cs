namespace ShapeParameters.Commands
{
	/// <summary>
	/// The undo record of the whole box of a shape.
	/// </summary>
	public class UpdateRectangleCommand : ShapeCommand<ShapeRectangle>
	{
		public UpdateRectangleCommand(ShapeRectangle value, StockFlow.Labels.ShapeBase shape)
			: base(value, shape)
		{
		}

		public UpdateRectangleCommand(StockFlow.Labels.ShapeBase shape, ShapeRectangle value)
			: base(shape, value)
		{
		}

		protected override void Write(StockFlow.Labels.ShapeBase shape, ShapeRectangle value)
		{
			shape.SetRectangle(value);
		}
	}
}
