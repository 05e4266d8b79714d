using System;
using System.Xml;

using Bindings;
using Lists;
using ListNotifications;
using ObservableLists;

namespace Domains
{
	/// <summary>
	/// This class represents the collection of subdomains of a model.
	/// </summary>
	public class DomainCollection: ObservableList
	{
		/// <summary>
		/// Create a new collection of subdomains for the specified owner.
		/// </summary>
		public DomainCollection(VSModel owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Return the owner of the collection.
		/// </summary>
		public VSModel Owner
		{
			get { return owner; }
		}

		/// <summary>
		/// Get a subdomain at the specified index.
		/// </summary>
		public new VSDomain this[int index]
		{
			// The cast assumes every stored item is a VSDomain and throws for any other kind of
			// item.
			get { return (VSDomain)base[index]; }
		}

		/// <summary>
		/// Occurs when a subdomain is inserted.
		/// </summary>
		public event DomainInsertedHandler ItemInserted;

		/// <summary>
		/// Occurs when a subdomain is replaced.
		/// </summary>
		public event DomainInsertedHandler ItemChanging;

		/// <summary>
		/// Occurs when a subdomain is removed.
		/// </summary>
		public event DomainRemovedHandler ItemRemoved;

		/// <summary>
		/// Occurs when the collection is cleared.
		/// </summary>
		public event DomainNotificationHandler ListCleared;

		/// <summary>
		/// Occurs before the collection is sorted.
		/// </summary>
		public event DomainChangeHandler ListSorting;

		/// <summary>
		/// Occurs after the collection is sorted.
		/// </summary>
		public event DomainChangeHandler ListSorted;

		/// <summary>
		/// Convert the subdomains to their XML representation.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			// An empty collection writes nothing at all, not even an empty subdomains element.
			if (this.Count > 0) {
				writer.WriteComment(" This section defines the subdomains ");
				writer.WriteStartElement("subdomains");
				for (int i = 0; i < this.Count; i++) {
					// Subdomains are numbered from one in the XML, so the subdomain at index 0 is
					// written with number 1.
					this[i].ToXml(writer, i + 1);
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Raises the ListCleared event.
		/// </summary>
		protected override void OnListCleared(ListClearedArgs e)
		{
			if (ListCleared != null) {
				// Listeners get the cleared notification before the base class handles it; every
				// other notification here goes to the base class first.
				ListCleared(this, (DomainNotification)e);
			}
			base.OnListCleared(e);
		}

		/// <summary>
		/// Raises the ItemRemoved event.
		/// </summary>
		protected override void OnItemRemoved(ItemRemovedArgs e)
		{
			// The base class runs before listeners, so a handler that reads the collection sees
			// the removal already done.
			base.OnItemRemoved(e);
			if (ItemRemoved != null) {
				ItemRemoved(this, (DomainRemovedArgs)e);
			}
		}

		/// <summary>
		/// Raises the ItemInserted event.
		/// </summary>
		protected override void OnItemInserted(ItemInsertedArgs e)
		{
			base.OnItemInserted(e);
			if (ItemInserted != null) {
				ItemInserted(this, (DomainInsertedArgs)e);
			}
		}

		/// <summary>
		/// Raises the ItemChanging event.
		/// </summary>
		protected override void OnItemReplaced(ItemInsertedArgs e)
		{
			base.OnItemReplaced(e);
			if (ItemChanging != null) {
				ItemChanging(this, (DomainInsertedArgs)e);
			}
		}

		/// <summary>
		/// Called before the subdomains are reset.
		/// </summary>
		protected virtual void OnBeginUpdate(EventArgs e)
		{
		}

		/// <summary>
		/// Called after the subdomains are reset.
		/// </summary>
		protected virtual void OnEndUpdate(EventArgs e)
		{
		}

		/// <summary>
		/// Reset the subdomains of the collection.
		/// </summary>
		public void ResetItems()
		{
			OnBeginUpdate(EventArgs.Empty);
			// Every subdomain is cleared in place, but none is removed, so the count and order
			// stay the same.
			foreach (VSDomain subdomain in this) subdomain.Clear();
			OnEndUpdate(EventArgs.Empty);
		}

		private VSModel owner;
	}

	/// <summary>
	/// Provides data for the ItemInserted event.
	/// </summary>
	public class DomainInsertedArgs: ItemInsertedArgs
	{
		/// <summary>
		/// Return a subdomain.
		/// </summary>
		public VSDomain Domain
		{
			get { return (VSDomain)Item; }
		}
	}

	/// <summary>
	/// Provides data for the ItemRemoved event.
	/// </summary>
	public class DomainRemovedArgs: ItemRemovedArgs
	{
		/// <summary>
		/// Return a subdomain.
		/// </summary>
		public VSDomain Domain
		{
			get { return (VSDomain)Item; }
		}
	}
}
