using App.Layout;

namespace Presentation {

	/// <summary>
	/// Represents a shape that contains other elements.
	/// </summary>
	public abstract partial class ContainerShape :
		GridElement {

		private readonly ContainerState state;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected ContainerShape (
			string name)
			: base (name) {

			// The state is created in the constructor with this shape as its owner.
			state = new ContainerState (this);
		}

		private LayoutInfo GetLayoutInfo () {

			return GetCurrentData ().GetLayoutInfo ();
		}

		/// <summary>
		/// The method returns the container state that was created in the constructor.
		/// </summary>
		protected ContainerState IsEnabledFlag () {

			return state;
		}
	}
}
