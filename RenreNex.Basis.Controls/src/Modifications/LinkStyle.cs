using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The link layer type.
	/// </summary>
	public sealed class LinkStyle : LayerType
	{
		public static readonly LinkStyle Default = new LinkStyle();

		private LinkStyle()
			: base("link")
		{
		}
	}
}
