/*
 * Links this registry to other registries and to name paths in a 3 by 3 grid of direction pairs,
 * and lets subscribers watch each cell. Replica links are counted per other registry and appear in
 * this registry's primary set and the other's secondary set. Subrange links are counted per path
 * and appear only in the primary set, as NullNode wrappers; they keep IsQuiescent false until
 * removed. OnActivatedReset ends the collecting phase by dropping every remaining subrange link.
 * CreateTransition and CreateExitTransition expose the two grids through views that fill cells on
 * demand.
 */
using System;
using System.Collections;
using System.Collections.Specialized;


using App.TreeNodes;
using App.Events;
using ModelElement = App.Events.ModelElement;
using Core;
using Nodes;


namespace App.Rules
{
	using ItemEventArgs = global::App.TreeNodes.ItemEventArgs;

	/// <summary>Keeps the directional links between named entities and notifies the subscribers about them.</summary>
	public abstract class NameRegistry : global::Adapters.TreeNode
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="NameRegistry" /> class.</summary>
		public NameRegistry(ModelElement owner, IStorageProvider provider)
			: base(owner, provider)
		{
			// Each view reads this registry's arrays on every access, so it reflects sets created
			// after construction.
			primaryView = new PrimaryView(this);
			secondaryView = new SecondaryView(this);
		}

		#endregion

		#region Fields

		private PrimaryView primaryView;
		private SecondaryView secondaryView;
		/// <summary>
		/// Number of distinct subrange links currently held. Each new slot adds one, and each
		/// dropped or flushed slot removes one.
		/// </summary>
		private int pendingCount;
		/// <summary>
		/// Subrange links are collected only until OnActivatedReset runs, and link or unlink calls made
		/// after that are ignored.
		/// </summary>
		private bool isCollecting = true;
		/// <summary>
		/// For each direction cell, maps every linked registry to the slot that counts how often it
		/// was linked. A cell's dictionary is created on the first link.
		/// </summary>
		private IDictionary[,] replicaLinks = new IDictionary[3, 3];
		/// <summary>
		/// For each cell, maps every linked path to a slot wrapping its NullNode. OnActivatedReset
		/// sets a cell back to null when it flushes it.
		/// </summary>
		private IDictionary[,] subrangeLinks = new IDictionary[3, 3];
		/// <summary>
		/// Sets of nodes this registry is linked to. A cell may be created by a link or by the
		/// primary view, and both then share it.
		/// </summary>
		private SubscriptionSet[,] primarySets = new SubscriptionSet[3, 3];
		/// <summary>
		/// Sets of registries linked to this one, filled in by the other registry's AddReplicaLink.
		/// </summary>
		private SubscriptionSet[,] secondarySets = new SubscriptionSet[3, 3];

		#endregion

		#region Public properties

		/// <summary>Gets the subscriptions of this entity by direction.</summary>
		public override IMapper CreateTransition()
		{
			return primaryView;
		}

		/// <summary>Gets the subscriptions made on behalf of this entity by direction.</summary>
		public override IMapper CreateExitTransition()
		{
			return secondaryView;
		}

