/*
 * Nested component binding that keeps a reference to its owning BindingHost.
 */
namespace App.Bindings {

public partial class BindingHost {

		protected partial class HostBinding: global::App.Components.Component {

			public HostBinding(BindingHost owner) {
				host = owner;
			}

		}

}

}
