using System;
using System.Collections.Generic;

namespace Modifications
{
	/// <summary>
	/// Binds the properties of a layer to the property editors: each binding stands for one
	/// property. The controller listens to the layer while it is bound, and tells the editors
	/// when a value or its availability changes.
	/// </summary>
	public abstract class BindingController
	{
		protected readonly object target;
		private readonly List<Binding> bindings = new List<Binding>();
		private EventHandler valueChanged;
		private EventHandler availabilityChanged;
		private bool bound;

		protected BindingController(object target)
		{
			this.target = target;
		}

		/// <summary>
		/// The layer whose properties are bound.
		/// </summary>
		public object GetTarget()
		{
			return target;
		}

		/// <summary>
		/// The bindings of the properties, in the order they were made.
		/// </summary>
		public IList<Binding> GetBindings()
		{
			return bindings;
		}

		public bool IsBound()
		{
			return bound;
		}

		/// <summary>
		/// Starts listening to the layer.
		/// </summary>
		public void Bind()
		{
			if (!bound)
			{
				bound = true;
				PushToTarget();
			}
		}

		/// <summary>
		/// Stops listening to the layer.
		/// </summary>
		public void Unbind()
		{
			if (bound)
			{
				bound = false;
				PullFromTarget();
			}
		}

		/// <summary>
		/// Raised with the binding as sender when the value of its property changes.
		/// </summary>
		public void AddValueChanged(EventHandler handler)
		{
			valueChanged += handler;
		}

		public void RemoveValueChanged(EventHandler handler)
		{
			valueChanged -= handler;
		}

		/// <summary>
		/// Subscribes to the layer.
		/// </summary>
		protected virtual void PushToTarget()
		{
		}

		/// <summary>
		/// Unsubscribes from the layer.
		/// </summary>
		protected virtual void PullFromTarget()
		{
		}

		/// <summary>
		/// The binding of one property of the layer.
		/// </summary>
		public abstract class Binding
		{
			private readonly BindingController owner;
			private int updating;

			protected Binding(BindingController owner)
			{
				this.owner = owner;
				owner.bindings.Add(this);
			}

			public BindingController GetOwner()
			{
				return owner;
			}

			/// <summary>
			/// The layer.
			/// </summary>
			protected object Target()
			{
				return owner.target;
			}

			public virtual event EventHandler ValueChanged;

			/// <summary>
			/// Whether the property can be edited now.
			/// </summary>
			public abstract bool CanBind { get; }

			/// <summary>
			/// The value of the property; a binding without a setter is read only.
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
			/// Whether the binding is writing its value into the layer.
			/// </summary>
			public bool IsUpdating()
			{
				return updating > 0;
			}

			/// <summary>
			/// Writes the value from an editor; the change the layer reports meanwhile is the
			/// binding's own.
			/// </summary>
			public void SetValue(object value)
			{
				updating++;
				try
				{
					Value = value;
				}
				finally
				{
					updating--;
				}
			}

			/// <summary>
			/// Tells the editors that the value of the property changed in the layer.
			/// </summary>
			public void NotifyValueChanged()
			{
				ValueChanged?.Invoke(this, EventArgs.Empty);
				owner.valueChanged?.Invoke(this, EventArgs.Empty);
			}

			/// <summary>
			/// Tells the editors that the property may have become available or unavailable.
			/// </summary>
			public void RefreshAvailability()
			{
				owner.availabilityChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
