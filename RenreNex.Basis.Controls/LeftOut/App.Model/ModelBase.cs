/*
 * A base publisher holds properties, settings state and an owner. It raises value and status
 * notifications through optional notifiers and tracks nested update batches.
 */
namespace App.Model {

/// <summary>
/// This is a basic publisher.
/// </summary>
public partial class ModelBase: global::App.Events.Notifier, global::App.Model.ModelLink, System.IDisposable {

		protected virtual global::App.Components.StateTable CreateState() {
			return new global::App.Components.StateTable();
		}

		public System.Collections.IDictionary GetProperties() {
			return properties;
		}

		public global::App.Components.StateHolder GetSettings() {
			return store;
		}

		public ModelOwner GetOwner() {
			return owner;
		}

		public global::App.Events.Notifier GetParent() {
			return null;
		}

		public global::App.Model.ModelEntry GetStore() {
			return store;
		}

		public void AddValueChanged(System.EventHandler handler) {
		}

		public void RemoveValueChanged(System.EventHandler handler) {
		}

		public void AddStatusChanged(System.EventHandler handler) {
		}

		public void RemoveStatusChanged(System.EventHandler handler) {
		}

		protected virtual void RaiseValueChanged(global::App.Events.ChangeArgs args) {
			if (valueChanged!=null) {
				valueChanged.Raise(this, args);
			}
		}

		protected virtual void RaiseStatusChanged(global::App.Events.ChangeArgs args) {
			if (statusChanged!=null) {
				statusChanged.Raise(this, args);
			}
		}

		/// <summary>
		/// The isDisposed flag makes repeated Dispose calls run Dispose(true) only once. The flag
		/// is set after the call, so if Dispose(true) throws, a later call tries again.
		/// </summary>
		public void Dispose() {
			if (!isDisposed) {
				Dispose(true);
				isDisposed = true;
			}
		}

		protected bool IsBusy() {
			return updateDepth != 0;
		}

		/// <summary>
		/// Updates nest by depth: OnBeginUpdate fires only on the step from 0 to 1, and OnEndUpdate
		/// only on the step from 1 to 0. So Begin, Begin, End, End triggers each hook once.
		/// </summary>
		protected void BeginUpdate() {
			if ((updateDepth++)==0) {
				OnBeginUpdate();
			}
		}

		protected void EndUpdate() {
			if (--updateDepth == 0) {
				OnEndUpdate();
			}
		}

		protected virtual void OnBeginUpdate() {
		}

		protected virtual void OnEndUpdate() {
		}

		private partial class StateOwnerBinding: global::App.Components.StateHolder {

			public StateOwnerBinding(ModelBase source, global::App.Components.StateTable table):
				base(table) {

				model = source;
			}

		}

}

}
