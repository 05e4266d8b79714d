namespace App.Selection
{
	/// <summary>
	/// The rectangle shape layer type.
	/// </summary>
	public sealed class RectangleShapeStyle : LayerType
	{
		public static readonly RectangleShapeStyle Instance = new RectangleShapeStyle();

		private RectangleShapeStyle()
			: base("rectangle shape")
		{
		}
	}
}
