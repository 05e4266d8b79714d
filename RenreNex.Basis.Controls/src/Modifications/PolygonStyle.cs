using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The polygon layer type.
	/// </summary>
	public sealed class PolygonStyle : LayerType
	{
		public static readonly PolygonStyle Default = new PolygonStyle();

		private PolygonStyle()
			: base("polygon")
		{
		}
	}
}
