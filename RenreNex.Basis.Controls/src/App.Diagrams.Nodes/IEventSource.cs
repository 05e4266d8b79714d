using System;
using App.Diagrams.Links;

namespace App.Diagrams.Nodes
{
	/// <summary>
	/// A node that tells of its events and takes the items attached to it after checking them.
	/// </summary>
	public interface IEventSource
	{
		void A(EventHandler<EventArgs> value);

		void a(EventHandler<EventArgs> value);

		void B(EventHandler<EventArgs> value);

		void b(EventHandler<EventArgs> value);

		void C(EventHandler<EventArgs> value);

		void c(EventHandler<EventArgs> value);

		/// <summary>
		/// Whether the item may be attached; an accepted item waits to be attached.
		/// </summary>
		bool A(IItem item);

		/// <summary>
		/// Drops the item waiting to be attached.
		/// </summary>
		void a(IItem item);
	}
}
