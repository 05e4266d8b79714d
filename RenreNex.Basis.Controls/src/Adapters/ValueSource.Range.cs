using Diagrams.Parameters;
using App.Diagrams.Links;
using Collections;

namespace Adapters
{
	/// <summary>
	/// The handler of a change of a value source's range.
	/// </summary>
	public delegate void RectangleChangedHandler(ValueSource source, BorderFlags flags);

	public abstract partial class ValueSource
	{
		private readonly Bounds range = new Bounds();

		protected ValueSource(string name) : base(name)
		{
		}

		/// <summary>
		/// The range of the source: start and length across, position and value down.
		/// </summary>
		public Bounds GetBounds()
		{
			return range;
		}

		public void AddChanging(RectangleChangedHandler handler)
		{
			Changing += handler;
		}

		public void RemoveChanging(RectangleChangedHandler handler)
		{
			Changing -= handler;
		}

		public void AddChanged(RectangleChangedHandler handler)
		{
			Changed += handler;
		}

		public void RemoveChanged(RectangleChangedHandler handler)
		{
			Changed -= handler;
		}

		/// <summary>
		/// The view of a value source: drawn again when its range changes.
		/// </summary>
		protected class ValueContext : ViewHandle
		{
			public ValueContext(ValueSource source) : base(source)
			{
			}
		}
	}
}
