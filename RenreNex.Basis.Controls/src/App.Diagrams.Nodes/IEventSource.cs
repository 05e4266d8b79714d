using System;
using App.Diagrams.Links;

namespace App.Diagrams.Nodes
{
	/// <summary>
	/// A node that tells of its events and takes the items attached to it after checking them.
	/// </summary>
	public interface IEventSource
	{
		void AddFirstRaisedHandler(EventHandler<EventArgs> value);

		void RemoveFirstRaisedHandler(EventHandler<EventArgs> value);

		void AddSecondRaisedHandler(EventHandler<EventArgs> value);

		void RemoveSecondRaisedHandler(EventHandler<EventArgs> value);

		void AddAttachingHandler(EventHandler<EventArgs> value);

		void RemoveAttachingHandler(EventHandler<EventArgs> value);

		/// <summary>
		/// Whether the item may be attached; an accepted item waits to be attached.
		/// </summary>
		bool CanAttach(IItem item);

		/// <summary>
		/// Drops the item waiting to be attached.
		/// </summary>
		void CancelAttach(IItem item);
	}
}
