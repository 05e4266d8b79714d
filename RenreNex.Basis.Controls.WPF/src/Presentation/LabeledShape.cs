using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using App.Panels;
using Factories;
using Flows;
using Model;

namespace Presentation {

	/// <summary>
	/// Represents a shape with a label.
	/// </summary>
	public abstract class LabeledShape :
		ResizableNode, IStyledShape, ITextStyled {

		private void HandleTextChanging (
			LabelElement label,
			Sizing sizing) {

			OnTextChanging (sizing);
		}

		private void HandleTextChanged (
			LabelElement label,
			Sizing sizing) {

			OnTextChanged (sizing);
		}

		/// <summary>
		/// Rises the event when the label is changing.
		/// </summary>
		protected virtual void OnTextChanging (
			Sizing sizing) {
		}

		protected override void HandleModeChanged (
			Placement placement) {

			base.HandleModeChanged (placement);

			// Only outline and border width changes realign the shape; every mode change refreshes the
			// host unless the shape is locked.
			if (placement == Placement.Shape || placement == Placement.BorderWidth) {
				Snap ();
			}

			if (!IsLocked ()) {
				GetHost ().Refresh ();
			}
		}

		/// <summary>
		/// Updates the shape when the label has been changed.
		/// </summary>
		protected virtual void OnTextChanged (
			Sizing sizing) {

			// Only text and font changes alter the label's size, so only they realign the shape.
			if (sizing == Sizing.A || sizing == Sizing.B) {
				Snap ();
			}

			if (!IsLocked ()) {
				GetHost ().Refresh ();
			}
		}

		/// <summary>
		/// Updates the shape when the text style has been changed.
		/// </summary>
		protected virtual void OnTextStyleChanged (
			EventArgs e) {

			if (!IsLocked ()) {
				GetHost ().Refresh ();
			}
		}

		/// <summary>
		/// Gets the style.
		/// </summary>
		public LabelElement GetStyle () {

			// The label serves as both the shape style and the text style.
			return GetLabel ();
		}

		/// <summary>
		/// Gets the text style.
		/// </summary>
		public LabelElement GetTextStyle () {

			return GetLabel ();
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected LabeledShape (
			string name)
			: base (name) {

			// The handlers are attached in the constructor and never removed here, so the label
			// holds them for the shape's lifetime.
			GetLabel ().AddRenderedHandler (new FocusHandler (this.HandleTextChanging));
			GetLabel ().AddMeasuredHandler (new FocusHandler (this.HandleTextChanged));
		}

		private int GetIndent () {

			// Half the border thickness, rounded down by integer division, is reserved when the
			// border is visible. For example, a thickness of 3 gives (1 + 3) / 2 = 2, and a hidden
			// border gives 0.
			return Math.Max (0, GetBorder ().IsVisible () ? (1 + GetBorder ().GetThickness ()) / 2 : 0);
		}

		/// <summary>
		/// Realignment is bracketed by BeginUpdate and EndUpdate, and it runs before the base
		/// handler so that handler sees the realigned shape.
		/// </summary>
		public override void OnEnabledChanged (EventArgs e) {

			if (IsLoaded () && IsAttached ()) {

				BeginUpdate ();
				Snap ();
				EndUpdate ();
			}

			base.OnEnabledChanged (e);
		}

		public override void OnParentChanged (EventArgs e) {

			// Like the enabled handler, this one realigns only when the shape is loaded and
			// attached.
			if (IsLoaded () && IsAttached ()) {

				BeginUpdate ();
				Snap ();
				EndUpdate ();
			}

			base.OnParentChanged (e);
		}

		/// <summary>
		/// Gets the horizontal alignment of the label.
		/// </summary>
		protected HorizontalAlignment HandleSize () {

			Tool alignment = GetLabel ().GetStyle2 ();

			// Each of the nine alignments maps to its column; any other value throws.
			switch (alignment) {
			case Tool.TopLeft:
			case Tool.MiddleLeft:
			case Tool.BottomLeft:
				return HorizontalAlignment.Left;
			case Tool.TopCenter:
			case Tool.MiddleCenter:
			case Tool.BottomCenter:
				return HorizontalAlignment.Center;
			case Tool.TopRight:
			case Tool.MiddleRight:
			case Tool.BottomRight:
				return HorizontalAlignment.Right;
			}

			// The message reads the alignment again instead of using the local copy.
			throw new ArgumentException (
				"Invalid alignment: " + GetLabel ().GetStyle2 ().ToString ());
		}

		/// <summary>
		/// Gets the vertical alignment of the label.
		/// </summary>
		protected VerticalAlignment GetVerticalAlignment () {

			Tool alignment = GetLabel ().GetStyle2 ();

			// Each of the nine alignments maps to its row; any other value throws.
			switch (alignment) {
			case Tool.TopLeft:
			case Tool.TopCenter:
			case Tool.TopRight:
				return VerticalAlignment.Top;
			case Tool.MiddleLeft:
			case Tool.MiddleCenter:
			case Tool.MiddleRight:
				return VerticalAlignment.Center;
			case Tool.BottomLeft:
			case Tool.BottomCenter:
			case Tool.BottomRight:
				return VerticalAlignment.Bottom;
			}

			throw new ArgumentException (
				"Invalid alignment: " + GetLabel ().GetStyle2 ().ToString ());
		}

		/// <summary>
		/// Gets the text alignment of the label.
		/// </summary>
		protected TextAlignment GetTextAlignment () {

			Tool alignment = GetLabel ().GetStyle2 ();

			// Each alignment maps to the text alignment of its column; any other value throws.
			switch (alignment) {
			case Tool.TopLeft:
			case Tool.MiddleLeft:
			case Tool.BottomLeft:
				return TextAlignment.Left;
			case Tool.TopCenter:
			case Tool.MiddleCenter:
			case Tool.BottomCenter:
				return TextAlignment.Center;
			case Tool.TopRight:
			case Tool.MiddleRight:
			case Tool.BottomRight:
				return TextAlignment.Right;
			}

			throw new ArgumentException (
				"Invalid alignment: " + GetLabel ().GetStyle2 ().ToString ());
		}

		/// <summary>
		/// The view.
		/// </summary>
		protected class LabeledShapeView :
			ResizableNode.ResizeHandleDecorator {

			private readonly LabeledShape owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public LabeledShapeView (
				LabeledShape owner)
				: base (owner) {

				this.owner = owner;
			}

			/// <summary>
			/// A frozen shape refuses every interaction: entering, leaving, editing, resizing,
			/// moving, selecting and deselecting.
			/// </summary>
			protected override bool CanEnter () {

				return !owner.IsFrozen ();
			}

			protected override bool CanLeave () {

				return !owner.IsFrozen ();
			}

			protected override bool CanEnterEdit () {

				return !owner.IsFrozen ();
			}

			protected override bool CanExitEdit () {

				return !owner.IsFrozen ();
			}

			protected override bool CanResize () {

				return !owner.IsFrozen ();
			}

			protected override bool CanMove () {

				return !owner.IsFrozen ();
			}

			protected override bool CanSelect () {

				return !owner.IsFrozen ();
			}

			protected override bool CanDeselect () {

				return !owner.IsFrozen ();
			}

			private IDisposable CreateHost (
				Canvas canvas) {

				return new LabeledShapeAdornerHost (owner, canvas);
			}

			private class LabeledShapeAdornerHost :
				IDisposable {

				private readonly LabeledShape owner;
				private readonly Canvas canvas;
				private readonly Shape shape;

				public LabeledShapeAdornerHost (
					LabeledShape owner,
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
			}
		}
	}
}
