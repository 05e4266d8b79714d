/*
 * Counts entries and how many are active, and calls OnDeactivating each time IsReady, the equality
 * of the two counts, changes value. OnEntryRelinking and OnEntriesAdding count entries in, and
 * OnEntryCommitting and OnEntriesDeleted count them out. In each case an active entry moves both
 * counts and an inactive one changes only the total. OnEntryRemoving records a change in an
 * entry's activity by moving the active count alone.
 */
using System.Collections;


using App.TreeNodes;
using Nodes;


namespace App.Controls.Base
{
	/// <summary>Counts the entries and tracks whether all of them are active.</summary>
	public abstract class SemiReplicaCounter : CounterBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="SemiReplicaCounter" /> class.</summary>
		protected SemiReplicaCounter(CacheBase cache, INodeSource source)
			: base(cache, source)
		{
		}

		#endregion

		#region Fields

		private int totalCount;
		private int readyCount;

		#endregion

		#region Public properties

		/// <summary>Gets a value indicating whether all entries are active.</summary>
		public override bool IsReady()
		{
			return totalCount == readyCount;
		}

		#endregion

		#region Protected methods

		protected override void OnEntryRelinking(TreeNode entry)
		{
			base.OnEntryRelinking(entry);
			if (entry.IsActive()) {
				totalCount++;
				readyCount++;
			} else {
				AddPending();
			}
		}

		protected override void OnEntryCommitting(TreeNode entry)
		{
			base.OnEntryCommitting(entry);
			if (entry.IsActive()) {
				totalCount--;
				readyCount--;
			} else {
				RemovePending();
			}
		}

		protected override void OnEntriesAdding(ICollection entries)
		{
			base.OnEntriesAdding(entries);
			foreach (TreeNode entry in entries) {
				if (entry.IsActive()) {
					totalCount++;
					readyCount++;
				} else {
					AddPending();
				}
			}
		}

		protected override void OnEntriesDeleted(ICollection entries)
		{
			base.OnEntriesDeleted(entries);
			foreach (TreeNode entry in entries) {
				if (entry.IsActive()) {
					totalCount--;
					readyCount--;
				} else {
					RemovePending();
				}
			}
		}

		protected override void OnEntryRemoving(TreeNode entry)
		{
			base.OnEntryRemoving(entry);
			if (entry.IsActive()) {
				MarkReady();
			} else {
				MarkNotReady();
			}
		}

		#endregion

		#region Private methods

		private void AddPending()
		{
			if (readyCount == totalCount++) {
				OnDeactivating();
			}
		}

		/// <summary>
		/// Decrements first, then compares. At 2 of 3 active, removing the inactive entry leaves 2
		/// of 2 and calls OnDeactivating.
		/// </summary>
		private void RemovePending()
		{
			totalCount--;
			if (readyCount == totalCount) {
				OnDeactivating();
			}
		}

		/// <summary>
		/// At 2 of 3, an entry turning active gives 3 of 3 and calls OnDeactivating. Short of
		/// equality, nothing is raised.
		/// </summary>
		private void MarkReady()
		{
			readyCount++;
			if (readyCount == totalCount) {
				OnDeactivating();
			}
		}

		private void MarkNotReady()
		{
			if (readyCount-- == totalCount) {
				OnDeactivating();
			}
		}

		#endregion
	}
}
