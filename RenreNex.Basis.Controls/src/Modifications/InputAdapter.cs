using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The input layer type.
	/// </summary>
	public sealed class InputAdapter : LayerType
	{
		public static readonly InputAdapter Default = new InputAdapter();

		private InputAdapter()
			: base("input")
		{
		}
	}
}
