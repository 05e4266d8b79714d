/*
 * A shape node whose settings (segment mode, enabled, size and locked) live in its shape layer
 * state, and whose handles follow the segment mode. The constructor subscribes to that layer's
 * changes. Create, load and reset rebuild the layout; move, resize, restyle and selection only
 * invalidate the view. The view widens its bounds by half the outline size on every side. Helper
 * classes add handles to a canvas and remove them again when disposed.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using App.Diagrams.Links;
using App.Selection;
using Modifications;
using Panels;

namespace ShapeRendering
{
	/// <summary>
	/// Represents a shape whose outline can be resized and reshaped with handles.
	/// </summary>
	public abstract partial class ResizableShape : ShapeNodeBase
	{
		private IHandleSet resizeHandles;

		private IHandleSet reshapeHandles;

		protected override ViewHandle CreateAdorner ()
		{
			return new ViewBase (this);
		}

		protected ResizableShape (string name) : base (name)
		{
			// This virtual call runs before any derived constructor body, so an override of
			// GetState must not depend on fields that a derived constructor sets.
			GetState ().AddChangedHandler (new SourceHandler (HandleStateChanged));
		}

		/// <summary>
		/// Called when the state of the shape layer has been changed.
		/// </summary>
		protected virtual void OnStateChanged (GridKind kind)
		{
			switch (kind) {
			case GridKind.Created:
			case GridKind.Loaded:
			case GridKind.Reset:
				GetLayout ().Rebuild ();
				return;
			case GridKind.Moved:
			case GridKind.Resized:
			case GridKind.Restyled:
			case GridKind.Selected:
			case GridKind.Deselected:
				GetView ().Invalidate ();
				return;
			default:
				// An unlisted kind throws NotSupportedException, so each new GridKind value needs
				// a case here.
				throw new NotSupportedException ();
			}
		}

		private void HandleStateChanged (ShapeLayer layer, GridKind kind)
		{
			OnStateChanged (kind);
		}

		/// <summary>
		/// None of these properties holds state of its own; each reads or writes the shape layer
		/// through GetState on every access.
		/// </summary>
		public SegmentKind Mode {
			get {
				return GetState ().Segment;
			}
			set {
				GetState ().Segment = value;
			}
		}

		public bool IsEnabled {
			get {
				return GetState ().IsEnabled;
			}
			set {
				GetState ().IsEnabled = value;
			}
		}

		public int Size {
			get {
				return GetState ().Size;
			}
			set {
				GetState ().Size = value;
			}
		}

		public bool IsLocked {
			get {
				return GetState ().IsLocked;
			}
			set {
				GetState ().IsLocked = value;
			}
		}

		private IHandleSet ResizeHandles {
			get {
				// The handle set is created on first request and cached, so switching modes back
				// and forth reuses the same object.
				if (resizeHandles == null) {
					resizeHandles = new ShapeBehaviorA (this);
				}
				return resizeHandles;
			}
		}

		private IHandleSet ReshapeHandles {
			get {
				if (reshapeHandles == null) {
					reshapeHandles = new ShapeBehaviorB (this);
				}
				return reshapeHandles;
			}
		}

		protected override IHandleSet GetHandleSet ()
		{
			// The segment is read on each call, so changing Mode switches the handle set at once,
			// and any segment other than straight or polyline throws InvalidOperationException.
			switch (GetState ().Segment) {
			case SegmentKind.Straight:
				return ResizeHandles;
			case SegmentKind.Polyline:
				return ReshapeHandles;
			default:
				throw new InvalidOperationException ();
			}
		}

		protected override void OnAfterLayout (EventArgs e)
		{
			base.OnAfterLayout (e);
			// Both layout and render end by invalidating the view so that it draws again.
			GetView ().Invalidate ();
		}

		protected override void OnAfterRender (EventArgs e)
		{
			base.OnAfterRender (e);
			GetView ().Invalidate ();
		}

		/// <summary>
		/// The view that widens its bounds by half of the outline size.
		/// </summary>
		protected class ViewBase : ShapeView
		{
			private readonly ResizableShape owner;

			public ViewBase (ResizableShape owner) : base (owner)
			{
				this.owner = owner;
			}

			protected override int LeftOffset {
				get {
					// Integer division drops the odd half: a size of 5 widens each side by 2, and
					// a size of 1 by 0.
					return base.LeftOffset + owner.Size / 2;
				}
			}

			protected override int TopOffset {
				get {
					return base.TopOffset + owner.Size / 2;
				}
			}

			protected override int RightOffset {
				get {
					return base.RightOffset + owner.Size / 2;
				}
			}

			protected override int BottomOffset {
				get {
					return base.BottomOffset + owner.Size / 2;
				}
			}
		}

		protected partial class ViewAdapterBase : ShapeViewAdapter
		{
			private readonly ResizableShape owner;

			public ViewAdapterBase (ResizableShape owner) : base (owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Each helper returns an IDisposable whose Dispose takes its handles off the canvas
			/// again.
			/// </summary>
			private IDisposable CreateCornerHandles (Canvas canvas)
			{
				return new CornerHandles (owner, canvas);
			}

			private IDisposable CreateHandleAttachment (Canvas canvas)
			{
				return new HandleAttachment (owner, canvas);
			}

			private IDisposable CreateSecondHandleAttachment (Canvas canvas)
			{
				return new HandleAttachment (owner, canvas);
			}

			private partial class HandleAttachment : IDisposable
			{
				private readonly ResizableShape shape;

				private readonly Canvas canvas;

				private readonly Control handle;

				public HandleAttachment (ResizableShape shape, Canvas canvas)
				{
					this.shape = shape;
					this.canvas = canvas;
					// When CreateHandle gives null, nothing is added, and Dispose then removes
					// nothing.
					handle = CreateHandle (shape);
					if (handle != null) {
						canvas.Children.Add (handle);
					}
				}

				public void Dispose ()
				{
					if (handle != null) {
						canvas.Children.Remove (handle);
					}
				}
			}

			private partial class CornerHandles : IDisposable
			{
				private readonly ResizableShape shape;

				private readonly Canvas canvas;

				private readonly Shape bottomRight;

				private readonly Shape bottomLeft;

				private readonly Shape topLeft;

				private readonly Shape topRight;

				public CornerHandles (ResizableShape shape, Canvas canvas)
				{
					this.shape = shape;
					this.canvas = canvas;
					bottomRight = CreateBottomRight (shape);
					bottomLeft = CreateBottomLeft (shape);
					topLeft = CreateTopLeft (shape);
					topRight = CreateTopRight (shape);
					// All four corners are added at construction, and Dispose removes the same
					// four objects.
					canvas.Children.Add (bottomRight);
					canvas.Children.Add (bottomLeft);
					canvas.Children.Add (topLeft);
					canvas.Children.Add (topRight);
				}

				public void Dispose ()
				{
					canvas.Children.Remove (bottomRight);
					canvas.Children.Remove (bottomLeft);
					canvas.Children.Remove (topLeft);
					canvas.Children.Remove (topRight);
				}

				private static Shape CreateBottomRight (ResizableShape shape)
				{
					// CreateCorner receives six coordinates offset 5 inward: with Right 100 and
					// Bottom 50 they are 100, 45, 95, 45, 95, 50.
					return CreateCorner (shape, shape.Right, shape.Bottom - 5d, shape.Right - 5d, shape.Bottom - 5d, shape.Right - 5d, shape.Bottom);
				}

				private static Shape CreateBottomLeft (ResizableShape shape)
				{
					return CreateCorner (shape, shape.Left + 5d, shape.Bottom, shape.Left + 5d, shape.Bottom - 5d, shape.Left, shape.Bottom - 5d);
				}

				private static Shape CreateTopLeft (ResizableShape shape)
				{
					// Top corners offset down by 5 where bottom corners offset up, so the
					// coordinates of every corner stay within the shape's bounds.
					return CreateCorner (shape, shape.Left + 5d, shape.Top, shape.Left + 5d, shape.Top + 5d, shape.Left, shape.Top + 5d);
				}

				private static Shape CreateTopRight (ResizableShape shape)
				{
					return CreateCorner (shape, shape.Right - 5d, shape.Top, shape.Right - 5d, shape.Top + 5d, shape.Right, shape.Top + 5d);
				}
			}
		}

		protected class ShapeProxy : IHandleSet
		{
			private readonly ResizableShape owner;

			protected ResizableShape Owner {
				get {
					return owner;
				}
			}

			internal ShapeProxy (ResizableShape owner)
			{
				this.owner = owner;
			}
		}

		protected class ShapeBehaviorA : ShapeProxy, IResizeHandles
		{
			public ShapeBehaviorA (ResizableShape owner) : base (owner)
			{
			}
		}

		/// <summary>
		/// Deriving from ShapeBehaviorA makes the reshape handle set an IResizeHandles as well.
		/// </summary>
		protected class ShapeBehaviorB : ShapeBehaviorA, IReshapeHandles
		{
			public ShapeBehaviorB (ResizableShape owner) : base (owner)
			{
			}
		}
	}
}