		/// <summary>Gets a value indicating whether no subrange link is pending.</summary>
		public override bool IsQuiescent()
		{
			// Stays false from the first subrange link until the last one is removed or flushed.
			return pendingCount == 0;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Maps West to 3, one past the grid, so the views can answer it with an empty set instead
		/// of throwing. Any other unlisted direction throws ArgumentException.
		/// </summary>
		protected static int ToExtendedIndex(Direction direction)
		{
			switch (direction) {
				case Direction.East:
					return 0;
				case Direction.North:
					return 1;
				case Direction.South:
					return 2;
				case Direction.West:
					return 3;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Only East, North and South are valid for links, so a link call with West throws
		/// ArgumentException before any state changes.
		/// </summary>
		private static int ToRowIndex(Direction direction)
		{
			switch (direction) {
				case Direction.East:
					return 0;
				case Direction.North:
					return 1;
				case Direction.South:
					return 2;
				default:
					throw new ArgumentException();
			}
		}

		private static int ToColumnIndex(Direction direction)
		{
			switch (direction) {
				case Direction.East:
					return 0;
				case Direction.North:
					return 1;
				case Direction.South:
					return 2;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Row and column are mapped separately, so North by East gives cell [1, 0].
		/// </summary>
		internal void LinkReplica(Direction row, Direction column, NameRegistry other)
		{
			AddReplicaLink(ToRowIndex(row), ToColumnIndex(column), other);
		}

		internal void UnlinkReplica(Direction row, Direction column, NameRegistry other)
		{
			RemoveReplicaLink(ToRowIndex(row), ToColumnIndex(column), other);
		}

		/// <summary>
		/// Once isCollecting is false, both subrange calls return without effect, so an unlink
		/// after the reset finds nothing to change.
		/// </summary>
		internal void LinkSubrange(Direction row, Direction column, NamePath subrange)
		{
			if (isCollecting) {
				AddSubrangeLink(ToRowIndex(row), ToColumnIndex(column), subrange);
			}
		}

		internal void UnlinkSubrange(Direction row, Direction column, NamePath subrange)
		{
			if (isCollecting) {
				RemoveSubrangeLink(ToRowIndex(row), ToColumnIndex(column), subrange);
			}
		}

		protected override void OnActivatedReset()
		{
			base.OnActivatedReset();
			// The flag makes the flush run only on the first reset; later resets just call the
			// base.
			if (isCollecting) {
				isCollecting = false;
				for (int row = 0; row < 3; row++) {
					for (int column = 0; column < 3; column++) {
						if (subrangeLinks[row, column] != null) {
							SubscriptionSet set = primarySets[row, column];
							// Every slot is flushed whatever its count, and each ends one pending
							// link. pendingCount therefore reaches zero, and OnLoaded fires after
							// the last slot.
							foreach (ReferenceSlot slot in subrangeLinks[row, column].Values) {
								set.NotifyDeactivating(slot.Target);
								set.RemoveMember(slot.Target);
								set.NotifyDeactivated(slot.Target);
								EndPending();
							}
							// Nulling the cell after the loop keeps the dictionary unchanged while
							// its values are being enumerated.
							subrangeLinks[row, column] = null;
						}
					}
				}
			}
		}

		private void AddReplicaLink(int row, int column, NameRegistry other)
		{
			if (replicaLinks[row, column] == null) {
				replicaLinks[row, column] = new HybridDictionary();
			}
			// The indexer returns null for a missing key, which marks a first link.
			ReferenceSlot slot = (ReferenceSlot)replicaLinks[row, column][other];
			if (slot == null) {
				// A new slot starts at 0 and takes its first reference at once, so a count of 1
				// means one link.
				slot = new ReferenceSlot(other);
				slot.AddRef();
				replicaLinks[row, column].Add(other, slot);
				SubscriptionSet primary = primarySets[row, column];
				// The other registry's secondary set for the same cell records this registry, so
				// each link is visible from both ends.
				SubscriptionSet secondary = other.secondarySets[row, column];
				if (primary == null) {
					primary = primarySets[row, column] = new SubscriptionSet(this);
				}
				if (secondary == null) {
					secondary = other.secondarySets[row, column] = new SubscriptionSet(other);
				}
				// Both sets raise their activating events before either changes, and raise
				// activated only after both contain the new member.
				primary.NotifyActivating(other);
				secondary.NotifyActivating(this);
				primary.AddMember(other);
				secondary.AddMember(this);
				primary.NotifyActivated(other);
				secondary.NotifyActivated(this);
			} else {
				// A repeat link raises no events. Three links need three unlinks before the link
				// disappears.
				slot.AddRef();
			}
		}

		private void RemoveReplicaLink(int row, int column, NameRegistry other)
		{
			// Unlinking a registry that was never linked in that cell does nothing.
			if (replicaLinks[row, column] != null) {
				ReferenceSlot slot = (ReferenceSlot)replicaLinks[row, column][other];
				if (slot != null) {
					slot.Release();
					// Events fire only when the count falls to zero. Both sets exist here because
					// they were created no later than the first link.
					if (slot.RefCount == 0) {
						replicaLinks[row, column].Remove(other);
						SubscriptionSet primary = primarySets[row, column];
						SubscriptionSet secondary = other.secondarySets[row, column];
						primary.NotifyDeactivating(other);
						secondary.NotifyDeactivating(this);
						primary.RemoveMember(other);
						secondary.RemoveMember(this);
						primary.NotifyDeactivated(other);
						secondary.NotifyDeactivated(this);
					}
				}
			}
		}

		private void AddSubrangeLink(int row, int column, NamePath subrange)
		{
			if (subrangeLinks[row, column] == null) {
				subrangeLinks[row, column] = new HybridDictionary();
			}
			ReferenceSlot slot = (ReferenceSlot)subrangeLinks[row, column][subrange];
			if (slot == null) {
				// The pending count rises before the node is added, so IsQuiescent is already
				// false when the activating events fire.
				BeginPending();
				// The path is wrapped in a NullNode. That node is the member subscribers see, and
				// the one removed later through slot.Target.
				TreeNode node = new NullNode(subrange);
				slot = new ReferenceSlot(node);
				slot.AddRef();
				subrangeLinks[row, column].Add(subrange, slot);
				// Subrange links go only into the primary set; no other registry records them.
				SubscriptionSet set = primarySets[row, column];
				if (set == null) {
					set = primarySets[row, column] = new SubscriptionSet(this);
				}
				set.NotifyActivating(node);
				set.AddMember(node);
				set.NotifyActivated(node);
			} else {
				slot.AddRef();
			}
		}

		private void RemoveSubrangeLink(int row, int column, NamePath subrange)
		{
			if (subrangeLinks[row, column] != null) {
				ReferenceSlot slot = (ReferenceSlot)subrangeLinks[row, column][subrange];
				if (slot != null) {
					slot.Release();
					// The last release removes the path, raises the deactivation events with the
					// same node that was added, and ends one pending link.
					if (slot.RefCount == 0) {
						TreeNode node = slot.Target;
						subrangeLinks[row, column].Remove(subrange);
						SubscriptionSet set = primarySets[row, column];
						set.NotifyDeactivating(node);
						set.RemoveMember(node);
						set.NotifyDeactivated(node);
						EndPending();
					}
				}
			}
		}

		private void BeginPending()
		{
			// OnLoaded (IsQuiescent changed) is raised only on the move from 0 to 1 pending.
			if (pendingCount++ == 0) {
				OnLoaded();
			}
		}

		private void EndPending()
		{
			// OnLoaded is raised again only when the last pending link ends.
			pendingCount--;
			if (pendingCount == 0) {
				OnLoaded();
			}
		}

		#endregion

		#region Nested types

		/// <summary>Keeps the linked nodes of one direction and raises their events.</summary>
		private class SubscriptionSet : IFilterCollection, ICollection, IEnumerable
		{
			/// <summary>
			/// Shared empty list enumerated while the set has no members yet.
			/// </summary>
			private static readonly IList EmptyList = new ArrayList(1);

			private NameRegistry owner;
			/// <summary>
			/// Maps each member node to itself. It is created on the first AddMember.
			/// </summary>
			private IDictionary members;
			private StateHandler activating;
			private StateHandler activated;
			private StateHandler deactivating;
			private StateHandler deactivated;

			public SubscriptionSet(NameRegistry owner)
			{
				this.owner = owner;
				members = null;
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { return owner; }
			}

			public int Count
			{
				get { return members == null ? 0 : members.Count; }
			}

			public void CopyTo(Array array, int index)
			{
				if (members != null) {
					members.Values.CopyTo(array, index);
				}
			}

			public bool Contains2(TreeNode node)
			{
				return members != null && members.Contains(node);
			}

			/// <summary>
			/// Before the first member arrives, both Count and enumeration report an empty set
			/// without creating the dictionary.
			/// </summary>
			public IEnumerator GetEnumerator()
			{
				if (members == null) {
					return EmptyList.GetEnumerator();
				}
				return members.Values.GetEnumerator();
			}

			/// <summary>
			/// Handlers are combined as multicast delegates, so adding the same handler twice makes
			/// it run twice.
			/// </summary>
			public void AddActivatingHandler(StateHandler handler)
			{
				activating += handler;
			}

			public void RemoveActivatingHandler(StateHandler handler)
			{
				activating -= handler;
			}

			public void AddActivatedHandler(StateHandler handler)
			{
				activated += handler;
			}

			public void RemoveActivatedHandler(StateHandler handler)
			{
				activated -= handler;
			}

			public void AddDeactivatingHandler(StateHandler handler)
			{
				deactivating += handler;
			}

			public void RemoveDeactivatingHandler(StateHandler handler)
			{
				deactivating -= handler;
			}

			public void AddDeactivatedHandler(StateHandler handler)
			{
				deactivated += handler;
			}

			public void RemoveDeactivatedHandler(StateHandler handler)
			{
				deactivated -= handler;
			}

			public void AddPrimaryObserver(CommandHandler handler)
			{
			}

			public void RemovePrimaryObserver(CommandHandler handler)
			{
			}

			public void AddSecondaryObserver(CommandHandler handler)
			{
			}

			public void RemoveSecondaryObserver(CommandHandler handler)
			{
			}

			public void AddTertiaryObserver(CommandHandler handler)
			{
			}

			public void RemoveTertiaryObserver(CommandHandler handler)
			{
			}

			public void AddQuaternaryObserver(CommandHandler handler)
			{
			}

			public void RemoveQuaternaryObserver(CommandHandler handler)
			{
			}

			/// <summary>
			/// Handlers receive the set itself as sender and an ItemEventArgs holding the node.
			/// With no handlers attached, nothing is raised.
			/// </summary>
			protected virtual void RaiseActivating(TreeNode node)
			{
				if (activating != null) {
					activating(this, new ItemEventArgs(node));
				}
			}

			protected virtual void RaiseActivated(TreeNode node)
			{
				if (activated != null) {
					activated(this, new ItemEventArgs(node));
				}
			}

			protected virtual void RaiseDeactivating(TreeNode node)
			{
				if (deactivating != null) {
					deactivating(this, new ItemEventArgs(node));
				}
			}

			protected virtual void RaiseDeactivated(TreeNode node)
			{
				if (deactivated != null) {
					deactivated(this, new ItemEventArgs(node));
				}
			}

			internal void NotifyActivating(TreeNode node)
			{
				RaiseActivating(node);
			}

			internal void NotifyDeactivating(TreeNode node)
			{
				RaiseDeactivating(node);
			}

			internal void AddMember(TreeNode node)
			{
				if (members == null) {
					members = new HybridDictionary();
				}
				// Add throws ArgumentException for a node already present, so callers add a node
				// only on its first link.
				members.Add(node, node);
			}

			internal void RemoveMember(TreeNode node)
			{
				// Callers remove only nodes they added, which also means the dictionary already
				// exists.
				members.Remove(node);
			}

			internal void NotifyActivated(TreeNode node)
			{
				RaiseActivated(node);
			}

			internal void NotifyDeactivated(TreeNode node)
			{
				RaiseDeactivated(node);
			}
		}

		/// <summary>Counts the references to a linked node.</summary>
		private class ReferenceSlot
		{
			private TreeNode target;
			/// <summary>
			/// Starts at 0. The owner adds the first reference right after creating the slot, and
			/// removes the link when Release brings the count back to 0.
			/// </summary>
			private int refCount;

			public ReferenceSlot(TreeNode target)
			{
				this.target = target;
				refCount = 0;
			}

			public TreeNode Target
			{
				get { return target; }
			}

			public int RefCount
			{
				get { return refCount; }
			}

			public void AddRef()
			{
				refCount++;
			}

			public void Release()
			{
				refCount--;
			}
		}

		/// <summary>Gives the subscriptions of the registry by direction.</summary>
		private class PrimaryView : IMapper
		{
			private NameRegistry registry;

			public PrimaryView(NameRegistry registry)
			{
				this.registry = registry;
			}

			/// <summary>
			/// Every pair maps into the grid except those with West, which fall outside it and get
			/// the shared empty set.
			/// </summary>
			public IFilterCollection this[Direction row, Direction column]
			{
				get
				{
					int rowIndex = NameRegistry.ToExtendedIndex(row);
					int columnIndex = NameRegistry.ToExtendedIndex(column);
					if (rowIndex >= registry.primarySets.GetLength(0)) {
						return EmptySubscriptionSet.Instance;
					}
					if (columnIndex >= registry.primarySets.GetLength(1)) {
						return EmptySubscriptionSet.Instance;
					}
					// Creating the set on request lets subscribers attach handlers before any link
					// exists. Later links reuse this same set and raise events to those handlers.
					if (registry.primarySets[rowIndex, columnIndex] == null) {
						registry.primarySets[rowIndex, columnIndex] = new SubscriptionSet(registry);
					}
					return registry.primarySets[rowIndex, columnIndex];
				}
			}
		}

		/// <summary>Gives the subscriptions made on behalf of the registry by direction.</summary>
		private class SecondaryView : IMapper
		{
			private NameRegistry registry;

			public SecondaryView(NameRegistry registry)
			{
				this.registry = registry;
			}

			public IFilterCollection this[Direction row, Direction column]
			{
				get
				{
					int rowIndex = NameRegistry.ToExtendedIndex(row);
					int columnIndex = NameRegistry.ToExtendedIndex(column);
					if (rowIndex >= registry.secondarySets.GetLength(0)) {
						return EmptySubscriptionSet.Instance;
					}
					if (columnIndex >= registry.secondarySets.GetLength(1)) {
						return EmptySubscriptionSet.Instance;
					}
					// A set created here belongs to this registry but is filled by other
					// registries when they link to it.
					if (registry.secondarySets[rowIndex, columnIndex] == null) {
						registry.secondarySets[rowIndex, columnIndex] = new SubscriptionSet(registry);
					}
					return registry.secondarySets[rowIndex, columnIndex];
				}
			}
		}

		/// <summary>Represents a subscription set that is always empty.</summary>
		private class EmptySubscriptionSet : IFilterCollection, ICollection, IEnumerable
		{
			/// <summary>
			/// One shared instance. Its handler methods discard what they are given, so subscribing
			/// to it never raises anything.
			/// </summary>
			public static readonly EmptySubscriptionSet Instance = new EmptySubscriptionSet();

			private static readonly IList EmptyList = new ArrayList(1);

			public EmptySubscriptionSet()
			{
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { return EmptyList; }
			}

			public int Count
			{
				get { return 0; }
			}

			public bool Contains2(TreeNode node)
			{
				return false;
			}

			public void CopyTo(Array array, int index)
			{
			}

			public IEnumerator GetEnumerator()
			{
				return EmptyList.GetEnumerator();
			}

			public void AddActivatingHandler(StateHandler handler)
			{
			}

			public void RemoveActivatingHandler(StateHandler handler)
			{
			}

			public void AddActivatedHandler(StateHandler handler)
			{
			}

			public void RemoveActivatedHandler(StateHandler handler)
			{
			}

			public void AddDeactivatingHandler(StateHandler handler)
			{
			}

			public void RemoveDeactivatingHandler(StateHandler handler)
			{
			}

			public void AddDeactivatedHandler(StateHandler handler)
			{
			}

			public void RemoveDeactivatedHandler(StateHandler handler)
			{
			}

			public void AddPrimaryObserver(CommandHandler handler)
			{
			}

			public void RemovePrimaryObserver(CommandHandler handler)
			{
			}

			public void AddSecondaryObserver(CommandHandler handler)
			{
			}

			public void RemoveSecondaryObserver(CommandHandler handler)
			{
			}

			public void AddTertiaryObserver(CommandHandler handler)
			{
			}

			public void RemoveTertiaryObserver(CommandHandler handler)
			{
			}

			public void AddQuaternaryObserver(CommandHandler handler)
			{
			}

			public void RemoveQuaternaryObserver(CommandHandler handler)
			{
			}
		}

		#endregion
	}
}
