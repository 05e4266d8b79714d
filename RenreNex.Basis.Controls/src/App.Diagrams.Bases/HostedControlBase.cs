using Modifications;
using ShapeRendering;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// Represents a view that holds its own control state.
	/// </summary>
	public abstract partial class HostedControlBase: ViewBase
	{
		private ControlState state;

		protected HostedControlBase(string j) : base(j)
		{
			// Each host creates its state once at construction and exposes it through
			// ComputeAverage, which never returns a different object.
			this.state = new ControlState(this);
		}

		private ModificationState CurrentModification
		{
			get { return this.Context.Modification; }
		}

		protected ControlState ComputeAverage
		{
			get { return this.state; }
		}
	}
}
