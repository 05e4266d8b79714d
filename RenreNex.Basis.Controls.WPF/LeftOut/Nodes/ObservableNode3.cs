/*
 * Shape node that can take arrows. It exposes three property-sheet events only through the
 * explicit IArrowAttachTarget implementation, each backed by a private event. Attaching is a
 * two-step protocol: CanAttach checks an arrow and keeps it in pendingArrow, then either
 * CancelAttach drops it or CompleteAttach raises PropertySheetChanged and attaches it. The
 * ObservableNodeAdapter view wires the host's selection events to the node when it is created.
 * NodeEventRelay passes each binding on to the node after the base binding.
 */
using Interaction;
using App.Arrows;
using Hosting;

namespace Nodes {
	public abstract partial class ObservableNode3 : ShapeNode, IArrowAttachTarget {
		public ObservableNode3 (string name) : base (name) {}

		protected override ShapeViewBase CreateModel () {
			return new ObservableNodeAdapter (this);
		}

		/// <summary>
		/// The raisers below copy each backing event to a local before the null check. A handler
		/// removed between the check and the call therefore can't lead to a call on null.
		/// </summary>
		private event System.EventHandler<System.EventArgs> nodePropertySheetChanging;

		private event System.EventHandler<System.EventArgs> nodePropertySheetChanged;

		private event System.EventHandler<System.EventArgs> propertySheetChanged;

		/// <summary>
		/// Arrow accepted by the last CanAttach. It is null after a failed check, after
		/// CancelAttach and after CompleteAttach.
		/// </summary>
		private ArrowBase pendingArrow;

		private void OnNodePropertySheetChanging (System.EventArgs args) {
			var handler = this.nodePropertySheetChanging;

			if (handler != null) {
				handler (this, args);
			}
		}

		private void OnNodePropertySheetChanged (System.EventArgs args) {
			var handler = this.nodePropertySheetChanged;

			if (handler != null) {
				handler (this, args);
			}
		}

		private void OnPropertySheetChanged (System.EventArgs args) {
			var handler = this.propertySheetChanged;

			if (handler != null) {
				handler (this, args);
			}
		}

		event System.EventHandler<System.EventArgs> IArrowAttachTarget.NodePropertySheetChanging {
			add {
				this.nodePropertySheetChanging += value;
			}
			remove {
				this.nodePropertySheetChanging -= value;
			}
		}

		event System.EventHandler<System.EventArgs> IArrowAttachTarget.NodePropertySheetChanged {
			add {
				this.nodePropertySheetChanged += value;
			}
			remove {
				this.nodePropertySheetChanged -= value;
			}
		}

		event System.EventHandler<System.EventArgs> IArrowAttachTarget.PropertySheetChanged {
			add {
				this.propertySheetChanged += value;
			}
			remove {
				this.propertySheetChanged -= value;
			}
		}

		protected class ObservableNodeAdapter : GraphicElement.OffsetLayout, IArrowAttachTargetProvider {
			private readonly ObservableNode3 node;

			public ObservableNodeAdapter (ObservableNode3 node) : base (node) {
				this.node = node;

				// Subscribes the node's own selection handlers as soon as the view object is
				// constructed.
				this.GetHost ().GetDeselectedEvent ().AddHandler (new System.EventHandler (node.OnHostDeselected));
				this.GetHost ().GetSelectedEvent ().AddHandler (new System.EventHandler (node.OnHostSelected));
			}

			public IArrowAttachTarget GetNode () {
				return this.node;
			}
		}

		/// <summary>
		/// Clears any earlier pending arrow first, so a rejected check never leaves a stale one.
		/// Only an ArrowBase passes, and only when HasArrow, IsArrowSource and IsArrowTarget are
		/// all false. For example, an arrow for which HasArrow is true returns false and leaves
		/// pendingArrow null.
		/// </summary>
		bool IArrowAttachTarget.CanAttach (DiagramItem value) {
			this.pendingArrow = null;

			if (value is ArrowBase) {
				var model = (ArrowBase)(value);
				var ret = !this.HasArrow (model) && !this.IsArrowSource (model) && !IsArrowTarget (model);

				if (ret) {
					this.pendingArrow = model;
				}
				return ret;
			} else {
				return false;
			}
		}

		void IArrowAttachTarget.CancelAttach (DiagramItem value) {
			this.pendingArrow = null;
		}

		/// <summary>
		/// Reads the pending arrow into a local before nulling the field, so the arrow is still
		/// attached afterwards. The property-sheet event fires before the attach. If no CanAttach
		/// succeeded, the value passed to AttachArrow is null.
		/// </summary>
		private void CompleteAttach () {
			var model = this.pendingArrow;

			this.OnPropertySheetChanged (System.EventArgs.Empty);
			this.pendingArrow = null;
			this.AttachArrow (model);
		}

		protected class NodeEventRelay : GraphicElement.HandleDecorator {
			private readonly ObservableNode3 node;

			public NodeEventRelay (ObservableNode3 node) : base (node) {
				this.node = node;
			}

			/// <summary>
			/// Base binding runs first, then the node applies the same binding.
			/// </summary>
			public override void Bind (NodeCollectionBinding binding) {
				base.Bind (binding);
				this.node.ApplyBinding (binding);
			}
		}
	}
}
