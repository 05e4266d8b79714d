using System;

using App.Axes;
using App.Panels;
using SfmElements;

namespace Flows {

	/// <summary>
	/// Represents a selectable link.
	/// </summary>
	public abstract class LinkBase :
		ElementBase, ISelectable {

		private bool selected;
		private event EventHandler changed;
		private event EventHandler completed;

		/// <summary>
		/// Creates the view.
		/// </summary>
		protected override ViewBase CreateView () {

			return new LinkView (this);
		}

		/// <summary>
		/// Adds a handler of the changed event.
		/// </summary>
		public void AddChanged (
			EventHandler handler) {

			changed += handler;
		}

		/// <summary>
		/// Removes a handler of the changed event.
		/// </summary>
		public void RemoveChanged (
			EventHandler handler) {

			changed -= handler;
		}

		/// <summary>
		/// Adds a handler of the completed event.
		/// </summary>
		public void AddCompleted (
			EventHandler handler) {

			completed += handler;
		}

		/// <summary>
		/// Removes a handler of the completed event.
		/// </summary>
		public void RemoveCompleted (
			EventHandler handler) {

			completed -= handler;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected LinkBase (
			string name)
			: base (name) {
		}

		/// <summary>
		/// Gets a value indicating whether the link is selected.
		/// </summary>
		protected bool IsSelected () {

			return selected;
		}

		/// <summary>
		/// Rises the changed event.
		/// </summary>
		protected virtual void OnChanged (
			EventArgs e) {

			if (changed != null) {
				changed (this, e);
			}
		}

		/// <summary>
		/// Rises the completed event.
		/// </summary>
		protected virtual void OnCompleted (
			EventArgs e) {

			if (completed != null) {
				completed (this, e);
			}
		}

		/// <summary>
		/// Selecting always sets the flag and raises the changed event, even if the link was
		/// already selected, and always returns true.
		/// </summary>
		bool ISelectable.Select (
			SelectionContext context) {

			selected = true;
			OnChanged (EventArgs.Empty);

			return selected;
		}

		/// <summary>
		/// Deselecting raises the completed event, not the changed event, even if the link was not
		/// selected.
		/// </summary>
		void ISelectable.Deselect (
			SelectionContext context) {

			selected = false;
			OnCompleted (EventArgs.Empty);
		}

		SelectionStore ISelectable.GetStore () {

			return GetStore ();
		}

		/// <summary>
		/// The view.
		/// </summary>
		protected class LinkView :
			ElementView, ISelectableView {

			private readonly LinkBase link;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public LinkView (
				LinkBase link)
				: base (link) {

				this.link = link;
			}

			/// <summary>
			/// Gets the link.
			/// </summary>
			public ISelectable GetLink () {

				return link;
			}
		}

		/// <summary>
		/// The label view.
		/// </summary>
		protected class LinkLabelView :
			ElementLabelView {

			private readonly LinkBase link;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public LinkLabelView (
				LinkBase link)
				: base (link) {

				this.link = link;
			}

			/// <summary>
			/// The label shows as selected exactly while its link is.
			/// </summary>
			public override bool IsSelectedView () {

				return link.IsSelected ();
			}
		}
	}
}
