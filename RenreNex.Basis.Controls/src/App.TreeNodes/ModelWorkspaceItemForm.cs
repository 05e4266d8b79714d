#pragma warning disable 1591

namespace App.TreeNodes {

	/// <summary>
	/// North is zero and the values run in declaration order, so reordering changes their integer
	/// values.
	/// </summary>
	public enum Direction : int {
		/// <summary>
		/// The order is North, South, East, West rather than around the compass, so opposite pairs
		/// are 0/1 and 2/3. Adding 1 to a value therefore does not turn it a quarter: North (0)
		/// plus 1 is South (1).
		/// </summary>
		North,
		South,
		/// <summary>
		/// East is 2 and West is 3. C# does not check casts to an enum, so an int cast to Direction
		/// can still hold a value outside 0 to 3.
		/// </summary>
		East,
		West,
	}

	/// <summary>
	/// Serves the single-pair IRecordSet notifications, thirteen events from PairAdding through
	/// PairClearing. The plural Pairs events take DragHandler instead.
	/// </summary>
	public delegate void SelectionChangedHandler(global::System.Object sender, SelectionChangedEventArgs e);

	/// <summary>
	/// Open, close, save and load use ItemAddedHandler; start, stop, pause and resume use
	/// ResizeHandler.
	/// </summary>
	public interface IChangeNotifier : global::System.Collections.ICollection, global::System.Collections.IEnumerable {
		
		/// <summary>
		/// Membership test typed to TreeItem. The non-generic ICollection base has no Contains, so
		/// this is the only typed lookup the interface offers.
		/// </summary>
		bool Matches(TreeItem item);

		/// <summary>
		/// Open, Close, Save and Load each form an Attach/Detach pair over ItemAddedHandler. One
		/// ItemAddedHandler instance can be attached to all four, but it must then be detached from
		/// each pair separately.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnOpen(ItemAddedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnOpen(ItemAddedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnClose(ItemAddedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnClose(ItemAddedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnSave(ItemAddedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnSave(ItemAddedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnLoad(ItemAddedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnLoad(ItemAddedHandler handler);

		/// <summary>
		/// Start, Stop, Pause and Resume take ResizeHandler, whose arguments are
		/// TreeItemsEventArgs, so a handler written for the four ItemAddedHandler pairs above
		/// cannot be attached here.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnStart(ResizeHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnStart(ResizeHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnStop(ResizeHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnStop(ResizeHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnPause(ResizeHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnPause(ResizeHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnResume(ResizeHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnResume(ResizeHandler handler);
	}

	/// <summary>
	/// Single-pair notifications use SelectionChangedHandler and the plural Pairs notifications use
	/// DragHandler, so one handler type cannot serve both.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	public interface IRecordSet : global::System.Collections.ICollection, global::System.Collections.IEnumerable {

		/// <summary>
		/// Looked up by an IStorageProvider and returns the PageNode of the matching item; SpecialName marks it as an
		/// accessor.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		PageNode FindPair(global::Core.IStorageProvider provider);

		/// <summary>
		/// Each change comes as a before/after pair (Adding/Added, Removing/Removed and so on), so
		/// subscribers can act before the change as well as after it.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairAdding(SelectionChangedHandler handler);

		/// <summary>
		/// Each Add method is followed by a Remove twin taking the same delegate type. Keep them
		/// together when adding a notification so every subscription can be undone.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairAdding(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairAdded(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairAdded(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairRemoving(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairRemoving(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairRemoved(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairRemoved(SelectionChangedHandler handler);

		/// <summary>
		/// The plural Pairs notifications take DragHandler with DragEventArgs. Twelve such events
		/// mirror the single-pair ones, and Clearing is the only one without a plural form.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsAdding(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsAdding(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsAdded(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsAdded(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsRemoving(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsRemoving(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsRemoved(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsRemoved(DragHandler handler);

		/// <summary>
		/// Changing/Changed and Moving/Moved follow the same before/after pattern. The singular
		/// forms take SelectionChangedHandler and the plural forms take DragHandler.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairChanging(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairChanging(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairChanged(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairChanged(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairMoving(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairMoving(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairMoved(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairMoved(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsChanging(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsChanging(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsChanged(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsChanged(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsMoving(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsMoving(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsMoved(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsMoved(DragHandler handler);

