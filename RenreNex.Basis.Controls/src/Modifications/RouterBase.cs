using System;
using System.Collections.Generic;

namespace Modifications
{
	/// <summary>
	/// Routes the changes of a layer to the entries that stand for its values. The router
	/// listens to the layer only while some entry has listeners.
	/// </summary>
	public abstract class RouterBase
	{
		protected readonly object target;
		private readonly List<Entry> entries = new List<Entry>();

		protected RouterBase(object target)
		{
			this.target = target;
		}

		public object GetTarget()
		{
			return target;
		}

		/// <summary>
		/// The entries of the router, in the order they were made.
		/// </summary>
		public IList<Entry> GetEntries()
		{
			return entries;
		}

		/// <summary>
		/// Subscribes to the layer; called before the first listener of an entry is added.
		/// </summary>
		protected virtual void Attach()
		{
		}

		/// <summary>
		/// Unsubscribes from the layer; called once the last listener of the entries is gone.
		/// </summary>
		protected virtual void Detach()
		{
		}

		private bool AnyHandlers()
		{
			foreach (Entry entry in entries)
			{
				if (entry.HasHandlers)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// One value of the layer.
		/// </summary>
		public abstract class Entry
		{
			private readonly RouterBase owner;
			private EventHandler changed;

			protected Entry(RouterBase owner)
			{
				this.owner = owner;
				owner.entries.Add(this);
			}

			protected object GetTarget()
			{
				return owner.target;
			}

			public virtual event EventHandler ValueChanged;

			/// <summary>
			/// Whether the value can be read now.
			/// </summary>
			public abstract bool IsAvailable { get; }

			/// <summary>
			/// The value; an entry without a setter is read only.
			/// </summary>
			public virtual object Value
			{
				get
				{
					return null;
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// Whether anyone listens to the entry.
			/// </summary>
			public bool HasHandlers
			{
				get
				{
					return changed != null;
				}
			}

			/// <summary>
			/// Adds a listener; the router starts listening to the layer with the first one.
			/// </summary>
			public void Subscribe(EventHandler handler)
			{
				if (!owner.AnyHandlers())
				{
					owner.Attach();
				}
				changed += handler;
			}

			/// <summary>
			/// Removes a listener; the router stops listening to the layer after the last one.
			/// </summary>
			public void Unsubscribe(EventHandler handler)
			{
				changed -= handler;
				if (!owner.AnyHandlers())
				{
					owner.Detach();
				}
			}

			/// <summary>
			/// Tells the listeners that the value changed in the layer.
			/// </summary>
			public void NotifyChanged()
			{
				ValueChanged?.Invoke(this, EventArgs.Empty);
				changed?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
