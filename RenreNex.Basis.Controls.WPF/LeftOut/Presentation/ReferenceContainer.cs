using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace Presentation
{
	/// <summary>
	/// Represents a form element with internal reference.
	/// </summary>
	public abstract class ReferenceContainer : TextShape
	{
		private App.Axes.NicknamedReference ourRefContainer;
		private bool isSuspended;

		#region события

		/// <summary>
		/// Occurs when the reference has been attached.
		/// </summary>
		public event EventHandler Attached;

		/// <summary>
		/// Occurs when the reference has been detached.
		/// </summary>
		public event EventHandler Detached;

		/// <summary>
		/// Raises the Attached event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void RaiseAttached(EventArgs e)
		{
			if (Attached != null)
			{
				Attached(this, e);
			}
		}

		/// <summary>
		/// Raises the Detached event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void RaiseDetached(EventArgs e)
		{
			if (Detached != null)
			{
				Detached(this, e);
			}
		}

		#endregion

		#region конструкторы

		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceContainer" /> class.
		/// </summary>
		public ReferenceContainer(string nickname)
			: base(nickname)
		{
		}

		#endregion

		#region свойства

		/// <summary>
		/// Returns a reference on the reference expression container.
		/// </summary>
		public App.Axes.NicknamedReference GetReferenceRoot()
		{
			return ourRefContainer;
		}

		/// <summary>
		/// Whether the reference is suspended.
		/// </summary>
		protected bool IsSuspended()
		{
			return isSuspended;
		}

		/// <summary>
		/// Called when the reference is reset.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnReset(EventArgs e)
		{
		}

		/// <summary>
		/// Whether the reference can be edited.
		/// </summary>
		public virtual bool CanEdit()
		{
			return false;
		}

		#endregion
	}
}
