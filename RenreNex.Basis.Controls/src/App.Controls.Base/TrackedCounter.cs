/*
 * Holds once per entry from its detaching notice until its committing notice. Batch removals take
 * HoldBy and batch deletions take ReleaseBy, each for the collection's Count, and every hold is
 * taken after the base handler has run.
 */
using System;
using System.Collections;


using App.TreeNodes;
using App.Rules;
using Nodes;


namespace App.Controls.Base
{
	/// <summary>Holds the element while its entries are being detached.</summary>
	public abstract class TrackedCounter : SelectionBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="TrackedCounter" /> class.</summary>
		protected TrackedCounter(CacheBase cache, INodeSource source)
			: base(cache, source)
		{
		}

		#endregion

		#region Protected methods

		protected override void OnEntryDetaching(TreeNode entry)
		{
			base.OnEntryDetaching(entry);
			Hold();
		}

		protected override void OnEntryCommitting(TreeNode entry)
		{
			base.OnEntryCommitting(entry);
			Release();
		}

		protected override void OnEntriesRemoving(ICollection entries)
		{
			base.OnEntriesRemoving(entries);
			HoldBy(entries.Count);
		}

		/// <summary>
		/// A batch release must cover as many entries as the matching hold did.
		/// </summary>
		protected override void OnEntriesDeleted(ICollection entries)
		{
			base.OnEntriesDeleted(entries);
			ReleaseBy(entries.Count);
		}

		#endregion
	}
}
