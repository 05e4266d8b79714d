namespace App.Arrows
{
	public abstract partial class ArrowBase2
	{
		/// <summary>
		/// The context the arrow pair is edited in.
		/// </summary>
		protected class ArrowPresenter : ConnectorContext
		{
			public ArrowPresenter(ArrowBase2 arrow)
				: base(arrow)
			{
			}
		}
	}
}
