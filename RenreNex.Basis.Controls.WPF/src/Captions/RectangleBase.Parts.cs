using System.Windows;

using App.Axes;
using App.Layout;

namespace Captions
{
	public abstract partial class RectangleBase
	{
		private RectangleValue container = new RectangleValue(0, 0, 80, 40);

		/// <summary>
		/// Creates the rectangle with the given name.
		/// </summary>
		protected RectangleBase(string name)
			: base(name)
		{
		}

		public void AddValueChanged(Abstractions.RectangleChangedEventHandler handler)
		{
			ValueChanged += handler;
		}

		public void RemoveValueChanged(Abstractions.RectangleChangedEventHandler handler)
		{
			ValueChanged -= handler;
		}

		public void AddStateChanged(Abstractions.RectangleChangedEventHandler handler)
		{
			StateChanged += handler;
		}

		public void RemoveStateChanged(Abstractions.RectangleChangedEventHandler handler)
		{
			StateChanged -= handler;
		}

		/// <summary>
		/// Returns whether the changes of the rectangle are recorded now: while it is on a host
		/// and not being updated.
		/// </summary>
		protected bool IsRecording()
		{
			return GetHost() != null && !base.IsLocked();
		}

		/// <summary>
		/// Records the change in the history of the rectangle's host.
		/// </summary>
		protected void Record(UndoableCommand change)
		{
			Update(change);
		}

		/// <summary>
		/// Moves the rectangle.
		/// </summary>
		public void SetValue(Point position)
		{
			if (container.GetPosition() != position)
			{
				OnRectangleChanging(Abstractions.Options.Position);
				container.SetPosition(position);
				OnRectangleChanged(Abstractions.Options.Position);
			}
		}

		/// <summary>
		/// Resizes the rectangle.
		/// </summary>
		public void SetValue(Size size)
		{
			if (container.GetSize() != size)
			{
				OnRectangleChanging(Abstractions.Options.Size);
				container.SetSize(size);
				OnRectangleChanged(Abstractions.Options.Size);
			}
		}

		/// <summary>
		/// Sets the whole box of the rectangle.
		/// </summary>
		public void SetValue(RectangleValue value)
		{
			if (container != value)
			{
				OnRectangleChanging(Abstractions.Options.Bounds);
				container = value;
				OnRectangleChanged(Abstractions.Options.Bounds);
			}
		}

		/// <summary>
		/// The view of the rectangle: the layout of its box.
		/// </summary>
		protected class RectangleView : ViewAdapter
		{
			private readonly RectangleBase rectangle;

			public RectangleView(RectangleBase rectangle)
				: base(rectangle)
			{
				this.rectangle = rectangle;
			}

			protected override Rect ComputeBounds()
			{
				RectangleValue box = rectangle.container;
				return new Rect(box.GetLeft(), box.GetTop(), System.Math.Max(0, box.GetWidth()), System.Math.Max(0, box.GetDepth()));
			}
		}
	}
}
