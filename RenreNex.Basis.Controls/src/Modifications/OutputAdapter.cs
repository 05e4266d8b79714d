using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The output layer type.
	/// </summary>
	public sealed class OutputAdapter : LayerType
	{
		public static readonly OutputAdapter Default = new OutputAdapter();

		private OutputAdapter()
			: base("output")
		{
		}
	}
}
