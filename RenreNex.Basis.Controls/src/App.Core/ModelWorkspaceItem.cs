/*
 * Defines the App.Core contracts for observable records and collections: a lifecycle source,
 * records carrying state, priority, key, value and tag, lists and views with change notifications,
 * and a row-and-column cell grid. Every notification is subscribed through a pair of methods, one
 * to add and one to remove a handler, instead of C# events, and the handler type decides what
 * argument object a subscriber receives. Records implement IComparable and expose IComparable keys
 * and values, so they can be ordered by comparison. IOwnership ties a record source to a record
 * view, and IIndexable is what IContext hands out as its current grid.
 */
#pragma warning disable 1591

namespace App.Core {

	/// <summary>
	/// Each notification has its own Attach and Detach pair, and the parameter type of a pair fixes
	/// which delegate a subscriber must supply: ValueChangedHandler, ErrorRaisedHandler or
	/// System.EventHandler.
	/// </summary>
	public interface IEventSource {

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnValueChanged(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnValueChanged(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnSaved(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnSaved(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnLoaded(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnLoaded(ValueChangedHandler handler);

		/// <summary>
		/// Error, close and resize notifications take ErrorRaisedHandler, so their subscribers
		/// receive CollectionEventArgs rather than the ItemEventArgs given to the
		/// ValueChangedHandler pairs above.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnErrorRaised(ErrorRaisedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnErrorRaised(ErrorRaisedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnClosed(ErrorRaisedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnClosed(ErrorRaisedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnResized(ErrorRaisedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnResized(ErrorRaisedHandler handler);

		/// <summary>
		/// Opened, started, stopped, paused and resumed go back to ValueChangedHandler and its
		/// ItemEventArgs.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnOpened(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnOpened(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnStarted(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnStarted(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnStopped(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnStopped(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnPaused(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnPaused(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnResumed(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnResumed(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		bool IsReady();

		/// <summary>
		/// Tick and update use System.EventHandler, so these subscribers get arguments typed only
		/// as EventArgs.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnTick(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnTick(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnUpdate(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnUpdate(global::System.EventHandler handler);

		void Reset();
		
		void Close();
	}

	/// <summary>
	/// Members run from Idle at 0 to Stopped at 3, so a zero-initialized RunState field reads as
	/// Idle.
	/// </summary>
	public enum RunState : int {
		Idle,
		Running,
		Paused,
		Stopped,
	}

	/// <summary>
	/// Low is 0 and Unknown is 4, placed after Critical: comparing values numerically ranks Unknown
	/// above Critical, and a zero-initialized Priority reads as Low, not Unknown.
	/// </summary>
	public enum Priority : int {
		Low,
		Medium,
		High,
		Critical,
		Unknown,
	}

	/// <summary>
	/// Records implement IComparable themselves and also carry a key and a value that are each
	/// IComparable, besides a run state, a priority level and an untyped tag.
	/// </summary>
	public interface IRecord : global::System.IComparable {

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Collections.IDictionary GetTable();

		[global::System.Runtime.CompilerServices.SpecialName]
		RunState GetState();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetState(RunState state);

		[global::System.Runtime.CompilerServices.SpecialName]
		Priority GetLevel();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetLevel(Priority level);

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.IComparable GetKey();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetKey(global::System.IComparable key);

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.IComparable GetValue();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetValue(global::System.IComparable value);

		/// <summary>
		/// Tag accepts any object and this interface places no type or comparison on it.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Object GetTag();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetTag(global::System.Object tag);

		/// <summary>
		/// Record notifications use System.EventHandler throughout, unlike IObservableList, whose
		/// notifications all use ValueChangedHandler.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnChanged(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnChanged(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnSaved(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnSaved(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnClosed(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnClosed(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnOpened(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnOpened(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnDeleted(global::System.EventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnDeleted(global::System.EventHandler handler);
	}

	/// <summary>
	/// Through ICollection the list also exposes Count, CopyTo, SyncRoot and IsSynchronized, and
	/// enumerates items as object.
	/// </summary>
	public interface IObservableList : global::System.Collections.ICollection, global::System.Collections.IEnumerable {
		
		/// <summary>
		/// Contains takes an IRecord, giving a typed membership test alongside the untyped
		/// enumeration.
		/// </summary>
		bool Contains(IRecord item);

		/// <summary>
		/// Every list notification, from added to cleared, takes ValueChangedHandler and so
		/// delivers ItemEventArgs.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnAdded(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnAdded(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnRemoved(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnRemoved(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnMoved(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnMoved(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnSorted(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnSorted(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnFiltered(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnFiltered(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnRefreshed(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnRefreshed(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnCleared(ValueChangedHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnCleared(ValueChangedHandler handler);
	}

	/// <summary>
	/// Receives the raising object as an untyped sender together with an ItemEventArgs; used by
	/// IObservableList and by most IEventSource pairs.
	/// </summary>
	public delegate void ValueChangedHandler(global::System.Object sender, ItemEventArgs e);

	/// <summary>
	/// Same sender shape as ValueChangedHandler but carries CollectionEventArgs; only the error,
	/// closed and resized pairs of IEventSource use it.
	/// </summary>
	public delegate void ErrorRaisedHandler(global::System.Object sender, CollectionEventArgs e);

	/// <summary>
	/// Views split their notifications over two Core delegate types: ItemTransferHandler for
	/// insert, update, expire and refresh, and ItemsEventHandler for delete and commit, so a
	/// subscriber to both groups needs two handler signatures.
	/// </summary>
	public interface ICollectionView : global::System.Collections.IEnumerable {

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnInsert(global::Core.ItemTransferHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnInsert(global::Core.ItemTransferHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnUpdate(global::Core.ItemTransferHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnUpdate(global::Core.ItemTransferHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnDelete(global::Core.ItemsEventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnDelete(global::Core.ItemsEventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnCommit(global::Core.ItemsEventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnCommit(global::Core.ItemsEventHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnExpire(global::Core.ItemTransferHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnExpire(global::Core.ItemTransferHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AttachOnRefresh(global::Core.ItemTransferHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void DetachOnRefresh(global::Core.ItemTransferHandler handler);

		/// <summary>
		/// Membership here is tested by ValueSource, the same type IIndexable stores in its cells.
		/// </summary>
		bool Contains(ValueSource source);
	}

	/// <summary>
	/// Cells are read and written by row first and then column.
	/// </summary>
	public interface IIndexable {

		/// <summary>
		/// Cell notifications use Add/Remove rather than Attach/Detach naming, and all four pairs
		/// take Core.StorageHandler.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void AddCellAssigned(global::Core.StorageHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemoveCellAssigned(global::Core.StorageHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddCellReleased(global::Core.StorageHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemoveCellReleased(global::Core.StorageHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddCellUpdated(global::Core.StorageHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemoveCellUpdated(global::Core.StorageHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void AddCellRefreshed(global::Core.StorageHandler handler);

		[global::System.Runtime.CompilerServices.SpecialName]
		void RemoveCellRefreshed(global::Core.StorageHandler handler);

		/// <summary>
		/// Reads the ValueSource at one cell; SetCell takes the same two coordinates plus the value
		/// to store.
		/// </summary>
		ValueSource GetCell(int row, int column);

		void SetCell(int row, int column, ValueSource value);

		/// <summary>
		/// Returns an array of ICounter, each reporting a count and a capacity through GetCount and
		/// GetCapacity.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		ICounter[] GetDescriptors();
	}

	/// <summary>
	/// Links an owner typed as App.Adapters.IRecordSource with a parent typed as
	/// App.Adapters.IRecordView; IApplier.Apply receives one of these together with an IContext.
	/// </summary>
	public interface IOwnership {
		
		[global::System.Runtime.CompilerServices.SpecialName]
		global::App.Adapters.IRecordSource GetOwner();

		[global::System.Runtime.CompilerServices.SpecialName]
		global::App.Adapters.IRecordView GetParent();
	}
}
