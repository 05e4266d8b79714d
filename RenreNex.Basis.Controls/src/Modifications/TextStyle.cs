using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The text layer type.
	/// </summary>
	public sealed class TextStyle : LayerType
	{
		public static readonly TextStyle Default = new TextStyle();

		private TextStyle()
			: base("text")
		{
		}
	}
}
