using Panels;

namespace ShapeRendering
{
	/// <summary>
	/// Represents an element that creates its adapter on first use.
	/// </summary>
	public abstract class LazyAdapterHost: ShapeElement
	{
		public LazyAdapterHost(string k) : base(k)
		{
		}

		protected override ElementAdapter GetOrCreateAdapter
		{
			get
			{
				// The adapter is created on first access and reused afterwards; this is not
				// guarded against concurrent first calls.
				if (this.Adapter == null)
				{
					this.Adapter = new LazyAdapter(this);
				}
				return this.Adapter;
			}
		}

		private class LazyAdapter: ElementAdapter
		{
			private readonly LazyAdapterHost host;

			public LazyAdapter(LazyAdapterHost k)
			{
				this.host = k;
			}
		}
	}
}
