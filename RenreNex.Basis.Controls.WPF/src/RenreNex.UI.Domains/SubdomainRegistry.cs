using System;
using System.Collections.Generic;
using Model;
using RenreNex.UI.Names;

namespace RenreNex.UI.Domains
{
	/// <summary>
	/// The subdomains of a model as the subdomain editor edits them: a copy of their names and
	/// order that is written back into the model's collection only when synchronized. While the
	/// copy differs from the model it is busy.
	/// </summary>
	public class SubdomainRegistry : INameList
	{
		private readonly List<SubdomainEntry> entries = new List<SubdomainEntry>();
		private SubdomainCollection subdomains;
		private bool busy;
		private EventHandler changed;

		/// <summary>
		/// Binds the registry to the model's subdomains, or to none.
		/// </summary>
		public void SetSubdomainCollection(SubdomainCollection value)
		{
			subdomains = value;
		}

		/// <summary>
		/// Whether the copy has changes not yet written into the model.
		/// </summary>
		public bool IsBusy
		{
			get { return busy; }
		}

		public int Count
		{
			get { return entries.Count; }
		}

		public SubdomainEntry this[int index]
		{
			get { return entries[index]; }
		}

		/// <summary>
		/// Makes the copy anew from the model's subdomains; nothing is left to write.
		/// </summary>
		public void Refresh()
		{
			entries.Clear();
			if (subdomains != null)
			{
				for (int i = 0; i < subdomains.Count; i++)
				{
					Subdomain subdomain = subdomains.GetSubdomain(i);
					entries.Add(new SubdomainEntry(subdomain.GetName(), subdomain));
				}
			}
			busy = false;
			OnChanged();
		}

		/// <summary>
		/// Marks the copy as changed.
		/// </summary>
		public void Start()
		{
			if (!busy)
			{
				busy = true;
				OnChanged();
			}
		}

		/// <summary>
		/// Writes the copy into the model: the subdomains left out are deactivated, new ones are
		/// made, and all take the names and the order of the copy.
		/// </summary>
		public void Synchronize()
		{
			if (subdomains == null)
			{
				return;
			}
			List<Subdomain> kept = new List<Subdomain>();
			foreach (SubdomainEntry entry in entries)
			{
				if (entry.Subdomain == null)
				{
					entry.Subdomain = (Subdomain)subdomains.GetParent().Create();
				}
				entry.Subdomain.GetCaption().SetTextId(entry.Name);
				entry.Subdomain.GetCaption().SetText(entry.Name);
				kept.Add(entry.Subdomain);
			}
			for (int i = subdomains.Count - 1; i >= 0; i--)
			{
				Subdomain subdomain = subdomains.GetSubdomain(i);
				subdomains.RemoveAt(i);
				if (!kept.Contains(subdomain))
				{
					subdomain.Deactivate();
				}
			}
			foreach (Subdomain subdomain in kept)
			{
				subdomains.InsertSubdomain(subdomains.Count, subdomain);
			}
			busy = false;
			OnChanged();
		}

		/// <summary>
		/// Inserts an entry at the index.
		/// </summary>
		public void Insert(int index, SubdomainEntry entry)
		{
			entries.Insert(index, entry);
			busy = true;
			OnChanged();
		}

		/// <summary>
		/// Adds an entry at the end and returns its index.
		/// </summary>
		public int Add(SubdomainEntry entry)
		{
			Insert(entries.Count, entry);
			return entries.Count - 1;
		}

		/// <summary>
		/// Whether an entry other than the one at the index has the name.
		/// </summary>
		public bool IsNameUsed(string name, int index)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				if (i != index && entries[i].Name == name)
				{
					return true;
				}
			}
			return false;
		}

		public string GetName(int index)
		{
			return entries[index].Name;
		}

		public void SetName(int index, string name)
		{
			if (entries[index].Name != name)
			{
				entries[index].Name = name;
				busy = true;
				OnChanged();
			}
		}

		public void RemoveAt(int index)
		{
			entries.RemoveAt(index);
			busy = true;
			OnChanged();
		}

		public void Move(int sourceIndex, int targetIndex)
		{
			SubdomainEntry entry = entries[sourceIndex];
			entries.RemoveAt(sourceIndex);
			entries.Insert(targetIndex, entry);
			busy = true;
			OnChanged();
		}

		public void AddChanged(EventHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(EventHandler handler)
		{
			changed -= handler;
		}

		private void OnChanged()
		{
			if (changed != null)
			{
				changed(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// A subdomain in the editor's copy: its name, and the subdomain of the model it stands for,
	/// or null for one not yet made.
	/// </summary>
	public class SubdomainEntry
	{
		public SubdomainEntry(string name, Subdomain subdomain)
		{
			Name = name;
			Subdomain = subdomain;
		}

		public string Name { get; set; }

		public Subdomain Subdomain { get; set; }
	}
}
