using System;

using SfmNodes;
using RenreNex.Diagrams.SFM.Variables;

namespace Auxiliaries {

	/// <summary>
	/// Represents a flow element with a state.
	/// </summary>
	public abstract class FlowElement :
		StockNodeBase {

		private Contracts.Visibility state;
		private bool dirty;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public FlowElement (
			string name)
			: base (name) {
		}

		/// <summary>
		/// Gets the state.
		/// </summary>
		protected Contracts.Visibility GetState () {

			return state;
		}

		/// <summary>
		/// Sets the state.
		/// </summary>
		protected void SetState (
			Contracts.Visibility value) {

			// Assigning the current value again raises no events and leaves the dirty flag
			// unchanged.
			if (state != value) {

				// The changing event is raised while the old state is still readable.
				OnStateChanging (EventArgs.Empty);
				state = value;
				// The dirty flag stays set until ClearDirty is called, so ResetState revalidates
				// instead of clearing.
				dirty = true;

				OnStateChanged (EventArgs.Empty);
			}
		}

		/// <summary>
		/// Rises the event when the state is preparing to be changing.
		/// </summary>
		protected virtual void OnStateChanging (EventArgs e) { }

		/// <summary>
		/// Rises the event when the state has been changed.
		/// </summary>
		protected virtual void OnStateChanged (EventArgs e) { }

		/// <summary>
		/// Clears the changed flag.
		/// </summary>
		protected void ClearDirty () {

			dirty = false;
		}

		/// <summary>
		/// Resets the state.
		/// </summary>
		protected void ResetState () {

			// A changed state is revalidated rather than reset; only an unchanged state is put
			// back to None.
			if (dirty) {
				RefreshState ();
			} else {

				// Events are raised only when the state actually moves to None.
				if (state != Contracts.Visibility.None) {

					OnStateChanging (EventArgs.Empty);
					state = Contracts.Visibility.None;

					OnStateChanged (EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the error text.
		/// </summary>
		protected override string GetErrorText () {

			// Any state other than None takes precedence over the error text of the base node.
			if (this.GetState () != Contracts.Visibility.None) {
				return StockModelErrorConvert.DescribeIssue (this.GetState ());
			}

			return base.GetErrorText ();
		}
	}
}
