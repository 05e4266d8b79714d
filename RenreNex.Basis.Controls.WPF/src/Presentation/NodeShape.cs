using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using App.Axes;
using ViewBase = App.Axes.ViewBase;

namespace Presentation {

	/// <summary>
	/// Represents a shape with points.
	/// </summary>
	public abstract partial class NodeShape :
		BoundedShape {

		private readonly Point [] points;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public NodeShape (
			string name)
			: base (name) {

			// The shape always holds exactly three points, which are drawn as a polygon.
			points = new Point [3];
		}

		/// <summary>
		/// Creates the view.
		/// </summary>
		protected override ViewBase CreateView () {

			return new NodeShapeView (this);
		}

		private double GetPointOffset () {

			// The offset grows by 1.5 for every point after the first. For example, three points
			// give 2 × 1.5 + 7 = 10.
			return (GetSelectionIndex () - 1) * 1.5 + 7;
		}

		private double GetPointSpacing () {

			// The spacing grows by 1.5 per point after the first on top of PointSpacing. For
			// example, three points give PointSpacing + 3.
			return (GetSelectionIndex () - 1) * 1.5 + PointSpacing;
		}

		/// <summary>
		/// Gets the base spacing.
		/// </summary>
		protected override double GetBaseSpacing () {

			return base.GetBaseSpacing ();
		}

		/// <summary>
		/// Gets the extended spacing.
		/// </summary>
		protected override double GetExtendedSpacing () {

			// The point spacing is added only when the curve is closed; an open curve keeps the
			// base extended spacing.
			return base.GetExtendedSpacing () + (IsExpanded () ? GetPointSpacing () : 0);
		}

		/// <summary>
		/// The view.
		/// </summary>
		protected class NodeShapeView :
			ShapeBase.ShapeView {

			private readonly NodeShape owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public NodeShapeView (
				NodeShape owner)
				: base (owner) {

				this.owner = owner;
			}
		}

		/// <summary>
		/// The adorner.
		/// </summary>
		protected class NodePointAdorner :
			ShapeBase.ShapeAdorner {

			private readonly NodeShape owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public NodePointAdorner (
				NodeShape owner)
				: base (owner) {

				this.owner = owner;
			}

			private IDisposable CreateHost (
				Canvas canvas) {

				return new NodePointAdornerHost (owner, canvas);
			}

			/// <summary>
			/// The host owns the polygon it adds to the canvas and removes the same polygon when
			/// disposed.
			/// </summary>
			private class NodePointAdornerHost :
				IDisposable {

				private readonly NodeShape owner;
				private readonly Canvas canvas;
				private readonly Shape shape;

				public NodePointAdornerHost (
					NodeShape owner,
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

				private static Shape CreateShape (
					NodeShape owner) {

					// Hidden points yield no polygon, so nothing is added to or removed from the
					// canvas.
					if (owner.pointsVisible) {
						return CreatePolygon (owner, owner.points);
					}

					return null;
				}
			}
		}
	}
}
