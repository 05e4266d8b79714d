/*
 * Base for labelled graphic controls that turns the label's nine-way alignment into Avalonia
 * layout values and keeps the label in step with state changes. The constructor subscribes to
 * LabelInterface's two state events. Private handlers pass only the edge kind on to overridable
 * methods, which call ComputeAverage for certain kinds and redraw LabelView unless
 * InvalidationFlag is set. Attach and detach render hooks run ComputeAverage inside
 * BeginUpdate/EndUpdate before calling base. A nested behavior ties every move and resize
 * permission to the owner's IsFixed flag, and its attachment keeps one element on a canvas for as
 * long as it lives.
 */
using System;
using System.Collections.Generic;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

using App.Selection;
using App.Tabs;
using Modifications;
using Panels;
using ShapeRendering;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// Represents a graphic element that has the text label.
	/// </summary>
	public abstract partial class AlignedControlBase: GraphicSelfConnectedControl, IDataElement, ILabelInterface
	{
		/// <summary>
		/// Drops the layer argument and forwards only the edge kind, so overrides never learn which
		/// layer raised the event.
		/// </summary>
		private void HandleFirstStateChanged(LabelLayer j, EdgeKind l)
		{
			this.OnFirstStateChanged(l);
		}

		private void HandleSecondStateChanged(LabelLayer j, EdgeKind l)
		{
			this.OnSecondStateChanged(l);
		}

		/// <summary>
		/// Empty hook: the first state event has no effect unless a subclass overrides this.
		/// </summary>
		protected virtual void OnFirstStateChanged(EdgeKind j)
		{
		}

		/// <summary>
		/// Base runs first, and only Rows or Columns trigger ComputeAverage; the label redraw
		/// follows for every grid kind unless InvalidationFlag is set.
		/// </summary>
		protected override void OnModeChanged(GridKind j)
		{
			base.OnModeChanged(j);
			if (j == GridKind.Rows || j == GridKind.Columns)
			{
				this.ComputeAverage();
			}
			if (!this.InvalidationFlag)
			{
				this.LabelView.Redraw();
			}
		}

		/// <summary>
		/// Start and End trigger ComputeAverage, and any other edge kind only redraws; while
		/// InvalidationFlag is set even that redraw is skipped for this change.
		/// </summary>
		protected virtual void OnSecondStateChanged(EdgeKind j)
		{
			if (j == EdgeKind.Start || j == EdgeKind.End)
			{
				this.ComputeAverage();
			}
			if (!this.InvalidationFlag)
			{
				this.LabelView.Redraw();
			}
		}

		protected virtual void OnContentRefreshed(EventArgs j)
		{
			if (!this.InvalidationFlag)
			{
				this.LabelView.Redraw();
			}
		}

		/// <summary>
		/// Gets the label settings.
		/// </summary>
		public LayoutSettings GetLayoutSettings()
		{
			return this.LabelInterface;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected AlignedControlBase(string j) : base(j)
		{
			// Subscribing in the constructor means label state changes reach the handlers from the
			// moment the instance exists.
			LabelInterface.FirstStateChanged += new RecordHandler(this.HandleFirstStateChanged);
			LabelInterface.SecondStateChanged += new RecordHandler(this.HandleSecondStateChanged);
		}

		private int GetLabelLength()
		{
			// Integer division rounds half the line count up: 3 lines give (1+3)/2 = 2, 4 lines
			// give 5/2 = 2, and no lines give 0. Math.Max keeps the result from dropping below
			// zero.
			return Math.Max(0, LabelText.HasLines ? ((1 + LabelText.LineCount) / 2) : 0);
		}

		public override void OnAttachedRender(EventArgs j)
		{
			// Recalculates only when the control is added and its text is visible, and does so
			// before base runs.
			if (base.IsAdded && base.IsTextVisible)
			{
				base.BeginUpdate();
				this.ComputeAverage();
				base.EndUpdate();
			}
			base.OnAttachedRender(j);
		}

		public override void OnDetachedRender(EventArgs j)
		{
			// Mirrors the attach case with the visibility test inverted: the recalculation happens
			// only when the control is added and its text is hidden.
			if (base.IsAdded && !base.IsTextVisible)
			{
				base.BeginUpdate();
				this.ComputeAverage();
				base.EndUpdate();
			}
			base.OnDetachedRender(j);
		}

		/// <summary>
		/// Gets the horizontal alignment.
		/// </summary>
		protected HorizontalAlignment GetHorizontalAlignment()
		{
			// Groups the alignments by column, so BottomRight, for example, gives Right. Any value
			// outside the nine listed throws ArgumentException.
			switch (LabelInterface.Alignment) {
				case UIAlignment.BottomLeft:
				case UIAlignment.Left:
				case UIAlignment.TopLeft:
					return HorizontalAlignment.Left;
				case UIAlignment.Bottom:
				case UIAlignment.Center:
				case UIAlignment.Top:
					return HorizontalAlignment.Center;
				case UIAlignment.BottomRight:
				case UIAlignment.Right:
				case UIAlignment.TopRight:
					return HorizontalAlignment.Right;
				default:
					throw new ArgumentException("Invalid alignment: " + LabelInterface.Alignment.ToString());
			}
		}

		/// <summary>
		/// Gets the vertical alignment.
		/// </summary>
		protected VerticalAlignment GetVerticalAlignment()
		{
			// Reads the same nine values by row: TopRight gives Top, Right gives Center and
			// BottomLeft gives Bottom; other values throw.
			switch (LabelInterface.Alignment) {
				case UIAlignment.TopLeft:
				case UIAlignment.Top:
				case UIAlignment.TopRight:
					return VerticalAlignment.Top;
				case UIAlignment.Left:
				case UIAlignment.Center:
				case UIAlignment.Right:
					return VerticalAlignment.Center;
				case UIAlignment.BottomLeft:
				case UIAlignment.Bottom:
				case UIAlignment.BottomRight:
					return VerticalAlignment.Bottom;
				default:
					throw new ArgumentException("Invalid alignment: " + LabelInterface.Alignment.ToString());
			}
		}

		/// <summary>
		/// Returns the text alignment for the label.
		/// </summary>
		protected TextAlignment GetTextAlignment()
		{
			// Uses the same column grouping as GetHorizontalAlignment, so text alignment and
			// horizontal placement agree for every valid value.
			switch (LabelInterface.Alignment) {
				case UIAlignment.BottomLeft:
				case UIAlignment.Left:
				case UIAlignment.TopLeft:
					return TextAlignment.Left;
				case UIAlignment.Bottom:
				case UIAlignment.Center:
				case UIAlignment.Top:
					return TextAlignment.Center;
				case UIAlignment.BottomRight:
				case UIAlignment.Right:
				case UIAlignment.TopRight:
					return TextAlignment.Right;
				default:
					throw new ArgumentException("Invalid alignment: " + LabelInterface.Alignment.ToString());
			}
		}

		protected partial class AlignedControlBehavior: GraphicSelfConnectedControl.ViewAdapterBase
		{
			private readonly AlignedControlBase owner;

			public AlignedControlBehavior(AlignedControlBase l) : base(l)
			{
				this.owner = l;
			}

			/// <summary>
			/// All eight Allows properties return the same value, so a fixed owner blocks every
			/// resize and move at once, and an unfixed one permits them all.
			/// </summary>
			protected override bool AllowsHorizontalResize
			{
				get { return !this.owner.IsFixed; }
			}

			protected override bool AllowsVerticalResize
			{
				get { return !this.owner.IsFixed; }
			}

			protected override bool AllowsHorizontalMove
			{
				get { return !this.owner.IsFixed; }
			}

			protected override bool AllowsVerticalMove
			{
				get { return !this.owner.IsFixed; }
			}

			protected override bool AllowsDiagonalResize
			{
				get { return !this.owner.IsFixed; }
			}

			protected override bool AllowsDiagonalMove
			{
				get { return !this.owner.IsFixed; }
			}

			protected override bool AllowsEdgeResize
			{
				get { return !this.owner.IsFixed; }
			}

			protected override bool AllowsEdgeMove
			{
				get { return !this.owner.IsFixed; }
			}

			private IDisposable CreateAttachment(Canvas l)
			{
				return new AlignedControlAttachment(this.owner, l);
			}

			/// <summary>
			/// Represents a drawing container.
			/// </summary>
			private partial class AlignedControlAttachment: IDisposable
			{
				private readonly AlignedControlBase owner;
				private readonly Canvas canvas;
				private readonly Control element;

				/// <summary>
				/// The element is added only when CreateElement returns one, and Dispose removes
				/// that same element, so its time on the canvas matches the attachment's lifetime.
				/// </summary>
				public AlignedControlAttachment(AlignedControlBase l, Canvas m)
				{
					this.owner = l;
					this.canvas = m;
					this.element = CreateElement(l);
					if (this.element != null) {
						m.Children.Add(this.element);
					}
				}

				/// <summary>
				/// Releases all resources used by this object.
				/// </summary>
				public void Dispose()
				{
					if (this.element != null) {
						this.canvas.Children.Remove(this.element);
					}
				}
			}
		}
	}
}
