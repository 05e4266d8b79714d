using System;

namespace App.Diagrams.Links
{
	/// <summary>
	/// A reference to an element of a diagram: its target, which may be changed or removed, and
	/// whether the reference is active. Each change is told before and after it is made.
	/// </summary>
	public abstract class ElementReference
	{
		private object target;
		private bool active = true;

		public object GetTarget()
		{
			return target;
		}

		/// <summary>
		/// Points the reference at another element.
		/// </summary>
		public void SetTarget(object value)
		{
			if (!Equals(target, value))
			{
				OnChanging(EventArgs.Empty);
				target = value;
				OnChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The target leaves its diagram: the reference points at nothing.
		/// </summary>
		public void Remove()
		{
			if (target != null)
			{
				OnRemoving(EventArgs.Empty);
				target = null;
				OnRemoved(EventArgs.Empty);
			}
		}

		public bool IsActive()
		{
			return active;
		}

		public void Reactivate()
		{
			if (!active)
			{
				active = true;
				OnActivated(EventArgs.Empty);
			}
		}

		public void Inactivate()
		{
			if (active)
			{
				active = false;
				OnInactivated(EventArgs.Empty);
			}
		}

		protected virtual void OnActivated(EventArgs e)
		{
		}

		protected virtual void OnInactivated(EventArgs e)
		{
		}

		protected virtual void OnRemoving(EventArgs e)
		{
		}

		protected virtual void OnRemoved(EventArgs e)
		{
		}

		protected virtual void OnChanging(EventArgs e)
		{
		}

		protected virtual void OnChanged(EventArgs e)
		{
		}
	}
}
