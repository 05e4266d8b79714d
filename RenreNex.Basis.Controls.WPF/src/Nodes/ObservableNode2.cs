/*
 * Abstract node that keeps four private events (value changing, value changed, state changed,
 * reset), exposes them only through paired Add/Remove methods, and raises them through protected
 * virtual On methods that subclasses call. When the context becomes ready, and again before
 * evaluation, it binds its root to the owner node's context, provided an owner node exists.
 */
using System;

namespace Nodes
{
	/// <summary>
	/// The basis for nodes that notify about changes of their value and state.
	/// </summary>
	public abstract class ObservableNode2: NamedElement
	{
		/// <summary>
		/// Field-like events declared without a modifier are private, so outside code subscribes
		/// only through the Add and Remove methods below.
		/// </summary>
		event EventHandler valueChanging;
		event EventHandler valueChanged;
		event EventHandler stateChanged;
		event EventHandler reset;

		/// <summary>
		/// Create a new node.
		/// </summary>
		/// <param name="name">The node name</param>
		public ObservableNode2(string name): base(name)
		{
		}

		public void AddValueChanging(EventHandler handler) {
			valueChanging += handler;
		}

		public void RemoveValueChanging(EventHandler handler) {
			valueChanging -= handler;
		}

		public void AddValueChanged(EventHandler handler) {
			valueChanged += handler;
		}

		public void RemoveValueChanged(EventHandler handler) {
			valueChanged -= handler;
		}

		public void AddStateChanged(EventHandler handler) {
			stateChanged += handler;
		}

		public void RemoveStateChanged(EventHandler handler) {
			stateChanged -= handler;
		}

		public void AddReset(EventHandler handler) {
			reset += handler;
		}

		public void RemoveReset(EventHandler handler) {
			reset -= handler;
		}

		/// <summary>
		/// The null check skips raising when no handler is attached.
		/// </summary>
		protected virtual void OnValueChanging(EventArgs e) {
			if (valueChanging!=null)
				valueChanging(this, e);
		}

		protected virtual void OnValueChanged(EventArgs e) {
			if (valueChanged!=null)
				valueChanged(this, e);
		}

		protected virtual void OnStateChanged(EventArgs e) {
			if (stateChanged!=null)
				stateChanged(this, e);
		}

		protected virtual void OnReset(EventArgs e) {
			if (reset!=null)
				reset(this, e);
		}

		/// <summary>
		/// With no owner node, no binding takes place here or in OnBeforeEvaluation.
		/// </summary>
		protected override void OnContextReady() {
			base.OnContextReady();
			if (GetOwnerNode()!=null) {
				Bind(GetRoot(), GetOwnerNode().GetContext());
			}
		}

		protected override void OnBeforeEvaluation() {
			base.OnBeforeEvaluation();
			if (GetOwnerNode()!=null) {
				Bind(GetRoot(), GetOwnerNode().GetContext());
			}
		}
	}
}
