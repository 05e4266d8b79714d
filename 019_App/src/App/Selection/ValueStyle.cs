namespace App.Selection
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
