/*
 * An adapter exposes a ChannelElement's properties as six bindings: count, value, flag, level,
 * queue and output. It keeps them current from the element's change notifications. Start
 * subscribes OnChange to the element and Stop unsubscribes it, but both skip that step while any
 * binding is in the middle of an update. OnChange maps each change kind to a Refresh of one
 * binding, or to a Reset of a group for section changes. Each binding reads through GetSubject and
 * returns null when the element lacks the value or queue it depends on.
 */
namespace App.Simulation {

public partial class ChannelRunner: App.Domain.BindingAdapter {

		public void AddChannelHandler(global::App.Model.ChannelChange change) {
		}

		public void RemoveChannelHandler(global::App.Model.ChannelChange change) {
		}

		/// <summary>
		/// Section changes reset whole groups. ValueSection resets value, flag and level, which all
		/// depend on HasValue. QueueSection resets queue and output, which depend on HasQueue.
		/// Change kinds not listed here are ignored.
		/// </summary>
		private void OnChange(ChannelElement source, global::App.Model.ChannelChange change) {
			switch (change) {
				case global::App.Model.ChannelChange.Count:
					countBinding.Refresh();
					break;
				case global::App.Model.ChannelChange.ValueSection:
					valueBinding.Reset();
					flagBinding.Reset();
					levelBinding.Reset();
					break;
				case global::App.Model.ChannelChange.Value:
					valueBinding.Refresh();
					break;
				case global::App.Model.ChannelChange.Flag:
					flagBinding.Refresh();
					break;
				case global::App.Model.ChannelChange.Level:
					levelBinding.Refresh();
					break;
				case global::App.Model.ChannelChange.QueueSection:
					queueBinding.Reset();
					outputBinding.Reset();
					break;
				case global::App.Model.ChannelChange.Queue:
					queueBinding.Refresh();
					break;
				case global::App.Model.ChannelChange.Output:
					outputBinding.Refresh();
					break;
			}
		}

		protected override void Start() {
			base.Start();
			// Subscription is skipped while IsUpdating reports a binding mid-update. Stop applies
			// the same check after base.Stop before unsubscribing.
			if (!IsUpdating()) {
				((ChannelElement) subject).AddChangeHandler(new global::App.Model.ChannelChangeHandler(OnChange));
			}
		}

		protected override void Stop() {
			base.Stop();
			if (!IsUpdating()) {
				((ChannelElement) subject).RemoveChangeHandler(new global::App.Model.ChannelChangeHandler(OnChange));
			}
		}

		/// <summary>
		/// The binding last found updating is cached in activeBinding and checked first on the next
		/// call. Once it stops updating, the cache is cleared and all six bindings are scanned in
		/// fixed order, stopping at the first one that is updating. Example: if value and queue are
		/// both updating, value is cached and true is returned.
		/// </summary>
		private bool IsUpdating() {
			if (activeBinding!=null) {
				if (activeBinding.IsUpdating()) {
					return true;
				}
				activeBinding = null;
			}
			if (countBinding.IsUpdating()) {
				activeBinding = countBinding;
				return true;
			}
			if (valueBinding.IsUpdating()) {
				activeBinding = valueBinding;
				return true;
			}
			if (flagBinding.IsUpdating()) {
				activeBinding = flagBinding;
				return true;
			}
			if (levelBinding.IsUpdating()) {
				activeBinding = levelBinding;
				return true;
			}
			if (queueBinding.IsUpdating()) {
				activeBinding = queueBinding;
				return true;
			}
			if (outputBinding.IsUpdating()) {
				activeBinding = outputBinding;
				return true;
			}
			activeBinding = null;
			return false;
		}

		/// <summary>
		/// This is an abstract binding helper component.
		/// </summary>
		/// 
		protected abstract class ChannelBinding: App.Domain.BindingAdapter.PropertyBinding {

			protected ChannelBinding(ChannelRunner runner):
				base(runner) {
			}

			/// <summary>
			/// Get the subject.
			/// </summary>
			/// 
			protected ChannelElement GetSubject() {
				return (ChannelElement) base.GetSubject();
			}

		}

