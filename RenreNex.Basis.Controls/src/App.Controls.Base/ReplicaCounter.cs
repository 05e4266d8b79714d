/*
 * Counts replicas and how many of them are ready, reports through IsEmpty whether the two counts
 * match, and calls RaiseClosed each time that answer flips. Adding or removing a ready replica
 * moves both counts together, so the answer stays the same. A not-ready replica goes through
 * AddPending or RemovePending. OnReplicaStateChanged moves only the ready count. A replica must
 * report the same readiness when it is removed as it did when it was last counted.
 */
using System.Collections;


using App.Contexts;
using App.Events;
using Nodes;


namespace App.Controls.Base
{
	/// <summary>Counts the replicas and tracks whether all of them are ready.</summary>
	public abstract class ReplicaCounter : RoutedSubject
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="ReplicaCounter" /> class.</summary>
		protected ReplicaCounter(TrackedCollectionBase collection, IStorageRecord record)
			: base(collection, record)
		{
		}

		#endregion

		#region Fields

		/// <summary>
		/// Both counts start at zero, so a new counter reports every replica ready until a pending
		/// one arrives.
		/// </summary>
		private int totalCount;
		private int readyCount;

		#endregion

		#region Public properties

		/// <summary>Gets a value indicating whether all replicas are ready.</summary>
		public override bool IsEmpty()
		{
			return totalCount == readyCount;
		}

		#endregion

		#region Protected methods

		protected override void OnReplicaAdded(ModelElement replica)
		{
			base.OnReplicaAdded(replica);
			if (replica.IsReady()) {
				totalCount++;
				readyCount++;
			} else {
				AddPending();
			}
		}

		protected override void OnReplicaRemoved(ModelElement replica)
		{
			base.OnReplicaRemoved(replica);
			if (replica.IsReady()) {
				totalCount--;
				readyCount--;
			} else {
				RemovePending();
			}
		}

		protected override void OnReplicasAdded(ICollection replicas)
		{
			base.OnReplicasAdded(replicas);
			foreach (ModelElement replica in replicas) {
				if (replica.IsReady()) {
					totalCount++;
					readyCount++;
				} else {
					AddPending();
				}
			}
		}

		protected override void OnReplicasRemoved(ICollection replicas)
		{
			base.OnReplicasRemoved(replicas);
			foreach (ModelElement replica in replicas) {
				if (replica.IsReady()) {
					totalCount--;
					readyCount--;
				} else {
					RemovePending();
				}
			}
		}

		protected override void OnReplicaStateChanged(ModelElement replica)
		{
			base.OnReplicaStateChanged(replica);
			if (replica.IsReady()) {
				MarkReady();
			} else {
				MarkNotReady();
			}
		}

		#endregion

		#region Private methods

		private void AddPending()
		{
			// The test reads totalCount before the increment. With 2 of 2 ready, adding a pending
			// replica sees 2 == 2, raises, and leaves 2 of 3.
			if (readyCount == totalCount++) {
				RaiseClosed();
			}
		}

		private void RemovePending()
		{
			totalCount--;
			if (readyCount == totalCount) {
				RaiseClosed();
			}
		}

		private void MarkReady()
		{
			readyCount++;
			if (readyCount == totalCount) {
				RaiseClosed();
			}
		}

		private void MarkNotReady()
		{
			if (readyCount-- == totalCount) {
				RaiseClosed();
			}
		}

		#endregion
	}
}
