using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The text rectangle layer type.
	/// </summary>
	public sealed class TextRectangleStyle : LayerType
	{
		public static readonly TextRectangleStyle Instance = new TextRectangleStyle();

		private TextRectangleStyle()
			: base("text rectangle")
		{
		}
	}
}
