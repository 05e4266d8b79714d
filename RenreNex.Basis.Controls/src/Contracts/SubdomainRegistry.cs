/*
 * Mirrors a sub-domain collection as a list of named items and can push edits made to the items
 * back into the collection. While attached, inserts, removals and renames in the collection are
 * copied into the items. Validation on either list, or a child change on the registry, sets the
 * busy flag that marks the two as out of step. Refresh rebuilds the items from the collection and
 * Synchronize rewrites the collection from the items, and both clear the flag. A counter of open
 * updates, starting at one, keeps the flag from being set while the registry is changing the lists
 * itself.
 */
using System;
using App.Layout;
using SfmElements;
using Model;

namespace Contracts
{
	/// <summary>
	/// It mirrors a collection of sub-domains.
	/// </summary>
	public partial class SubdomainRegistry : ObservableList
	{
		public SubdomainItem GetItem(int index)
		{
			return (SubdomainItem)base[index];
		}

		public SubdomainCollection GetSubdomainCollection()
		{
			return subdomains;
		}

		public void SetSubdomainCollection(SubdomainCollection value)
		{
			// Swapping collections first tears down the old mirror and then builds the new one;
			// setting the same instance does nothing.
			if (subdomains != value)
			{
				OnCleared(EventArgs.Empty);
				subdomains = value;
				OnRefreshed(EventArgs.Empty);
			}
		}

		public void AddCleared(EventHandler handler)
		{
			cleared += handler;
		}

		public void RemoveCleared(EventHandler handler)
		{
			cleared -= handler;
		}

		public void AddRefreshed(EventHandler handler)
		{
			refreshed += handler;
		}

		public void RemoveRefreshed(EventHandler handler)
		{
			refreshed -= handler;
		}

		/// <summary>
		/// Detach raises the update counter. Trace: the counter is 1 at construction and the first
		/// attach lowers it to 0. Each later swap detaches to 1 and reattaches to 0, and swapping
		/// to null leaves it at 1, so the flag stays down.
		/// </summary>
		protected new virtual void OnCleared(EventArgs e)
		{
			if (subdomains != null)
			{
				Detach();
				template = null;
			}
			base.Clear();
			if (cleared != null)
			{
				cleared(this, e);
			}
		}

		protected virtual void OnRefreshed(EventArgs e)
		{
			if (subdomains != null)
			{
				for (int i = 0; i < subdomains.Count; i++)
				{
					InsertItem(i, subdomains.GetSubdomain(i).GetName(), subdomains.GetSubdomain(i));
				}
				Attach();
				template = subdomains.GetParent();
			}
			SetBusy(false);
			if (refreshed != null)
			{
				refreshed(this, e);
			}
		}

		/// <summary>
		/// Rebuilds the items from the sub-domains.
		/// </summary>
		public void Refresh()
		{
			// Runs only when flagged; the update bracket keeps ResumeIfIdle from setting the flag
			// again during the inserts.
			if (busy)
			{
				BeginUpdate();
				base.Clear();
				if (subdomains != null)
				{
					for (int i = 0; i < subdomains.Count; i++)
					{
						InsertItem(i, subdomains.GetSubdomain(i).GetName(), subdomains.GetSubdomain(i));
					}
				}
				EndUpdate();
				SetBusy(false);
			}
		}

		/// <summary>
		/// Brings the sub-domains in line with the items.
		/// </summary>
		public void Synchronize()
		{
			// Handlers stay detached for the whole pass, so the removals and inserts made here are
			// not mirrored back into the items; each sub-domain still held by an item is first
			// tagged with the private marker.
			if (busy && subdomains != null)
			{
				Detach();
				for (int i = 0; i < Count; i++)
				{
					SubdomainItem item = GetItem(i);
					if (item.GetSubdomain() != null)
					{
						item.GetSubdomain().GetTags().Add(marker, marker);
					}
				}
				// Walking backwards keeps lower indices valid while untagged sub-domains are
				// removed, and tagged ones lose their tag. Example: a collection X, Y, Z with
				// items holding X and Z removes only Y.
				for (int i = subdomains.Count - 1; i >= 0; i--)
				{
					Subdomain subdomain = subdomains.GetSubdomain(i);
					if (subdomain.GetTags().Contains(marker))
					{
						subdomain.GetTags().Remove(marker);
					}
					else
					{
						RemoveSubdomain(i);
					}
				}
				// After pruning, items without a sub-domain get one made from the template, and
				// the others are moved and renamed to match their item.
				for (int i = 0; i < Count; i++)
				{
					SubdomainItem item = GetItem(i);
					if (item.GetSubdomain() == null)
					{
						CreateSubdomain(i, item);
					}
					else
					{
						UpdateSubdomain(i, item);
					}
				}
				Attach();
				SetBusy(false);
			}
		}

		private void RemoveSubdomain(int index)
		{
			subdomains.GetSubdomain(index).Deactivate();
			subdomains.RemoveAt(index);
		}

