using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The name traits layer type.
	/// </summary>
	public sealed class NameTraits : LayerType
	{
		public static readonly NameTraits dba = new NameTraits();

		private NameTraits()
			: base("name traits")
		{
		}
	}
}
