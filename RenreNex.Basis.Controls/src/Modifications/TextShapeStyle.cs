using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The text shape layer type.
	/// </summary>
	public sealed class TextShapeStyle : LayerType
	{
		public static readonly TextShapeStyle Instance = new TextShapeStyle();

		private TextShapeStyle()
			: base("text shape")
		{
		}
	}
}
