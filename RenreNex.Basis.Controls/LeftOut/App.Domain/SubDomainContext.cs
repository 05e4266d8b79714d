/*
 * The sub-domain context and monitor report lifecycle steps to a shared SfmAuxiliaryDefinition
 * host as begin and end entries. Each publish first checks host.CanWrite(), so nothing is
 * published while the host refuses writes. Begin entries carry a text label and sometimes a flag.
 * End entries carry nothing or a flag.
 */
namespace App.Domain {

/// <summary>
/// This is a sub-domain view.
/// </summary>
public partial class SubDomainContext: global::App.Model.ModelContext {

		public SubDomainContext(global::App.Model.ModelDefinition definition, global::App.Domain.SfmAuxiliaryDefinition root):
			base(definition) {

			// The host is stored once and dereferenced without a null check in every override, so
			// it must not be null.
			host = root;
		}

		public override void PublishText(string text) {
			if (host.CanWrite()) {
				host.Publish(new App.Support.BeginEntry(text));
			}
		}

		public override void PublishTextFlagged(string text, bool flag) {
			if (host.CanWrite()) {
				host.Publish(new App.Support.BeginEntry(text, flag));
			}
		}

		public override void PublishEnd() {
			if (host.CanWrite()) {
				host.Publish(new App.Support.EndEntry());
			}
		}

		public override void PublishFlag(bool flag) {
			if (host.CanWrite()) {
				host.Publish(new App.Support.EndEntry(flag));
			}
		}

		/// <summary>
		/// The begin entry is published after the base handler has run. OnDeactivated below
		/// publishes its end entry before calling its base handler.
		/// </summary>
		protected override void OnDeactivating(System.EventArgs args) {
			base.OnDeactivating(args);
			if (host.CanWrite()) {
				host.Publish(new App.Support.BeginEntry("Deactivating the sub-domain"));
			}
		}

		protected override void OnDeactivated(System.EventArgs args) {
			if (host.CanWrite()) {
				host.Publish(new App.Support.EndEntry());
			}
			base.OnDeactivated(args);
		}

}

public partial class SubDomainMonitor: global::App.Model.ModelMonitor {

		public SubDomainMonitor(global::App.Model.DomainContext context, global::App.Domain.SfmAuxiliaryDefinition root):
			base(context) {

			host = root;
		}

		/// <summary>
		/// Begin is published before the base clearing runs and End after base OnCleared, so the
		/// pair of entries encloses the base work.
		/// </summary>
		protected override void OnClearing(System.EventArgs args) {
			if (host.CanWrite()) {
				host.Publish(new App.Support.BeginEntry("Clearing the subdomains"));
			}
			base.OnClearing(args);
		}

		protected override void OnCleared(System.EventArgs args) {
			base.OnCleared(args);
			if (host.CanWrite()) {
				host.Publish(new App.Support.EndEntry());
			}
		}

		protected override void OnDeactivating(System.EventArgs args) {
			if (host.CanWrite()) {
				host.Publish(new App.Support.BeginEntry("Deactivating the subdomains"));
			}
			base.OnDeactivating(args);
		}

		protected override void OnDeactivated(System.EventArgs args) {
			base.OnDeactivated(args);
			if (host.CanWrite()) {
				host.Publish(new App.Support.EndEntry());
			}
		}

}
}
