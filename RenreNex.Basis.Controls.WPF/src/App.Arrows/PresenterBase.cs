using App.Boundaries;
using StockFlow.Connectors;

namespace App.Arrows
{
	/// <summary>
	/// Represents the connector that creates its presenter state on demand.
	/// </summary>
	public abstract class PresenterBase : Connector
	{
		private ElementState state;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public PresenterBase(string n) : base(n)
		{
		}

		/// <summary>
		/// Returns the state, creating it when needed.
		/// </summary>
		protected override ElementState CreateModel()
		{
			// The state is created lazily on first request and then reused; the check is not
			// synchronized, so two threads calling at once could each create one.
			if (this.state == null) {
				this.state = new PresenterState(this);
			}
			return this.state;
		}

		private class PresenterState : ElementState
		{
			private readonly PresenterBase owner;

			public PresenterState(PresenterBase element)
			{
				this.owner = element;
			}
		}
	}
}
