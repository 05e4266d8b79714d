/*
 * A domain host forwards published entries to a target and keeps a suspend counter that silences
 * it. While suspendDepth is not zero, IsActive, CanWrite and CanRead all return false and
 * publishes are dropped. Lifecycle and child-change overrides publish model entries and links. The
 * argument order of these entries differs between attaching and detaching.
 */
namespace App.Domain {

/// <summary>
/// This is a domain-wide published event source.
/// </summary>
public partial class SubDomainHost: global::App.Model.DomainHostBase {

		protected override global::App.Model.DomainContext CreateContext() {
			return new HostView(this, this);
		}

		public override global::App.Domain.SfmAuxiliaryDefinition GetRoot() {
			return target.GetRoot();
		}

		public override bool IsActive() {
			return suspendDepth == 0;
		}

		public override bool CanWrite() {
			return suspendDepth == 0 && target.CanWrite();
		}

		public override bool CanRead() {
			return suspendDepth == 0 && target.CanRead();
		}

		/// <summary>
		/// A dropped entry is disposed here because the target never receives it.
		/// </summary>
		public override void Publish(global::App.Domain.SubDomainMonitor entry) {
			if (suspendDepth==0) {
				target.Publish(entry);
			} else {
				((System.IDisposable) entry).Dispose();
			}
		}

		public override void PublishText(string text) {
			if (suspendDepth==0) {
				target.Publish(new App.Support.BeginEntry(text));
			}
		}

		public override void PublishTextFlagged(string text, bool flag) {
			if (suspendDepth==0) {
				target.Publish(new App.Support.BeginEntry(text, flag));
			}
		}

		public override void PublishEnd() {
			if (suspendDepth==0) {
				target.Publish(new App.Support.EndEntry());
			}
		}

		public override void PublishFlag(bool flag) {
			if (suspendDepth==0) {
				target.Publish(new App.Support.EndEntry(flag));
			}
		}

		/// <summary>
		/// Suspend and Resume nest: two Suspend calls need two Resume calls before publishing
		/// resumes (depth 2, 1, 0). A Resume with no matching Suspend leaves the depth at -1, which
		/// also counts as suspended.
		/// </summary>
		public override void Suspend() {
			++suspendDepth;
		}

		public override void Resume() {
			--suspendDepth;
		}

		/// <summary>
		/// This publishes after base activation, with the domain first and this host second.
		/// OnDeactivating reverses the pair and publishes before its base call.
		/// </summary>
		protected override void OnActivated(System.EventArgs args) {
			base.OnActivated(args);
			if (CanWrite()) {
				Publish(new global::App.Model.ModelEntry(GetDomain(), this));
			}
		}

		protected override void OnDeactivating(System.EventArgs args) {
			if (CanWrite()) {
				Publish(new global::App.Model.ModelEntry(this, GetDomain()));
			}
			base.OnDeactivating(args);
		}

		protected override void OnChildAdded(global::App.Events.ChangeArgs args) {
			base.OnChildAdded(args);
			if (CanWrite()) {
				Publish(new global::App.Model.ModelLink(GetParentNode(), this));
			}
		}

		protected override void OnChildRemoving(global::App.Events.ChangeArgs args) {
			if (CanWrite()) {
				Publish(new global::App.Model.ModelLink(this, GetParentNode()));
			}
			base.OnChildRemoving(args);
		}

}

}
