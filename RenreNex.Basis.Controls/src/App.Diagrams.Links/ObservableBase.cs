/*
 * A node that keeps its bindings in step with its model. It drops its model subscription before
 * rendering, then subscribes again after rendering and refreshes its bindings. It also refreshes
 * on each render and whenever the model raises Changed. The subscribed flag means repeated calls
 * add or remove the handler at most once.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Control;
using App.Diagrams.Bases;
using Collections;

namespace App.Diagrams.Links
{
	/// <summary>
	/// Represents a node that updates its bindings when the model changes.
	/// </summary>
	public abstract class ObservableBase : ElementNodeBase, IBindingSource
	{
		private bool subscribed;

		public ObservableBase (string name) : base (name)
		{
		}

		/// <summary>
		/// The binding properties come straight from the node's own property store.
		/// </summary>
		IDictionary IBindingSource.Properties {
			get {
				return base.GetProperties ();
			}
		}

		protected override void OnPreRender (EventArgs e)
		{
			base.OnPreRender (e);
			Unsubscribe ();
		}

		protected override void OnPostRender (EventArgs e)
		{
			base.OnPostRender (e);
			Subscribe ();
			UpdateBindings ();
		}

		public override void OnRender (EventArgs e)
		{
			base.OnRender (e);
			UpdateBindings ();
		}

		private void Subscribe ()
		{
			if (!subscribed) {
                GetModel().Changed.AddHandler (new EventHandler<EventArgs> (Model_Changed));
				subscribed = true;
			}
		}

		private void Unsubscribe ()
		{
			if (subscribed) {
                GetModel().Changed.RemoveHandler (new EventHandler<EventArgs> (Model_Changed));
				subscribed = false;
			}
		}

		private void Model_Changed (object sender, EventArgs e)
		{
			UpdateBindings ();
		}
	}
}
