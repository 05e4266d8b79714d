/*
 * An adapter exposes a ProcessSubject through four bindings: its state, its whole settings value,
 * and the settings' name and numeric value separately. Start and Stop subscribe and unsubscribe
 * OnChange on the subject unless one of the bindings is mid-update. A Settings change refreshes
 * time, rate and level together because all three read the same NamedValue. A State change
 * refreshes only the state binding.
 */
namespace App.Simulation {

public partial class ProcessRunner: App.Domain.BindingAdapter {

		public void AddProcessHandler(global::App.Model.ProcessChange change) {
		}

		public void RemoveProcessHandler(global::App.Model.ProcessChange change) {
		}

		private void OnChange(ProcessSubject source, global::App.Model.ProcessChange change) {
			switch (change) {
				case global::App.Model.ProcessChange.Settings:
					timeBinding.Refresh();
					rateBinding.Refresh();
					levelBinding.Refresh();
					break;
				case global::App.Model.ProcessChange.State:
					stateBinding.Refresh();
					break;
			}
		}

		protected override void Start() {
			base.Start();
			if (!IsUpdating()) {
				((ProcessSubject) subject).AddChangeHandler(new global::App.Model.ProcessChangeHandler(OnChange));
			}
		}

		protected override void Stop() {
			base.Stop();
			if (!IsUpdating()) {
				((ProcessSubject) subject).RemoveChangeHandler(new global::App.Model.ProcessChangeHandler(OnChange));
			}
		}

		/// <summary>
		/// Checks the bindings in order with short-circuit OR and returns true at the first one
		/// that is updating.
		/// </summary>
		private bool IsUpdating() {
			return stateBinding.IsUpdating() || timeBinding.IsUpdating() || rateBinding.IsUpdating() || levelBinding.IsUpdating();
		}

		/// <summary>
		/// This is an abstract binding helper component.
		/// </summary>
		/// 
		protected abstract class ProcessBinding: App.Domain.BindingAdapter.PropertyBinding {

			protected ProcessBinding(ProcessRunner runner):
				base(runner) {
			}

			/// <summary>
			/// Get the subject.
			/// </summary>
			/// 
			protected ProcessSubject GetSubject() {
				return (ProcessSubject) base.GetSubject();
			}

		}

		/// <summary>
		/// The state binding overrides only reading, through GetValue.
		/// </summary>
		protected class ProcessStateBinding: ProcessRunner.ProcessBinding {

			public ProcessStateBinding(ProcessRunner runner):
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
				return GetSubject().GetState();
			}

		}

		protected class ProcessTimeBinding: ProcessRunner.ProcessBinding {

			public ProcessTimeBinding(ProcessRunner runner):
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
				return GetSubject().GetSettings();
			}

			/// <summary>
			/// Replaces the whole settings pair. The argument must be a NamedValue, or the cast
			/// throws InvalidCastException.
			/// </summary>
			public override void SetValue(object value) {
				GetSubject().SetSettings((App.Drawing.NamedValue) value);
			}

		}

		protected class ProcessRateBinding: ProcessRunner.ProcessBinding {

			public ProcessRateBinding(ProcessRunner runner):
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
				return ReadValue(GetSubject());
			}

			public override void SetValue(object value) {
				WriteValue(GetSubject(), value);
			}

			/// <summary>
			/// The rate binding reads only the name part of the settings pair.
			/// </summary>
			protected static object ReadValue(ProcessSubject source) {
				return source.GetSettings().GetName();
			}

			/// <summary>
			/// Rebuilds the pair with the new name and the current amount, so only the name
			/// changes. Example: settings ("fast", 2.5) given "slow" become ("slow", 2.5).
			/// </summary>
			protected static void WriteValue(ProcessSubject source, object value) {
				App.Drawing.NamedValue current = source.GetSettings();
				string name = (string) value;
				float amount = current.GetValue();
				source.SetSettings(new App.Drawing.NamedValue(name, amount));
			}

		}

		protected class ProcessLevelBinding: ProcessRunner.ProcessBinding {

			public ProcessLevelBinding(ProcessRunner runner):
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
				return ReadValue(GetSubject());
			}

			public override void SetValue(object value) {
				WriteValue(GetSubject(), value);
			}

			/// <summary>
			/// The level binding reads only the numeric part of the settings pair.
			/// </summary>
			protected static object ReadValue(ProcessSubject source) {
				return source.GetSettings().GetValue();
			}

			/// <summary>
			/// Keeps the current name and replaces the amount. The value must be a boxed float, so
			/// a boxed double such as 2.0 throws InvalidCastException on unboxing. Example:
			/// ("fast", 2.5) given 4f becomes ("fast", 4).
			/// </summary>
			protected static void WriteValue(ProcessSubject source, object value) {
				string name = source.GetSettings().GetName();
				float amount = (float) value;
				source.SetSettings(new App.Drawing.NamedValue(name, amount));
			}

		}

}

}
