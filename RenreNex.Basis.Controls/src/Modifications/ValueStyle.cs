using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The value layer type.
	/// </summary>
	public sealed class ValueStyle : LayerType
	{
		public static readonly ValueStyle Default = new ValueStyle();

		private ValueStyle()
			: base("value")
		{
		}
	}
}
