using System;

using App.Axes;

namespace Presentation {

	/// <summary>
	/// Represents a shape that raises change events.
	/// </summary>
	public abstract partial class ObservableShape :
		TextShape {

		/// <summary>
		/// The events are private, so handlers are attached only through AddChanged and
		/// RemoveChanged or AddCompleted and RemoveCompleted.
		/// </summary>
		private event EventHandler changed;
		private event EventHandler completed;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public ObservableShape (
			string name)
			: base (name) {
		}

		/// <summary>
		/// Gets the model.
		/// </summary>
		public Flows.ShapeElement GetModel () {

			return Data;
		}

		/// <summary>
		/// Adds a handler of the changed event.
		/// </summary>
		public void AddChanged (
			EventHandler handler) {

			changed += handler;
		}

		/// <summary>
		/// Removes a handler of the changed event.
		/// </summary>
		public void RemoveChanged (
			EventHandler handler) {

			changed -= handler;
		}

		/// <summary>
		/// Adds a handler of the completed event.
		/// </summary>
		public void AddCompleted (
			EventHandler handler) {

			completed += handler;
		}

		/// <summary>
		/// Removes a handler of the completed event.
		/// </summary>
		public void RemoveCompleted (
			EventHandler handler) {

			completed -= handler;
		}

		/// <summary>
		/// Rises the changed event.
		/// </summary>
		protected virtual void OnChanged (
			EventArgs e) {

			// Raising the event with no handlers attached does nothing.
			if (changed != null) {
				changed (this, e);
			}
		}

		/// <summary>
		/// Rises the completed event.
		/// </summary>
		protected virtual void OnCompleted (
			EventArgs e) {

			if (completed != null) {
				completed (this, e);
			}
		}

		public override void OnMoved (
			EventArgs e) {

			// Layout is invalidated only for a shape that is both loaded and attached; the base
			// handler always runs afterwards.
			if (IsLoaded () && IsAttached ()) {
				InvalidateLayout ();
			}

			base.OnMoved (e);
		}
	}
}
