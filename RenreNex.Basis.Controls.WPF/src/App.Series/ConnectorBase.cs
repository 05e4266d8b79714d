using App.Axes;
using Captions;
using Flows;

namespace App.Series {

	/// <summary>
	/// Represents a connector.
	/// </summary>
	public abstract partial class ConnectorBase :
		TextView {

		/// <summary>
		/// The counter supports nested changes; a change is in progress while the counter is not
		/// zero.
		/// </summary>
		private int changeCount;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public ConnectorBase (
			string name)
			: base (name) {
		}

		/// <summary>
		/// Creates the view.
		/// </summary>
		protected override ViewBase CreateView () {

			return new ConnectorView (this);
		}

		private void OnSourceChanged () {

			// The change is bracketed so that IsChanging reports true while the view is restored
			// or refreshed.
			BeginChange ();

			// When the attached source is still current the view is restored; otherwise it is
			// refreshed.
			if (attachedSource == GetSource ()) {
				RestoreView ();
			} else {
				RefreshView ();
			}

			EndChange ();
		}

		private void OnTargetChanged () {

			BeginChange ();

			// When the attached target is still current the view is restored; otherwise it is
			// refreshed.
			if (attachedTarget == GetTarget ()) {
				RestoreView ();
			} else {
				RefreshView ();
			}

			EndChange ();
		}

		/// <summary>
		/// Begins a change.
		/// </summary>
		protected void BeginChange () {

			changeCount++;
		}

		/// <summary>
		/// Ends a change.
		/// </summary>
		protected void EndChange () {

			// The counter has no lower bound, so each EndChange must match an earlier BeginChange.
			changeCount--;
		}

		/// <summary>
		/// Gets a value indicating whether a change is in progress.
		/// </summary>
		protected bool IsChanging () {

			return changeCount != 0;
		}

		protected bool IsEnabledFlag () {

			return enabledFlag;
		}

		/// <summary>
		/// The view.
		/// </summary>
		protected class ConnectorView :
			TextView.TextBaseView {

			private readonly ConnectorBase owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public ConnectorView (
				ConnectorBase owner)
				: base (owner) {

				this.owner = owner;
			}
		}
	}
}
