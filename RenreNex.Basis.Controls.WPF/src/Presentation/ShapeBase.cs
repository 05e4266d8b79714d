using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Abstractions;
using App.Axes;
using ViewBase = App.Axes.ViewBase;
using App.Layout;
using App.Panels;
using App.Series;
using Captions;
using Model;

namespace Presentation {

	/// <summary>
	/// Represents a shape built on a curve.
	/// </summary>
	public abstract partial class ShapeBase :
		ConnectorBase {

		private static readonly double [] dashPattern;

		/// <summary>
		/// Creates the view.
		/// </summary>
		protected override ViewBase CreateView () {

			return new ShapeView (this);
		}

		protected override int GetSelectionIndex () {

			// The selection index is the curve's point count, so every offset derived from it
			// scales with the number of points.
			return GetCurve ().GetCount ();
		}

		/// <summary>
		/// Gets the base spacing.
		/// </summary>
		protected virtual double GetBaseSpacing () {

			return 0;
		}

		/// <summary>
		/// Gets the extended spacing.
		/// </summary>
		protected virtual double GetExtendedSpacing () {

			return 0;
		}

		/// <summary>
		/// Rises the event when the curve points are changing.
		/// </summary>
		protected virtual void OnCurveChanging (CurveShape curve, Weight weight) { }

		/// <summary>
		/// Updates the view when the curve points have been changed.
		/// </summary>
		protected virtual void ApplyVisualState (
			CurveShape curve,
			Weight weight) {

			// Changes of the curve's shape invalidate the whole view, while changes of its look
			// only refresh the host; neither happens while the element is locked.
			switch (weight) {
			case Weight.Count:
			case Weight.Closed:
			case Weight.Smooth:
			case Weight.Points:
				if (!IsLocked ()) {
					GetView ().Invalidate ();
				}

				break;
			case Weight.Style:
			case Weight.Color:
				if (!IsLocked ()) {
					GetHost ().Refresh ();
				}

				break;
			}
		}

		private void HandleCurveChanging (
			CurveShape curve,
			Weight weight) {

			OnCurveChanging (curve, weight);
		}

		private void HandleCurveChanged (
			CurveShape curve,
			Weight weight) {

			ApplyVisualState (curve, weight);
		}

		/// <summary>
		/// Gets the point count.
		/// </summary>
		public int GetIndex () {

			return GetCurve ().GetCount ();
		}

		/// <summary>
		/// Sets the point count.
		/// </summary>
		public void SetIndex (
			int value) {

			GetCurve ().SetCount (value);
		}

		/// <summary>
		/// Gets a value indicating whether the curve is closed.
		/// </summary>
		public bool IsExpanded () {

			return GetCurve ().GetIsClosed ();
		}

		/// <summary>
		/// Sets a value indicating whether the curve is closed.
		/// </summary>
		public void SetExpanded (
			bool value) {

			GetCurve ().SetIsClosed (value);
		}

		/// <summary>
		/// Gets a value indicating whether the curve is smooth.
		/// </summary>
		public bool IsVisible () {

			return GetCurve ().GetIsSmooth ();
		}

		/// <summary>
		/// Sets a value indicating whether the curve is smooth.
		/// </summary>
		public void SetVisible (
			bool value) {

			GetCurve ().SetIsSmooth (value);
		}

		public override void OnEnabledChanged (
			EventArgs e) {

			base.OnEnabledChanged (e);

			// State is restored only once the shape is loaded; before loading there are no bounds
			// to update.
			if (IsLoaded ()) {
				OnRestoreState (e);
			}
		}

		protected override void OnEnter (
			EventArgs e) {

			base.OnEnter (e);

			GetView ().Invalidate ();
		}

		protected override void OnLeave (
			EventArgs e) {

			base.OnLeave (e);

			GetView ().Invalidate ();
		}

		protected override bool HasCustomSize () {

			// Any phase other than None reports a custom size.
			return phase != Phase.None;
		}

		protected override AdornerBase GetAdorner () {

			// Only the start and end phases have an adorner; every other phase returns null.
			if (phase == Phase.Start) {
				return startAdorner;
			}

			if (phase == Phase.End) {
				return endAdorner;
			}

			return null;
		}

		protected override void OnRestoreState (
			EventArgs e) {

			// Bounds are updated before the adorners so that the adorners are placed from the new
			// bounds.
			UpdateBounds ();
			UpdateAdorners ();
		}

		protected override bool AllowResize () {

			return true;
		}

		protected override bool AllowMove () {

			return true;
		}

		protected override void SetWidthHeight (
			double width,
			double height) {

			// The size follows the curve, so setting it directly always throws even though
			// resizing is allowed.
			throw new InvalidOperationException ();
		}

		protected override void SetPosition (
			double x,
			double y) {

			// The position follows the curve, so setting it directly always throws even though
			// moving is allowed.
			throw new InvalidOperationException ();
		}

		static ShapeBase () {

			dashPattern = new double [] {
				3,
				3,
			};
		}

		/// <summary>
		/// The default view.
		/// </summary>
		protected class ShapeView :
			ConnectorBase.ConnectorView {

			private readonly ShapeBase owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public ShapeView (
				ShapeBase owner)
				: base (owner) {

				this.owner = owner;
			}
		}

		/// <summary>
		/// The adorner.
		/// </summary>
		protected class ShapeAdorner :
			TextView.TextBaseAdorner {

			private readonly ShapeBase owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public ShapeAdorner (
				ShapeBase owner)
				: base (owner) {

				this.owner = owner;
			}

			private IDisposable CreateHost (
				Canvas canvas) {

				return new ShapeAdornerHost (owner, canvas);
			}

			private class ShapeAdornerHost :
				IDisposable {

				private readonly ShapeBase owner;
				private readonly Canvas canvas;
				private readonly Shape shape;

				public ShapeAdornerHost (
					ShapeBase owner,
					Canvas canvas) {

					this.owner = owner;
					this.canvas = canvas;
					shape = CreateShape (owner);

					if (shape != null) {
						canvas.Children.Add (shape);
					}
				}

				public void Dispose () {

					if (shape != null) {
						canvas.Children.Remove (shape);
					}
				}

				private static PathFigure CreateFigure (
					ShapeBase owner) {

					PathSegment segment = CreateSegment (owner);

					// With no segment no figure is built, and callers get null.
					if (segment != null) {

						PathFigure figure = new PathFigure ();

						figure.Segments.Add (segment);
						// The figure is left open so the curve is not joined back to its start.
						figure.IsClosed = false;

						return figure;
					}

					return null;
				}
			}
		}
	}
}
