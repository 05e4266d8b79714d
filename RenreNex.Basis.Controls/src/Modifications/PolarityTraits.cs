using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The polarity layer type.
	/// </summary>
	public sealed class PolarityTraits : LayerType
	{
		public static readonly PolarityTraits dbe = new PolarityTraits();

		private PolarityTraits()
			: base("polarity")
		{
		}
	}
}