		private void Attach()
		{
			subdomains.AddValidated(new StateHandler(Subdomains_Validated));
			subdomains.AddRenamed(new SelectionHandler(Subdomains_Renamed));
			subdomains.AddChanged(new RotateHandler(Subdomains_Inserted));
			subdomains.AddRefreshed(new RotateHandler(Subdomains_Removed));
			EndUpdate();
		}

		private void Detach()
		{
			subdomains.RemoveValidated(new StateHandler(Subdomains_Validated));
			subdomains.RemoveRenamed(new SelectionHandler(Subdomains_Renamed));
			subdomains.RemoveChanged(new RotateHandler(Subdomains_Inserted));
			subdomains.RemoveRefreshed(new RotateHandler(Subdomains_Removed));
			BeginUpdate();
		}

		private void Subdomains_Renamed(object sender, ShapeSource args)
		{
			// A mirrored change that arrives while the registry is flagged raises
			// InvalidOperationException instead of being copied.
			if (busy)
			{
				throw new InvalidOperationException();
			}
			BeginUpdate();
			base.SetItemName(args.GetIndex(), args.GetName());
			EndUpdate();
		}

		private void Subdomains_Inserted(object sender, SubdomainChange args)
		{
			if (busy)
			{
				throw new InvalidOperationException();
			}
			BeginUpdate();
			InsertItem(args.GetIndex(), args.GetSubdomain().GetName(), args.GetSubdomain());
			EndUpdate();
		}

		private void Subdomains_Removed(object sender, SubdomainChange args)
		{
			if (busy)
			{
				throw new InvalidOperationException();
			}
			_ = GetItem(args.GetIndex());
			BeginUpdate();
			base.RemoveAt(args.GetIndex());
			EndUpdate();
		}

		private void Subdomains_Validated(object sender, EventArgs args)
		{
			ResumeIfIdle();
		}

		protected override void OnValidated(StateArgs args)
		{
			base.OnValidated(args);
			ResumeIfIdle();
		}

		protected override void OnChildChanged(ChildChange change)
		{
			base.OnChildChanged(change);
			ResumeIfIdle();
		}

		public bool IsBusy()
		{
			return busy;
		}

		protected bool IsIdle()
		{
			return updateCount == 0;
		}

		public void AddChanged(EventHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(EventHandler handler)
		{
			changed -= handler;
		}

		protected virtual void OnChanged(EventArgs e)
		{
			if (changed != null)
			{
				changed(this, e);
			}
		}

		protected void SetBusy(bool value)
		{
			if (busy != value)
			{
				busy = value;
				OnChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sets the flag only when no update is open, so changes the registry makes itself are not
		/// reported as pending.
		/// </summary>
		protected void ResumeIfIdle()
		{
			if (updateCount == 0)
			{
				SetBusy(true);
			}
		}

		protected void EndUpdate()
		{
			updateCount--;
		}

		protected void BeginUpdate()
		{
			updateCount++;
		}

		public void Start()
		{
			SetBusy(true);
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <summary>
		/// Inserts an item for the specified subdomain.
		/// </summary>
		private void InsertItem(int index, string name, Subdomain subdomain)
		{
			Insert(index, name, new SubdomainItem(subdomain));
		}

		/// <summary>
		/// Creates, from the parent of the collection, the subdomain of an item that has none and
		/// puts it at the item's position.
		/// </summary>
		private void CreateSubdomain(int index, SubdomainItem item)
		{
			// Uses the template taken from the collection's parent at attach time, and names the
			// new caption after the item.
			Subdomain subdomain = (Subdomain)template.Create();
			subdomain.GetCaption().SetTextId(GetItemName(index));
			item.SetSubdomain(subdomain);
			subdomains.InsertSubdomain(index, subdomain);
		}

		/// <summary>
		/// Moves the subdomain of an item to the item's position and gives it the item's name.
		/// </summary>
		private void UpdateSubdomain(int index, SubdomainItem item)
		{
			Subdomain subdomain = item.GetSubdomain();
			int current = subdomains.IndexOf(subdomain);
			// Example: items B, A against a collection A, B. At index 0, B is found at 1, removed
			// and reinserted at 0; A is then already at 1.
			if (current != index)
			{
				subdomains.RemoveAt(current);
				subdomains.InsertSubdomain(index, subdomain);
			}
			string name = GetItemName(index);
			if (subdomain.GetName() != name)
			{
				subdomain.GetCaption().SetTextId(name);
				subdomains.SetItemName(index, name);
			}
		}

		public SubdomainRegistry()
		{
			marker = new object();
			// One update stays open until a collection is attached, so no change can flag the
			// registry before then.
			updateCount = 1;
		}

		private SubdomainCollection subdomains;
		private Template template;
		private EventHandler cleared;
		private EventHandler refreshed;
		private EventHandler changed;
		private object marker;
		private bool busy;
		private int updateCount;
	}
}