		/// <summary>
		/// The count binding is always enabled. SetValue casts its argument to CountMode, so a
		/// value of any other type throws InvalidCastException.
		/// </summary>
		protected class ChannelCountBinding: ChannelRunner.ChannelBinding {

			public ChannelCountBinding(ChannelRunner runner):
				base(runner) {
			}

			public override void AddValueChanged(System.EventHandler handler) {
			}

			public override void RemoveValueChanged(System.EventHandler handler) {
			}

			public override bool IsEnabled() {
				return true;
			}

			public override object GetValue() {
				return GetSubject().GetCountMode();
			}

			public override void SetValue(object value) {
				GetSubject().SetCountMode((global::App.Model.CountMode) value);
			}

		}

		protected class ChannelValueBinding: ChannelRunner.ChannelBinding {

			public ChannelValueBinding(ChannelRunner runner):
				base(runner) {
			}

			public override bool IsEnabled() {
				return GetSubject().HasValue();
			}

			public override object GetValue() {
				return ReadValue(GetSubject());
			}

			public override void SetValue(object value) {
				WriteValue(GetSubject(), value);
			}

			/// <summary>
			/// Returns null instead of a value when the element has none, so a disabled binding
			/// reads as null.
			/// </summary>
			protected static object ReadValue(ChannelElement source) {
				if (!(source.HasValue())) {
					return null;
				}
				else {
					return source.GetValue();
				}
			}

			/// <summary>
			/// The write is skipped when the element has no value. Otherwise the argument is
			/// unboxed as int, so a boxed long or double throws InvalidCastException.
			/// </summary>
			protected static void WriteValue(ChannelElement source, object value) {
				if (source.HasValue()) {
					source.SetValue((int) value);
				}
			}

		}

		protected class ChannelFlagBinding: ChannelRunner.ChannelBinding {

			public ChannelFlagBinding(ChannelRunner runner):
				base(runner) {
			}

			public override bool IsEnabled() {
				return GetSubject().HasValue();
			}

			public override object GetValue() {
				return ReadValue(GetSubject());
			}

			public override void SetValue(object value) {
				WriteValue(GetSubject(), value);
			}

			protected static object ReadValue(ChannelElement source) {
				if (!(source.HasValue())) {
					return null;
				}
				else {
					return source.GetFlag();
				}
			}

		}

		protected class ChannelLevelBinding: ChannelRunner.ChannelBinding {

			public ChannelLevelBinding(ChannelRunner runner):
				base(runner) {
			}

			public override bool IsEnabled() {
				return GetSubject().HasValue();
			}

			public override object GetValue() {
				return ReadValue(GetSubject());
			}

			public override void SetValue(object value) {
				WriteValue(GetSubject(), value);
			}

			protected static object ReadValue(ChannelElement source) {
				if (!(source.HasValue())) {
					return null;
				}
				else {
					return source.GetLevel();
				}
			}

		}

		protected class ChannelQueueBinding: ChannelRunner.ChannelBinding {

			public ChannelQueueBinding(ChannelRunner runner):
				base(runner) {
			}

			public override bool IsEnabled() {
				return GetSubject().HasQueue();
			}

			public override object GetValue() {
				return ReadValue(GetSubject());
			}

			public override void SetValue(object value) {
				WriteValue(GetSubject(), value);
			}

			/// <summary>
			/// The queue and output bindings are enabled only while the element has a queue, and
			/// they read as null otherwise.
			/// </summary>
			protected static object ReadValue(ChannelElement source) {
				if (!(source.HasQueue())) {
					return null;
				}
				else {
					return source.GetQueue();
				}
			}

		}

		protected class ChannelOutputBinding: ChannelRunner.ChannelBinding {

			public ChannelOutputBinding(ChannelRunner runner):
				base(runner) {
			}

			public override bool IsEnabled() {
				return GetSubject().HasQueue();
			}

			public override object GetValue() {
				return ReadValue(GetSubject());
			}

			public override void SetValue(object value) {
				WriteValue(GetSubject(), value);
			}

			protected static object ReadValue(ChannelElement source) {
				if (!(source.HasQueue())) {
					return null;
				}
				else {
					return source.GetOutput();
				}
			}

		}

}

}
