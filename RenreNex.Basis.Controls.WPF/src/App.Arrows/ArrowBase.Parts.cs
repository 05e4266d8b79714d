namespace App.Arrows
{
	public abstract partial class ArrowBase
	{
		/// <summary>
		/// The state of the arrow's layer: its box grown by half its line.
		/// </summary>
		protected class ArrowState : GraphicElement.OffsetLayout
		{
			public ArrowState(ArrowBase arrow)
				: base(arrow)
			{
			}
		}
	}
}
