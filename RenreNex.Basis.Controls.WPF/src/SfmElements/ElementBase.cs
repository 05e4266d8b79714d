using App.Axes;
using Model;

namespace SfmElements {

	/// <summary>
	/// Represents an element with a view.
	/// </summary>
	public abstract partial class ElementBase :
		ElementHost {

		private readonly ViewBase view;
		private bool locked;

		/// <summary>
		/// Gets the view.
		/// </summary>
		public ViewBase GetView () {

			return view;
		}

		/// <summary>
		/// Creates the view.
		/// </summary>
		protected virtual ViewBase CreateView () {

			return new ElementView (this);
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected ElementBase (
			string name)
			: base (name) {

			// CreateView is virtual and is called from this constructor, so a derived override
			// runs before the derived constructor body. The override must not rely on fields the
			// derived class sets in its own constructor.
			view = CreateView ();
			layer = CreateLayer ();
		}

		/// <summary>
		/// Gets a value indicating whether the element is locked.
		/// </summary>
		protected bool IsLocked () {

			return locked;
		}

		/// <summary>
		/// Locks the element.
		/// </summary>
		protected void Lock () {

			// The lock only suppresses refreshes in derived classes that check IsLocked; it does
			// not block changes themselves.
			locked = true;
		}

		/// <summary>
		/// Unlocks the element.
		/// </summary>
		protected void Unlock () {

			locked = false;
		}

		/// <summary>
		/// The default view.
		/// </summary>
		protected class ElementView :
			ViewBase {

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public ElementView (
				ElementBase element)
				: base (element) {
			}
		}
	}
}
