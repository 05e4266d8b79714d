using App.Selection;

namespace Modifications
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
