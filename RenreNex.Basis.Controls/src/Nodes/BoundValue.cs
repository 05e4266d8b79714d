/*
 * Wraps a ValueSource together with an IContext and forwards value reads and writes to the wrapped
 * source unchanged. Its own changed and changing handler lists are updated with lock-free
 * compare-and-swap loops. The wrapper subscribes to the source's matching event only while its own
 * list is non-empty. It re-raises each source event with itself as the sender and passes the
 * source's event arguments through.
 */
namespace Nodes
{
	using App.Core;

	using System;
	using System.Runtime.CompilerServices;
	using System.Threading;

	public class BoundValue : ValueSource
	{
		/// <summary>
		/// Only GroupSource reads this field.
		/// </summary>
		private IContext group;

		private ValueSource source;

		private EventHandler changed;

		private EventHandler changing;

		public BoundValue(IContext group, ValueSource source)
		{
			this.group = group;
			this.source = source;
		}

		[SpecialName]
		public IContext GroupSource()
		{
			return this.group;
		}

		[SpecialName]
		public ValueSource ValueSource2()
		{
			return this.source;
		}

		[SpecialName]
		public override bool HasValue()
		{
			return this.source.HasValue();
		}

		[SpecialName]
		public override object GetValue()
		{
			return this.source.GetValue();
		}

		[SpecialName]
		public override void SetValue(object newValue)
		{
			this.source.SetValue(newValue);
		}

		[SpecialName]
		public override void AddChangedHandler(EventHandler handler)
		{
			// Subscribes to the source only for the first handler, so the source holds one relay
			// delegate however many handlers are added here.
			if (this.changed == null)
			{
				this.source.AddChangedHandler(new EventHandler(this.OnSourceChanged));
			}
			this.AddChangedCore(handler);
		}

		[SpecialName]
		public override void RemoveChangedHandler(EventHandler handler)
		{
			this.RemoveChangedCore(handler);
			// A new delegate over the same method and instance compares equal to the one added, so
			// Delegate.Remove on the source finds it once the last handler is gone.
			if (this.changed == null)
			{
				this.source.RemoveChangedHandler(new EventHandler(this.OnSourceChanged));
			}
		}

		[SpecialName]
		public override void AddChangingHandler(EventHandler handler)
		{
			// The changing relay is tracked apart from the changed relay; each is attached and
			// detached by its own list.
			if (this.changing == null)
			{
				this.source.AddChangingHandler(new EventHandler(this.OnSourceUpdated));
			}
			this.AddChangingCore(handler);
		}

		[SpecialName]
		public override void RemoveChangingHandler(EventHandler handler)
		{
			this.RemoveChangingCore(handler);
			if (this.changing == null)
			{
				this.source.RemoveChangingHandler(new EventHandler(this.OnSourceUpdated));
			}
		}

		[SpecialName]
		private void AddChangedCore(EventHandler handler)
		{
			// Retries when another thread replaced the list between the read and the
			// CompareExchange, so no concurrent addition is lost.
			EventHandler eventHandler = this.changed;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.changed, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		[SpecialName]
		private void RemoveChangedCore(EventHandler handler)
		{
			EventHandler eventHandler = this.changed;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.changed, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		[SpecialName]
		private void AddChangingCore(EventHandler handler)
		{
			EventHandler eventHandler = this.changing;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.changing, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		[SpecialName]
		private void RemoveChangingCore(EventHandler handler)
		{
			EventHandler eventHandler = this.changing;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.changing, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		protected virtual void OnValueChanged(EventArgs args)
		{
			if (this.changed != null)
			{
				this.changed(this, args);
			}
		}

		protected virtual void OnValueUpdated(EventArgs args)
		{
			if (this.changing != null)
			{
				this.changing(this, args);
			}
		}

		/// <summary>
		/// Raises this wrapper's own changed event with the wrapper, not the source, as sender.
		/// </summary>
		private void OnSourceChanged(object sender, EventArgs args)
		{
			this.OnValueChanged(args);
		}

		private void OnSourceUpdated(object sender, EventArgs args)
		{
			this.OnValueUpdated(args);
		}
	}
}
