using ShapeRendering;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// The state a hosted control keeps of itself: the modification of its presenter.
	/// </summary>
	public class ControlState
	{
		private readonly HostedControlBase owner;

		public ControlState(HostedControlBase owner)
		{
			this.owner = owner;
		}

		public HostedControlBase Owner
		{
			get { return owner; }
		}
	}
}
