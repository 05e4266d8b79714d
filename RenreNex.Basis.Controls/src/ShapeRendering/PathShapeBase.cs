/*
 * Base for diagram elements drawn as a single path, whose point count, fill flag and closed flag
 * all live in ShapeData. Input actions arrive through two private forwarders: one reaches an empty
 * hook, and the other redraws InterfaceView for outer link kinds or LabelView for inner ones. Each
 * render pass rebuilds the path by updating fill and then closing, but only once the element is
 * added. Starting or ending a render redraws the interface. Offset and scale requests are refused
 * with an exception. The nested renderer's attachment keeps one shape on a canvas and can build an
 * open, single-segment figure.
 */
using System;
using System.Collections.Generic;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

using Adapters;
using App.Diagrams.Links;
using App.Selection;
using Collections;
using Modifications;
using Panels;

namespace ShapeRendering
{
	/// <summary>
	/// Represents a diagram element that is drawn as a path.
	/// </summary>
	public abstract partial class PathShapeBase: GraphicInterfaceControl
	{
		/// <summary>
		/// Shared by all instances and set once in the static constructor.
		/// </summary>
		private static readonly double[] dashPattern;

		protected override ViewHandle CreateHandler()
		{
			return new PathShapeAdapter(this);
		}

		/// <summary>
		/// Gets the number of points of the shape data.
		/// </summary>
		protected override int Thickness
		{
			// Thickness here is the point count, so anything sized from Thickness, such as
			// ScaledShapeBase's desired size, grows with the number of points.
			get { return this.ShapeData.PointCount; }
		}

		/// <summary>
		/// Gets the extra width.
		/// </summary>
		protected virtual double ExtraWidth
		{
			get { return 0; }
		}

		/// <summary>
		/// Gets the extra height.
		/// </summary>
		protected virtual double ExtraHeight
		{
			get { return 0; }
		}

		protected virtual void OnInputAction(CurveStyle l, LinkKind m)
		{
		}

		/// <summary>
		/// Redraws the interface or the label depending on the link kind.
		/// </summary>
		protected virtual void HandleInputAction(CurveStyle l, LinkKind m)
		{
			// Left, Right, Top and Bottom redraw the interface; InnerLeft and InnerRight redraw
			// the label; any other kind does nothing. Both redraws are skipped while
			// InvalidationFlag is set.
			switch (m) {
				case LinkKind.Left:
				case LinkKind.Right:
				case LinkKind.Top:
				case LinkKind.Bottom:
					{
						if (!this.InvalidationFlag)
						{
							this.InterfaceView.Redraw();
						}
						break;
					}
				case LinkKind.InnerLeft:
				case LinkKind.InnerRight:
					{
						if (!this.InvalidationFlag)
						{
							this.LabelView.Redraw();
						}
						break;
					}
			}
		}

		/// <summary>
		/// Both forwarders pass their arguments unchanged to the virtual methods, so subclass
		/// overrides take effect through them.
		/// </summary>
		private void ForwardInputAction(CurveStyle l, LinkKind m)
		{
			this.OnInputAction(l, m);
		}

		private void ForwardHandleInputAction(CurveStyle l, LinkKind m)
		{
			this.HandleInputAction(l, m);
		}

		/// <summary>
		/// Gets or sets the number of points.
		/// </summary>
		public int PointCount
		{
			// No backing field: reads and writes go straight to ShapeData, as do IsFilled and
			// IsClosedShape below.
			get { return this.ShapeData.PointCount; }
			set { this.ShapeData.PointCount = value; }
		}

		/// <summary>
		/// Gets or sets whether the shape is filled.
		/// </summary>
		public bool IsFilled
		{
			get { return this.ShapeData.IsFilled; }
			set { this.ShapeData.IsFilled = value; }
		}

		/// <summary>
		/// Gets or sets whether the shape is closed.
		/// </summary>
		public bool IsClosedShape
		{
			get { return this.ShapeData.IsClosed; }
			set { this.ShapeData.IsClosed = value; }
		}

		public override void OnRenderPass(EventArgs l)
		{
			base.OnRenderPass(l);
			// Base runs first, and the path is rebuilt only when the element is added, so earlier
			// render passes leave it untouched.
			if (base.IsAdded)
			{
				this.RebuildPath(l);
			}
		}

		protected override void OnStartRender(EventArgs l)
		{
			base.OnStartRender(l);
			this.InterfaceView.Redraw();
		}

		protected override void OnEndRender(EventArgs l)
		{
			base.OnEndRender(l);
			this.InterfaceView.Redraw();
		}

		protected override bool HasFigureKind
		{
			// True for any kind other than None, while ActiveFigure yields a figure only for Start
			// and End and null otherwise.
			get { return this.figureKind != AlignKind.None; }
		}

		protected override FigureModel ActiveFigure
		{
			get
			{
				if (this.figureKind == AlignKind.Start)
				{
					return this.startFigure;
				}
				if (this.figureKind == AlignKind.End)
				{
					return this.endFigure;
				}
				return null;
			}
		}

		/// <summary>
		/// Fill is updated before closing, and the event argument is not used.
		/// </summary>
		protected override void RebuildPath(EventArgs l)
		{
			this.UpdateFill();
			this.UpdateClosing();
		}

		protected override bool SupportsFill
		{
			get { return true; }
		}

		protected override bool SupportsClosing
		{
			get { return true; }
		}

		protected override void ApplyOffset(double l, double m)
		{
			// Any offset or scale request on a path shape throws, so callers must not send these
			// operations here.
			throw new InvalidOperationException();
		}

		protected override void ApplyScale(double l, double m)
		{
			throw new InvalidOperationException();
		}

		static PathShapeBase()
		{
			dashPattern = new double[] { 3.0, 3.0 };
		}

		protected class PathShapeAdapter: GraphicInterfaceControl.InterfaceAdapter
		{
			private readonly PathShapeBase owner;

			public PathShapeAdapter(PathShapeBase l) : base(l)
			{
				this.owner = l;
			}
		}

		protected partial class PathShapeRenderer: ShapeDisplay.Renderer
		{
			private readonly PathShapeBase owner;

			public PathShapeRenderer(PathShapeBase l) : base(l)
			{
				this.owner = l;
			}

			private IDisposable CreateAttachment(Canvas l)
			{
				return new PathShapeAttachment(this.owner, l);
			}

			/// <summary>
			/// Represents a drawing container.
			/// </summary>
			private partial class PathShapeAttachment: IDisposable
			{
				private readonly PathShapeBase owner;
				private readonly Canvas canvas;
				private readonly Control shape;

				public PathShapeAttachment(PathShapeBase l, Canvas m)
				{
					this.owner = l;
					this.canvas = m;
					this.shape = CreateShape(l);
					if (this.shape != null) {
						m.Children.Add(this.shape);
					}
				}

				/// <summary>
				/// Releases all resources used by this object.
				/// </summary>
				public void Dispose()
				{
					if (this.shape != null) {
						this.canvas.Children.Remove(this.shape);
					}
				}

				private static PathFigure CreateFigure(PathShapeBase l)
				{
					// Wraps the one segment in a new open figure; when CreateSegment returns null,
					// no figure is made and null is returned.
					PathSegment m = CreateSegment(l);
					if (m != null) {
						PathFigure o = new PathFigure();
						o.Segments.Add(m);
						o.IsClosed = false;
						return o;
					}
					return null;
				}
			}
		}
	}
}
