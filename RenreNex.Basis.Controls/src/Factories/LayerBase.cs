/*
 * Base for style layers that wrap element changes in undoable commands and deliver them to
 * listeners. Adding and removing listeners is lock-free. Hooks fire when the first listener
 * arrives and when the last one leaves. The suppressed flag lets subclasses stop recording while a
 * command is being replayed.
 */
namespace Factories
{
	public abstract class LayerBase : global::Model.ShapePart, global::Factories.Recorder
	{
		private global::Factories.ValueChangedHandler listeners;

		protected global::Factories.ElementBase element;

		protected bool suppressed;

		/// <summary>
		/// Compare-and-swap loop: it rebuilds the combined delegate from a snapshot and retries if
		/// another thread replaced the field in between.
		/// </summary>
		private void AttachListener(global::Factories.ValueChangedHandler handler)
		{
			global::Factories.ValueChangedHandler current = this.listeners;
			global::Factories.ValueChangedHandler snapshot;
			do
			{
				snapshot = current;
				global::Factories.ValueChangedHandler value = (global::Factories.ValueChangedHandler)global::System.Delegate.Combine(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Factories.ValueChangedHandler>(ref this.listeners, value, snapshot);
			}
			while (current != snapshot);
		}

		private void DetachListener(global::Factories.ValueChangedHandler handler)
		{
			global::Factories.ValueChangedHandler current = this.listeners;
			global::Factories.ValueChangedHandler snapshot;
			do
			{
				snapshot = current;
				global::Factories.ValueChangedHandler value = (global::Factories.ValueChangedHandler)global::System.Delegate.Remove(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Factories.ValueChangedHandler>(ref this.listeners, value, snapshot);
			}
			while (current != snapshot);
		}

		/// <summary>
		/// OnFirstListener runs before the handler is attached, so the hook still sees an empty
		/// list.
		/// </summary>
		public void AddListener(global::Factories.ValueChangedHandler handler)
		{
			if (this.listeners == null)
			{
				this.OnFirstListener();
			}
			this.AttachListener(handler);
		}

		public void RemoveListener(global::Factories.ValueChangedHandler handler)
		{
			// Removing a handler that is not attached leaves the list unchanged; the hook runs
			// only once the list has become null.
			this.DetachListener(handler);
			if (this.listeners == null)
			{
				this.OnNoListeners();
			}
		}

		protected virtual void Dispatch(global::Factories.ValueChangedArgs args)
		{
			// Delivers the change to listeners when any exist; otherwise the change's command is
			// disposed instead of kept.
			if (this.listeners != null)
			{
				this.listeners(this, args);
				return;
			}
			((global::System.IDisposable)args.Change()).Dispose();
		}

		protected void DispatchChange(global::App.Layout.UndoableCommand change)
		{
			this.Dispatch(new global::Factories.ValueChangedArgs(change));
		}

		protected LayerBase(global::Factories.ElementBase element)
		{
			this.element = element;
			this.suppressed = false;
		}

		protected bool HasListeners()
		{
			return this.listeners != null;
		}

		protected virtual void OnFirstListener()
		{
		}

		protected virtual void OnNoListeners()
		{
		}
	}
}