		/// <summary>
		/// Setting/Set and Replacing/Replaced complete six change kinds: adding, removing,
		/// changing, moving, setting and replacing. Each is offered in both singular and plural
		/// form.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairSetting(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairSetting(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairSet(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairSet(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairReplacing(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairReplacing(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairReplaced(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairReplaced(SelectionChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsSetting(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsSetting(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsSet(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsSet(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsReplacing(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsReplacing(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairsReplaced(DragHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairsReplaced(DragHandler handler);

		/// <summary>
		/// Clearing has only this before-notification and no matching after-notification.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AddPairClearing(SelectionChangedHandler handler);

		/// <summary>
		/// Clearing is the last pair, giving 25 notifications in all: 13 singular on
		/// SelectionChangedHandler and 12 plural on DragHandler. Each has one Add and one Remove
		/// method, so the interface declares 50 subscription methods beside FindPair.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void RemovePairClearing(SelectionChangedHandler handler);
	}

	/// <summary>
	/// Carries DragEventArgs for the twelve plural Pairs notifications of IRecordSet.
	/// </summary>
	public delegate void DragHandler(global::System.Object sender, DragEventArgs e);

	/// <summary>
	/// Handler type for the Start, Stop, Pause and Resume pairs of IChangeNotifier; it carries
	/// TreeItemsEventArgs.
	/// </summary>
	public delegate void ResizeHandler(global::System.Object sender, TreeItemsEventArgs e);

	/// <summary>
	/// Indexed by a from/to pair of directions, giving up to 16 combinations for four directions.
	/// </summary>
	public interface IMapper {
		
		/// <summary>
		/// Two Direction arguments select one IFilterCollection, giving 4 × 4 = 16 keys. For
		/// example, this[Direction.East, Direction.West] is the pair (2, 3). Whether from may equal
		/// to, and whether values cast from outside 0 to 3 are accepted, is left to the
		/// implementer. The indexer is get-only, so callers cannot replace the collections through
		/// it.
		/// </summary>
		IFilterCollection this[Direction from, Direction to] { get; }
	}

	/// <summary>
	/// Selected, hovered, focused and pressed use SelectHandler; released, dragged, dropped and
	/// cancelled use HoverHandler.
	/// </summary>
	public interface ISelectionSource : global::System.Collections.ICollection, global::System.Collections.IEnumerable {
		
		/// <summary>
		/// Membership here is tested by App.Contexts.StorageItem rather than by TreeItem as in
		/// IChangeNotifier, so the two collections cannot share a membership check.
		/// </summary>
		bool Contains(global::App.Contexts.StorageItem item);

		/// <summary>
		/// Selected, Hovered, Focused and Pressed pair over SelectHandler, whose arguments are
		/// SelectEventArgs.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnSelected(SelectHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnSelected(SelectHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnHovered(SelectHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnHovered(SelectHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnFocused(SelectHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnFocused(SelectHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnPressed(SelectHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnPressed(SelectHandler handler);

		/// <summary>
		/// From Released on, the pairs switch to HoverHandler, so a SelectHandler written for the
		/// four pairs above cannot be attached here.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnReleased(HoverHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnReleased(HoverHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnDragged(HoverHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnDragged(HoverHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnDropped(HoverHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnDropped(HoverHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnCancelled(HoverHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnCancelled(HoverHandler handler);
	}

	/// <summary>
	/// Used by the first four ISelectionSource pairs, Selected through Pressed.
	/// </summary>
	public delegate void SelectHandler(global::System.Object sender, SelectEventArgs e);

	/// <summary>
	/// Used by the last four ISelectionSource pairs, Released through Cancelled.
	/// </summary>
	public delegate void HoverHandler(global::System.Object sender, HoverEventArgs e);

	/// <summary>
	/// Unlike the other handlers in this namespace, this one takes event args from the Nodes
	/// namespace.
	/// </summary>
	public delegate void ActionHandler(global::System.Object sender, global::Nodes.NavigatingEventArgs e);

	/// <summary>
	/// C# delegate types do not convert to one another even when their parameter lists match. A
	/// StateHandler must therefore be wrapped in a new delegate before it can be passed where a
	/// different delegate type is expected.
	/// </summary>
	public delegate void StateHandler(global::System.Object sender, ItemEventArgs e);

	/// <summary>
	/// Takes ItemEventArgs2, while StateHandler takes ItemEventArgs; the two handlers are not
	/// interchangeable.
	/// </summary>
	public delegate void ProgressHandler(global::System.Object sender, ItemEventArgs2 e);
}
