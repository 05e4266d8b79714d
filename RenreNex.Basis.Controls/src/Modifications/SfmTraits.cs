using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The stock and flow layer type.
	/// </summary>
	public sealed class SfmTraits : LayerType
	{
		public static readonly SfmTraits dax = new SfmTraits();

		private SfmTraits()
			: base("stock and flow")
		{
		}
	}
}
