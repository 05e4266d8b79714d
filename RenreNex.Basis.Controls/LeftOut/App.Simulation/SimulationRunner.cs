/*
 * An adapter exposes a RunnerSubject's events, count and time as three bindings. They are
 * subscribed to the subject's changes between Start and Stop unless a binding is mid-update.
 * OnChange refreshes the one binding that matches each change kind and ignores other kinds. Only
 * the events binding overrides SetValue; count and time override only GetValue.
 */
namespace App.Simulation {

public partial class SimulationRunner: App.Domain.BindingAdapter {

		public void AddHandler(global::App.Model.RunnerChange change) {
		}

		public void RemoveHandler(global::App.Model.RunnerChange change) {
		}

		private void OnChange(RunnerSubject source, global::App.Model.RunnerChange change) {
			switch (change) {
				case global::App.Model.RunnerChange.Events:
					eventBinding.Refresh();
					break;
				case global::App.Model.RunnerChange.Count:
					countBinding.Refresh();
					break;
				case global::App.Model.RunnerChange.Time:
					timeBinding.Refresh();
					break;
			}
		}

		/// <summary>
		/// base.Start runs first. The subscription is then added only if no binding is updating.
		/// Stop likewise calls base.Stop before the same check.
		/// </summary>
		protected override void Start() {
			base.Start();
			if (!IsUpdating()) {
				((RunnerSubject) subject).AddChangeHandler(new global::App.Model.RunnerChangeHandler(OnChange));
			}
		}

		protected override void Stop() {
			base.Stop();
			if (!IsUpdating()) {
				((RunnerSubject) subject).RemoveChangeHandler(new global::App.Model.RunnerChangeHandler(OnChange));
			}
		}

		/// <summary>
		/// Returns true as soon as any of the three bindings reports an update in progress,
		/// checking events, count and time in that order.
		/// </summary>
		private bool IsUpdating() {
			return eventBinding.IsUpdating() || countBinding.IsUpdating() || timeBinding.IsUpdating();
		}

		/// <summary>
		/// This is an abstract binding helper component.
		/// </summary>
		/// 
		protected abstract class RunnerBinding: App.Domain.BindingAdapter.PropertyBinding {

			protected RunnerBinding(SimulationRunner runner):
				base(runner) {
			}

			/// <summary>
			/// Get the subject.
			/// </summary>
			/// 
			protected RunnerSubject GetSubject() {
				// The cast throws InvalidCastException if the adapter's subject is not a
				// RunnerSubject.
				return (RunnerSubject) base.GetSubject();
			}

		}

		protected class EventBinding: SimulationRunner.RunnerBinding {

			public EventBinding(SimulationRunner runner):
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
				return GetSubject().GetEvents();
			}

			/// <summary>
			/// The value must be a boxed int. Any other boxed type throws InvalidCastException on
			/// unboxing.
			/// </summary>
			public override void SetValue(object value) {
				GetSubject().SetEvents((int)value);
			}

		}

		protected class CountBinding: SimulationRunner.RunnerBinding {

			public CountBinding(SimulationRunner runner):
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
				return GetSubject().GetCount();
			}

		}

		protected class TimeBinding: SimulationRunner.RunnerBinding {

			public TimeBinding(SimulationRunner runner):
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
				return GetSubject().GetTime();
			}

		}

}

}
