namespace ShapeParameters
{
	/// <summary>
	/// Handles a parameter of a shape that is about to change or has changed.
	/// </summary>
	public delegate void ShapeEventHandler(StockFlow.Labels.ShapeBase shape, ShapeProperty property);
}
