/*
 * Writes a console line for each action notice and for each replica, name, subname and range event
 * it receives, by forwarding every override to a private method in the partial class files.
 * Message notices begin an action, and the empty and flag notices end it, so each start line is
 * expected to be followed by a completion line. None of these overrides calls the base method.
 */
using System;


using Core;


namespace Nodes
{
	/// <summary>Provides an observer on simulation process.</summary>
	public partial class ActionLogger : Partition
	{
		#region Constructors
		
		/// <summary>Initializes a new instance of the <see cref="ActionLogger" /> class.</summary>
		public ActionLogger(IStorageProvider provider)
			: base(provider)
		{
		}
		
		/// <summary>Initializes a new instance of the <see cref="ActionLogger" /> class.</summary>
		public ActionLogger(IStorageProvider provider, AttachedValueStore store)
			: base(provider, store)
		{
		}
		
		#endregion
		
		#region Public Methods

		/// <summary>Marks the beginning of an action.</summary>
		public override void NotifyMessage(String description)
		{
			// Forwards to StartAction, which prints the description inside parentheses.
			StartAction(description);
		}

		/// <summary>Marks the beginning of an action.</summary>
		public override void NotifyMessage(String description, Boolean isCancelable)
		{
			StartAction(description, isCancelable);
		}

		/// <summary>Marks the end of an action.</summary>
		public override void NotifyEmpty()
		{
			// Prints a completion line with no outcome, whereas NotifyFlag prints the given
			// success value.
			CompleteAction();
		}

		/// <summary>Marks the end of an action.</summary>
		public override void NotifyFlag(Boolean successfully)
		{
			CompleteAction(successfully);
		}
		
		#endregion

		#region Protected Methods

		/// <summary>
		/// The replica starting and completing hooks print as started and completed. The line is
		/// the same fixed text whatever the event arguments hold.
		/// </summary>
		protected override void OnReplicaStarting(EventArgs e)
		{
			LogReplicaStarted(e);
		}

		protected override void OnReplicaCompleting(EventArgs e)
		{
			LogReplicaCompleted(e);
		}

		protected override void OnSemiReplicaStarting(EventArgs e)
		{
			LogSemiReplicaStarted(e);
		}

		protected override void OnSemiReplicaCompleting(EventArgs e)
		{
			LogSemiReplicaCompleted(e);
		}

		/// <summary>
		/// Name events print the name of the node carried by the arguments, once before and once
		/// after each change.
		/// </summary>
		protected override void OnNameActivating(NodeEventArgs e)
		{
			LogNameActivating(e);
		}

		protected override void OnNameActivated(NodeEventArgs e)
		{
			LogNameActivated(e);
		}

		protected override void OnNameDeactivating(NodeEventArgs e)
		{
			LogNameDeactivating(e);
		}

		protected override void OnNameDeactivated(NodeEventArgs e)
		{
			LogNameDeactivated(e);
		}

		protected override void OnNameSelecting(NodeEventArgs e)
		{
			LogNameSelecting(e);
		}

		protected override void OnNameSelected(NodeEventArgs e)
		{
			LogNameSelected(e);
		}

		protected override void OnNameDeselecting(NodeEventArgs e)
		{
			LogNameDeselecting(e);
		}

		protected override void OnNameDeselected(NodeEventArgs e)
		{
			LogNameDeselected(e);
		}

		/// <summary>
		/// Subname lines print two names read from the arguments, the second through their
		/// NodeEventArgs view.
		/// </summary>
		protected override void OnSubnameActivating(OwnedItemEventArgs e)
		{
			LogSubnameActivating(e);
		}

		protected override void OnSubnameActivated(OwnedItemEventArgs e)
		{
			LogSubnameActivated(e);
		}

		protected override void OnSubnameDeactivating(OwnedItemEventArgs e)
		{
			LogSubnameDeactivating(e);
		}

		protected override void OnSubnameDeactivated(OwnedItemEventArgs e)
		{
			LogSubnameDeactivated(e);
		}

		protected override void OnSubnameSelecting(OwnedItemEventArgs e)
		{
			LogSubnameSelecting(e);
		}

		protected override void OnSubnameSelected(OwnedItemEventArgs e)
		{
			LogSubnameSelected(e);
		}

		protected override void OnSubnameDeselecting(OwnedItemEventArgs e)
		{
			LogSubnameDeselecting(e);
		}

		protected override void OnSubnameDeselected(OwnedItemEventArgs e)
		{
			LogSubnameDeselected(e);
		}

		/// <summary>
		/// Range events are logged under the subrange names, and each line prints the space name
		/// and the number of items in the arguments' collection.
		/// </summary>
		protected override void OnRangeActivating(OwnedItemsEventArgs e)
		{
			LogSubrangeActivating(e);
		}

		protected override void OnRangeActivated(OwnedItemsEventArgs e)
		{
			LogSubrangeActivated(e);
		}

		protected override void OnRangeDeactivating(OwnedItemsEventArgs e)
		{
			LogSubrangeDeactivating(e);
		}

		protected override void OnRangeDeactivated(OwnedItemsEventArgs e)
		{
			LogSubrangeDeactivated(e);
		}

		protected override void OnRangeSelecting(OwnedItemsEventArgs e)
		{
			LogSubrangeSelecting(e);
		}

		protected override void OnRangeSelected(OwnedItemsEventArgs e)
		{
			LogSubrangeSelected(e);
		}

		protected override void OnRangeDeselecting(OwnedItemsEventArgs e)
		{
			LogSubrangeDeselecting(e);
		}

		protected override void OnRangeDeselected(OwnedItemsEventArgs e)
		{
			LogSubrangeDeselected(e);
		}

		#endregion
	}
}
