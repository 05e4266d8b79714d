using System;
using Microsoft.FSharp.Control;

namespace App.Diagrams.Links
{
	/// <summary>
	/// A view that an element makes of itself; among the views of an element, the one with the
	/// highest priority is taken. A view is drawn again after it has been invalidated; its data is
	/// read again after the data has been invalidated.
	/// </summary>
	public abstract class ViewHandle
	{
		private readonly object owner;
		private bool invalid = true;
		private bool dataInvalid = true;
		private EventHandler redrawn;
		private readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> layoutChanged = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

		protected ViewHandle(object owner)
		{
			this.owner = owner;
		}

		public object Owner
		{
			get { return owner; }
		}

		public virtual int GetPriority()
		{
			return 0;
		}

		/// <summary>
		/// The order in which the views of a diagram are drawn.
		/// </summary>
		public virtual int Order
		{
			get { return 0; }
		}

		/// <summary>
		/// Whether the view waits to be drawn again.
		/// </summary>
		public bool IsInvalid
		{
			get { return invalid; }
		}

		/// <summary>
		/// Whether the view's data waits to be read again.
		/// </summary>
		public bool IsDataInvalid
		{
			get { return dataInvalid; }
		}

		/// <summary>
		/// Occurs when the place or the size of the view on its page changed.
		/// </summary>
		public IEvent<EventHandler<EventArgs>, EventArgs> GetLayoutChanged()
		{
			return layoutChanged.Publish;
		}

		public void NotifyLayoutChanged()
		{
			layoutChanged.Trigger(this, EventArgs.Empty);
		}

		/// <summary>
		/// Marks the view to be drawn again.
		/// </summary>
		public void Invalidate()
		{
			invalid = true;
		}

		/// <summary>
		/// Marks the view to be drawn again, as its node asks when the node is invalidated.
		/// </summary>
		public void aq()
		{
			Invalidate();
		}

		/// <summary>
		/// Marks the view's data to be read again; the view is drawn again too.
		/// </summary>
		public void InvalidateData()
		{
			dataInvalid = true;
			invalid = true;
		}

		/// <summary>
		/// Draws the view now.
		/// </summary>
		public void Redraw()
		{
			OnRefresh(EventArgs.Empty);
		}

		/// <summary>
		/// Draws the view: its data is read again when it was invalidated.
		/// </summary>
		public virtual void OnRefresh(EventArgs e)
		{
			dataInvalid = false;
			invalid = false;
			if (redrawn != null)
			{
				redrawn(this, e);
			}
		}
	}
}
