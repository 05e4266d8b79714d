/*
 * Hosted control that pairs each content notification with a public event and a view redraw. A
 * content change raises VisibilityChanged and redraws InterfaceView, and clearing raises
 * ActivityChanged and redraws InterfaceView. Press and release raise their own events and redraw
 * LabelView. In each pair the event fires before the redraw. Vertical bounds are widened by a
 * margin that grows with ComputeWeighted when a top or bottom caption is present. A nested
 * renderer's attachment adds up to four shapes to a canvas and removes them on disposal.
 */
using System;
using System.Collections.Generic;

using Avalonia;
using Avalonia.Controls;

using App.Diagrams.Links;
using ShapeRendering;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// Represents a hosted control that raises events when its content changes.
	/// </summary>
	public abstract partial class EventRaisingHostControl: HostedControlBase
	{
		protected override ViewHandle CreateContext()
		{
			return new EventRaisingHostAdapter(this);
		}

		public event EventHandler VisibilityChanged;

		public event EventHandler ActivityChanged;

		public event EventHandler ContentPressed;

		public event EventHandler ContentReleased;

		/// <summary>
		/// Invokes only when at least one handler is attached, so raising with no subscribers does
		/// nothing; the other three raisers follow the same pattern.
		/// </summary>
		private void RaiseVisibilityChanged(EventArgs j)
		{
			if (this.VisibilityChanged != null)
			{
				this.VisibilityChanged(this, j);
			}
		}

		private void RaiseActivityChanged(EventArgs j)
		{
			if (this.ActivityChanged != null)
			{
				this.ActivityChanged(this, j);
			}
		}

		private void RaiseContentPressed(EventArgs j)
		{
			if (this.ContentPressed != null)
			{
				this.ContentPressed(this, j);
			}
		}

		private void RaiseContentReleased(EventArgs j)
		{
			if (this.ContentReleased != null)
			{
				this.ContentReleased(this, j);
			}
		}

		private void UpdateInterfaceOnChanged(EventArgs j)
		{
			this.InterfaceView.Redraw();
		}

		private void UpdateInterfaceOnCleared(EventArgs j)
		{
			this.InterfaceView.Redraw();
		}

		private void UpdateLabelOnPressed(EventArgs j)
		{
			this.LabelView.Redraw();
		}

		private void UpdateLabelOnReleased(EventArgs j)
		{
			this.LabelView.Redraw();
		}

		/// <summary>
		/// An override that skips the base call loses both the VisibilityChanged event and the
		/// interface redraw.
		/// </summary>
		protected virtual void OnContentChanged(EventArgs j)
		{
			this.RaiseVisibilityChanged(j);
			this.UpdateInterfaceOnChanged(j);
		}

		protected virtual void OnContentCleared(EventArgs j)
		{
			this.RaiseActivityChanged(j);
			this.UpdateInterfaceOnCleared(j);
		}

		/// <summary>
		/// Press and release redraw LabelView rather than InterfaceView.
		/// </summary>
		protected virtual void OnContentPressed(EventArgs j)
		{
			this.RaiseContentPressed(j);
			this.UpdateLabelOnPressed(j);
		}

		protected virtual void OnContentReleased(EventArgs j)
		{
			this.RaiseContentReleased(j);
			this.UpdateLabelOnReleased(j);
		}

		private double HorizontalMargin
		{
			// Grows by 1.7 for each weight step above 1: a weight of 1 gives 12.0, and a weight of
			// 3 gives 2 × 1.7 + 12 = 15.4.
			get { return (this.ComputeWeighted() - 1) * 1.7 + 12.0; }
		}

		private double VerticalMargin
		{
			// Grows by 0.7 for each step above 1: a weight of 1 gives 7.0, and a weight of 3 gives
			// 8.4.
			get { return (this.ComputeWeighted() - 1) * 0.7 + 7.0; }
		}

		protected override double GetLowerBound()
		{
			// Adds the vertical margin only when a top caption exists; at a weight of 3 a base
			// bound of 10 becomes 18.4.
			return base.GetLowerBound() + (this.HasTopCaption ? this.VerticalMargin : 0.0);
		}

		protected override double GetUpperBound()
		{
			// Same rule for the bottom caption, again using VerticalMargin.
			return base.GetUpperBound() + (this.HasBottomCaption ? this.VerticalMargin : 0.0);
		}

		protected override bool ShouldRedraw()
		{
			return this.shouldRedraw;
		}

		protected override bool IsLocked()
		{
			return this.isLocked;
		}

		protected bool IsInteractive
		{
			get { return this.isInteractive; }
		}

		protected bool IsFocusable
		{
			get { return this.isFocusable; }
		}

		protected class EventRaisingHostAdapter: ViewBase.ViewPresenter
		{
			private readonly EventRaisingHostControl owner;

			public EventRaisingHostAdapter(EventRaisingHostControl j) : base(j)
			{
				this.owner = j;
			}
		}

		protected partial class EventRaisingHostRenderer: ViewBase.CanvasOverlay
		{
			private readonly EventRaisingHostControl owner;

			public EventRaisingHostRenderer(EventRaisingHostControl j) : base(j)
			{
				this.owner = j;
			}

			private IDisposable CreateAttachment(Canvas j)
			{
				return new EventRaisingHostAttachment(this.owner, j);
			}

			/// <summary>
			/// Represents a drawing container.
			/// </summary>
			private partial class EventRaisingHostAttachment: IDisposable
			{
				private readonly EventRaisingHostControl owner;
				private readonly Canvas canvas;
				private readonly Control firstShape;
				private readonly Control secondShape;
				private readonly Control thirdShape;
				private readonly Control fourthShape;

				/// <summary>
				/// Shapes are added in first-to-fourth order, so later shapes come later in the
				/// canvas's child list; a null from any factory is skipped.
				/// </summary>
				public EventRaisingHostAttachment(EventRaisingHostControl j, Canvas n)
				{
					this.owner = j;
					this.canvas = n;
					this.firstShape = CreateFirstShape(j);
					this.secondShape = CreateSecondShape(j);
					this.thirdShape = CreateThirdShape(j);
					this.fourthShape = CreateFourthShape(j);
					if (this.firstShape != null) {
						n.Children.Add(this.firstShape);
					}
					if (this.secondShape != null) {
						n.Children.Add(this.secondShape);
					}
					if (this.thirdShape != null) {
						n.Children.Add(this.thirdShape);
					}
					if (this.fourthShape != null) {
						n.Children.Add(this.fourthShape);
					}
				}

				/// <summary>
				/// Releases all resources used by this object.
				/// </summary>
				public void Dispose()
				{
					// Removes exactly the shapes the constructor added, skipping the same nulls.
					if (this.firstShape != null) {
						this.canvas.Children.Remove(this.firstShape);
					}
					if (this.secondShape != null) {
						this.canvas.Children.Remove(this.secondShape);
					}
					if (this.thirdShape != null) {
						this.canvas.Children.Remove(this.thirdShape);
					}
					if (this.fourthShape != null) {
						this.canvas.Children.Remove(this.fourthShape);
					}
				}
			}
		}
	}
}
