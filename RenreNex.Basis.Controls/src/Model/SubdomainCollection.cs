/*
 * Holds the sub-domains of a parent template as a named observable list and turns the list's base
 * notifications into typed events. Inserts raise the changed event and removals the refreshed
 * event, each carrying the index and sub-domain, and child changes raise renamed. The collection
 * also reads and writes itself as an XML subdomains section, building each read sub-domain from
 * the parent. It can also deactivate all its members.
 */
using System;
using System.Xml;
using App.Layout;
using Arcs;
using SfmElements;
using Contracts;

namespace Model
{
	/// <summary>
	/// It represents a collection of sub-domains.
	/// </summary>
	public class SubdomainCollection : ObservableList
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="parent">The parent template.</param>
		public SubdomainCollection(Template parent)
		{
			this.parent = parent;
		}

		public Template GetParent()
		{
			return parent;
		}

		public void AddChanged(RotateHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(RotateHandler handler)
		{
			changed -= handler;
		}

		public void AddRefreshed(RotateHandler handler)
		{
			refreshed += handler;
		}

		public void RemoveRefreshed(RotateHandler handler)
		{
			refreshed -= handler;
		}

		public void AddRenamed(SelectionHandler handler)
		{
			renamed += handler;
		}

		public void RemoveRenamed(SelectionHandler handler)
		{
			renamed -= handler;
		}

		public void AddRequested(ItemHandler handler)
		{
			requested += handler;
		}

		public void RemoveRequested(ItemHandler handler)
		{
			requested -= handler;
		}

		public void AddValidating(StateHandler handler)
		{
			validating += handler;
		}

		public void RemoveValidating(StateHandler handler)
		{
			validating -= handler;
		}

		public void AddValidated(StateHandler handler)
		{
			validated += handler;
		}

		public void RemoveValidated(StateHandler handler)
		{
			validated -= handler;
		}

		public Subdomain GetSubdomain(int index)
		{
			return (Subdomain)base[index];
		}

		/// <summary>
		/// Writes the sub-domains as an XML section.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			// An empty collection writes nothing, not even an empty element. Members are numbered
			// from 1, so three sub-domains get 1, 2 and 3.
			if (Count > 0)
			{
				writer.WriteComment(" This section defines the subdomains ");
				writer.WriteStartElement("subdomains");
				for (int i = 0; i < Count; i++)
				{
					GetSubdomain(i).WriteXml(writer, i + 1);
				}
				writer.WriteEndElement();
			}
		}

		protected override void OnRequested(ItemRequestArgs args)
		{
			if (requested != null)
			{
				requested(this, (LayerSource)args);
			}
			base.OnRequested(args);
		}

		protected override void OnValidating(StateArgs args)
		{
			// Validating listeners are called before the base, while validated listeners are
			// called after it.
			if (validating != null)
			{
				validating(this, (ShapeHolder)args);
			}
			base.OnValidating(args);
		}

		protected override void OnValidated(StateArgs args)
		{
			base.OnValidated(args);
			if (validated != null)
			{
				validated(this, (ShapeHolder)args);
			}
		}

		protected override void OnChildChanged(ChildChange change)
		{
			base.OnChildChanged(change);
			if (renamed != null)
			{
				// Every child change is passed on as a ShapeSource, and the cast throws for any
				// other subtype.
				renamed(this, (ShapeSource)change);
			}
		}

		protected override void OnItemInserted(int index, object item)
		{
			base.OnItemInserted(index, item);
			if (changed != null)
			{
				changed(this, new SubdomainChange(index, (Subdomain)item));
			}
		}

		protected override void OnItemRemoved(int index, object item)
		{
			base.OnItemRemoved(index, item);
			if (refreshed != null)
			{
				refreshed(this, new SubdomainChange(index, (Subdomain)item));
			}
		}

		/// <summary>
		/// Inserts a subdomain at the specified index.
		/// </summary>
		public void InsertSubdomain(int index, Subdomain subdomain)
		{
			Insert(index, subdomain.GetName(), subdomain);
		}

		/// <summary>
		/// Reads the subdomains section, if the reader stands on it, adding each subdomain made by
		/// the parent in the order of the section.
		/// </summary>
		public bool ReadXml(XmlReader reader)
		{
			// Returns false and leaves the reader where it is when it is not on a subdomains start
			// element.
			if (!reader.IsStartElement("subdomains"))
			{
				return false;
			}
			// Existing members are cleared before reading, even when the section is empty.
			Clear();
			if (reader.IsEmptyElement)
			{
				// An empty element is consumed in one read and leaves the collection empty.
				reader.Read();
				return true;
			}
			reader.ReadStartElement("subdomains");
			while (reader.IsStartElement("subdomain"))
			{
				// The loop advances only as far as each Subdomain.ReadXml moves the reader.
				// Appending at Count keeps document order and raises changed for each member.
				Subdomain subdomain = (Subdomain)parent.Create();
				subdomain.ReadXml(reader);
				InsertSubdomain(Count, subdomain);
			}
			reader.ReadEndElement();
			return true;
		}

		protected virtual void OnDeactivating(EventArgs e)
		{
		}

		protected virtual void OnDeactivated(EventArgs e)
		{
		}

		/// <summary>
		/// Deactivates all sub-domains.
		/// </summary>
		public void Deactivate()
		{
			// The deactivating hook runs before any member is deactivated, and the deactivated
			// hook runs after all of them.
			OnDeactivating(EventArgs.Empty);
			foreach (Subdomain subdomain in this)
			{
				subdomain.Deactivate();
			}
			OnDeactivated(EventArgs.Empty);
		}

		private Template parent;
		private RotateHandler changed;
		private RotateHandler refreshed;
		private SelectionHandler renamed;
		private ItemHandler requested;
		private StateHandler validating;
		private StateHandler validated;
	}
}
