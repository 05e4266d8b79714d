/*
 * Draws a ShapeBase whose adorner can show a start and an end arrow as lines on a WPF canvas.
 * Arrow offset and length grow with GetSelectionIndex, which ShapeBase takes from the curve's
 * point count. The adorner's host adds the arrows to the canvas when it is built and removes them
 * when disposed, so the host's lifetime bounds how long they are shown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;

using App.Axes;
using ViewBase = App.Axes.ViewBase;

namespace Presentation {

	/// <summary>
	/// Represents a shape with arrows.
	/// </summary>
	public abstract partial class BoundedShape :
		ShapeBase {

		/// <summary>
		/// Creates the view.
		/// </summary>
		protected override ViewBase CreateView () {

			return new BoundedShapeView (this);
		}

		/// <summary>
		/// Starts at 4 for index 1 and adds 1.5 per step; index 3 gives (3 - 1) * 1.5 + 4 = 7.
		/// </summary>
		private double GetArrowOffset () {

			return (GetSelectionIndex () - 1) * 1.5 + 4;
		}

		/// <summary>
		/// Starts at 12 for index 1 and adds 4 per step; index 3 gives 2 * 4 + 12 = 20.
		/// </summary>
		private double GetArrowLength () {

			return (GetSelectionIndex () - 1) * 4.0 + 12;
		}

		/// <summary>
		/// The view.
		/// </summary>
		protected class BoundedShapeView :
			ShapeBase.ShapeView {

			private readonly BoundedShape owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public BoundedShapeView (
				BoundedShape owner)
				: base (owner) {

				this.owner = owner;
			}
		}

		/// <summary>
		/// The adorner.
		/// </summary>
		protected class BoundedShapeAdorner :
			ShapeBase.ShapeAdorner {

			private readonly BoundedShape owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public BoundedShapeAdorner (
				BoundedShape owner)
				: base (owner) {

				this.owner = owner;
			}

			private IDisposable CreateHost (
				Canvas canvas) {

				return new BoundedShapeAdornerHost (owner, canvas);
			}

			private class BoundedShapeAdornerHost :
				IDisposable {

				private readonly BoundedShape owner;
				private readonly Canvas canvas;
				private readonly Shape startArrow;
				private readonly Shape endArrow;

				public BoundedShapeAdornerHost (
					BoundedShape owner,
					Canvas canvas) {

					this.owner = owner;
					this.canvas = canvas;
					// Both arrows take the owner's point coordinates once, here, so later point
					// changes need a new host to show.
					startArrow = CreateStartArrow (owner);
					endArrow = CreateEndArrow (owner);

					// An arrow is null when arrows are hidden; only built arrows are added, and
					// Dispose removes just those.
					if (startArrow != null) {
						canvas.Children.Add (startArrow);
					}

					if (endArrow != null) {
						canvas.Children.Add (endArrow);
					}
				}

				public void Dispose () {

					if (startArrow != null) {
						canvas.Children.Remove (startArrow);
					}

					if (endArrow != null) {
						canvas.Children.Remove (endArrow);
					}
				}

				private static Shape CreateStartArrow (
					BoundedShape owner) {

					if (owner.arrowsVisible) {
						return CreateLine (owner, owner.startFrom.GetX (), owner.startFrom.GetY (), owner.startTo.GetX (), owner.startTo.GetY ());
					}

					return null;
				}

				private static Shape CreateEndArrow (
					BoundedShape owner) {

					if (owner.arrowsVisible) {
						return CreateLine (owner, owner.endFrom.GetX (), owner.endFrom.GetY (), owner.endTo.GetX (), owner.endTo.GetY ());
					}

					return null;
				}
			}
		}
	}
}
