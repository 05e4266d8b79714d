using System;

using SfmElements;

namespace Flows {

	/// <summary>
	/// Represents a link with labels.
	/// </summary>
	public abstract class LinkWithLabels :
		ElementBase {

		private static readonly string sourceChangingName;
		private static readonly string targetChangingName;

		private event EventHandler sourceChanging;
		private event EventHandler targetChanging;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected LinkWithLabels (
			string name)
			: base (name) {
		}

		/// <summary>
		/// Adds a handler of the source changing event.
		/// </summary>
		public void AddSourceChanging (
			EventHandler handler) {

			sourceChanging += handler;
		}

		/// <summary>
		/// Removes a handler of the source changing event.
		/// </summary>
		public void RemoveSourceChanging (
			EventHandler handler) {

			sourceChanging -= handler;
		}

		/// <summary>
		/// Adds a handler of the target changing event.
		/// </summary>
		public void AddTargetChanging (
			EventHandler handler) {

			targetChanging += handler;
		}

		/// <summary>
		/// Removes a handler of the target changing event.
		/// </summary>
		public void RemoveTargetChanging (
			EventHandler handler) {

			targetChanging -= handler;
		}

		private void HandleSourceChanged (
			object sender,
			EventArgs e) {

			// Any source change invalidates the whole view.
			GetView ().Invalidate ();
		}

		private void HandleTargetChanged (
			object sender,
			EventArgs e) {

			GetView ().Invalidate ();
		}

		static LinkWithLabels () {

			// Both names are set once by the static constructor and never change afterwards.
			sourceChangingName = "Source Changing";
			targetChangingName = "Target Changing";
		}
	}
}
