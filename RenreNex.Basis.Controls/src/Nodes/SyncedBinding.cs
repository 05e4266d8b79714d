/*
 * Merges two ValueSources into one value. It has a value when either source has one, and that
 * value is the shared value, the only available one, or null when both have values that differ.
 * The merged state is cached at construction and recomputed when a source raises an event, but
 * only while handlers are attached here. Writing pushes the value into both sources. A change in
 * whether a value exists is reported as changed; a change in the value alone is reported as
 * changing.
 */
namespace Nodes
{
	using App.Core;

	using System;
	using System.Runtime.CompilerServices;
	using System.Threading;

	public class SyncedBinding : ValueSource
	{
		private ValueSource first;

		private ValueSource second;

		/// <summary>
		/// Cached results of ComputeHasValue and ComputeValue, read back without consulting the
		/// sources.
		/// </summary>
		private bool hasValue;

		private object value;

		private EventHandler changed;

		private EventHandler changing;

		public SyncedBinding(ValueSource first, ValueSource second)
		{
			this.first = first;
			this.second = second;
			this.hasValue = this.ComputeHasValue();
			this.value = this.ComputeValue();
		}

		[SpecialName]
		public override bool HasValue()
		{
			return this.hasValue;
		}

		[SpecialName]
		public override object GetValue()
		{
			if (!this.hasValue)
			{
				return null;
			}
			return this.value;
		}

		[SpecialName]
		public override void SetValue(object newValue)
		{
			// Writes are ignored while neither source has a value, and when the new value equals
			// the cached one by object.Equals.
			if (this.hasValue && !object.Equals(this.value, newValue))
			{
				this.value = newValue;
				this.first.SetValue(newValue);
				this.second.SetValue(newValue);
				this.OnValueUpdated(EventArgs.Empty);
			}
		}

		[SpecialName]
		public override void AddChangedHandler(EventHandler handler)
		{
			// OnSourceChanged can raise either event, so the source changed relays are attached
			// when the first handler of either kind arrives.
			if (this.changed == null && this.changing == null)
			{
				this.first.AddChangedHandler(new EventHandler(this.OnSourceChanged));
				this.second.AddChangedHandler(new EventHandler(this.OnSourceChanged));
			}
			this.AddChangedCore(handler);
		}

		[SpecialName]
		public override void RemoveChangedHandler(EventHandler handler)
		{
			this.RemoveChangedCore(handler);
			if (this.changed == null && this.changing == null)
			{
				this.first.RemoveChangedHandler(new EventHandler(this.OnSourceChanged));
				this.second.RemoveChangedHandler(new EventHandler(this.OnSourceChanged));
			}
		}

		[SpecialName]
		public override void AddChangingHandler(EventHandler handler)
		{
			if (this.changing == null && this.changed == null)
			{
				this.first.AddChangedHandler(new EventHandler(this.OnSourceChanged));
				this.second.AddChangedHandler(new EventHandler(this.OnSourceChanged));
			}
			// Changing relays are attached only for changing handlers, and detached when that list
			// empties even if changed handlers remain.
			if (this.changing == null)
			{
				this.first.AddChangingHandler(new EventHandler(this.OnSourceUpdated));
				this.second.AddChangingHandler(new EventHandler(this.OnSourceUpdated));
			}
			this.AddChangingCore(handler);
		}

		[SpecialName]
		public override void RemoveChangingHandler(EventHandler handler)
		{
			this.RemoveChangingCore(handler);
			if (this.changing == null)
			{
				this.first.RemoveChangingHandler(new EventHandler(this.OnSourceUpdated));
				this.second.RemoveChangingHandler(new EventHandler(this.OnSourceUpdated));
			}
			// Changed relays are dropped only when both lists are empty.
			if (this.changing == null && this.changed == null)
			{
				this.first.RemoveChangedHandler(new EventHandler(this.OnSourceChanged));
				this.second.RemoveChangedHandler(new EventHandler(this.OnSourceChanged));
			}
		}

		[SpecialName]
		private void AddChangedCore(EventHandler handler)
		{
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

		private void OnSourceChanged(object sender, EventArgs args)
		{
			bool newHasValue = this.ComputeHasValue();
			object newValue = this.ComputeValue();
			// Both differences are measured against the old cache before it is overwritten.
			bool hasValueChanged = this.hasValue != newHasValue;
			bool valueChanged = !object.Equals(this.value, newValue);
			this.hasValue = newHasValue;
			this.value = newValue;
			// A flip in availability wins. If first goes from no value to 5 while second has none,
			// hasValue turns true and only changed is raised, though the value also moved from
			// null to 5.
			if (hasValueChanged)
			{
				this.OnValueChanged(args);
				return;
			}
			if (valueChanged)
			{
				this.OnValueUpdated(args);
			}
		}

		/// <summary>
		/// Only the value is recomputed here; availability is refreshed by the changed relay.
		/// </summary>
		private void OnSourceUpdated(object sender, EventArgs args)
		{
			object newValue = this.ComputeValue();
			if (!object.Equals(this.value, newValue))
			{
				this.value = newValue;
				this.OnValueUpdated(args);
			}
		}

		private bool ComputeHasValue()
		{
			return this.first.HasValue() || this.second.HasValue();
		}

		/// <summary>
		/// Examples: 5 and 5 give 5; 5 and 7 give null; 5 and no value give 5; no value and 7 give
		/// 7; neither gives null. A conflict therefore looks the same as both sources holding null.
		/// </summary>
		private object ComputeValue()
		{
			if (this.first.HasValue())
			{
				if (this.second.HasValue())
				{
					if (!object.Equals(this.first.GetValue(), this.second.GetValue()))
					{
						return null;
					}
					return this.first.GetValue();
				}
				else
				{
					return this.first.GetValue();
				}
			}
			else if (this.second.HasValue())
			{
				return this.second.GetValue();
			}
			return null;
		}
	}
}
