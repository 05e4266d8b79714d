using System.Collections;
using App.Controls.Base;
using App.TreeNodes;
using App.Rules;
using Core;
using Nodes;

namespace App.Controls
{
	/// <summary>
	/// Represents an element node that keeps the tracker informed about its content entries.
	/// </summary>
	public abstract class ElementNode : NodeLink
	{
		protected ElementNode(CacheBase reference, ScopeNode scope) : base(reference, scope)
		{
		}

		/// <summary>
		/// Each entry hook calls base first and then updates the tracker for the same key.
		/// </summary>
		protected override void OnEntryCommitted(TreeNode entry)
		{
			base.OnEntryCommitted(entry);
			this.TrackContent((ContentNode)(object)entry);
		}

		protected override void OnEntryFlushing(TreeNode entry)
		{
			base.OnEntryFlushing(entry);
			this.UntrackContent((ContentNode)(object)entry);
		}

		protected override void OnEntryFlushed(TreeNode entry)
		{
			base.OnEntryFlushed(entry);
			this.OpenContent((ContentNode)(object)entry);
		}

		protected override void OnEntryFinishing(TreeNode entry)
		{
			base.OnEntryFinishing(entry);
			this.CloseContent((ContentNode)(object)entry);
		}

		/// <summary>
		/// Batch hooks repeat the single-entry tracker calls for every entry in the collection.
		/// </summary>
		protected override void OnEntriesUpdating(ICollection entries)
		{
			base.OnEntriesUpdating(entries);
			// Every entry must be a ContentNode; any other type throws InvalidCastException.
			foreach (ContentNode content in entries)
			{
				this.TrackContent(content);
			}
		}

		protected override void OnEntriesUpdated(ICollection entries)
		{
			base.OnEntriesUpdated(entries);
			foreach (ContentNode content in entries)
			{
				this.UntrackContent(content);
			}
		}

		protected override void OnEntriesReplacing(ICollection entries)
		{
			base.OnEntriesReplacing(entries);
			foreach (ContentNode content in entries)
			{
				this.OpenContent(content);
			}
		}

		protected override void OnEntriesRelinking(ICollection entries)
		{
			base.OnEntriesRelinking(entries);
			foreach (ContentNode content in entries)
			{
				this.CloseContent(content);
			}
		}

		/// <summary>
		/// The element's contents are the parts its section counts: a content that comes in is a
		/// part not yet ready, opening makes it ready, closing unready, and it leaves unready. The
		/// section sets the element's loaded state when every part is ready. An element without a
		/// counting section counts nothing.
		/// </summary>
		private CounterState GetCounter(ContentNode content)
		{
			SectionNaming host = content.GetHost() as SectionNaming;
			return host != null ? host.GetSection() as CounterState : null;
		}

		private void TrackContent(ContentNode content)
		{
			GetCounter(content)?.AddPart();
		}

		private void UntrackContent(ContentNode content)
		{
			GetCounter(content)?.RemovePart();
		}

		private void OpenContent(ContentNode content)
		{
			GetCounter(content)?.OpenPart();
		}

		private void CloseContent(ContentNode content)
		{
			GetCounter(content)?.ClosePart();
		}

		protected class SelectionItem : CounterBase.CounterState
		{
			protected class SelectionItemBase : SelectionBase.SelectionState.SelectionEntry
			{
				public SelectionItemBase(ElementNode.SelectionItem item, VersionedName key) : base(item, key)
				{
				}

				/// <summary>
				/// Resolves the selected key to a node; an unknown key clears the node instead of
				/// throwing.
				/// </summary>
				protected override void ApplySelection()
				{
					base.ApplySelection();
					TreeNode node = SessionBase.ObservableHost.ObservableHostItem.FindNode(base.GetSelectedKey());
					if (node == null)
					{
						base.SetNode(null);
						return;
					}
					// The child is looked up in the found node's items using the owner element's
					// child collection reference.
					TreeNode selected = node.CreateRenderer().GetItem(((ElementNode)(object)this.ResolveOwner()).CreateChildCollection());
					this.SetNode(selected);
				}
			}
		}
	}
}
