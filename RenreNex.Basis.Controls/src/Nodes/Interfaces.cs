/*
 * Declares the contracts for looking up tree nodes, storage providers and tree items by key,
 * reference, index or name, and for subscribing to their notifications. Every notification is
 * exposed as a pair of Add and Remove methods that take the same handler type, not as a C# event.
 * Single-entry notifications on element collections use StateHandler, while the plural Entries
 * notifications use CommandHandler. INodeObservable gathers a node's state, text fields, graphs,
 * events and serialization in one contract.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using App.Adapters;
using App.Contexts;
using App.TreeNodes;
using App.Events;
using Core;
using ItemAddedHandler = Core.ItemAddedHandler;
using ItemChangedHandler = Core.ItemChangedHandler;

namespace Nodes
{
	/// <summary>
	/// Represents a collection of tree nodes that can be looked up by key or reference.
	/// </summary>
	[DefaultMember("Item")]
	public interface IElementCollection : IFilterCollection, ICollection, IEnumerable
	{
		/// <summary>
		/// Nodes can be found in two ways, by storage-provider key and by record-notifier
		/// reference, and each way has a matching Contains test.
		/// </summary>
		TreeNode GetItemByKey(IStorageProvider key);

		TreeNode GetItemByReference(IRecordNotifier reference);

		bool ContainsKey(IStorageProvider key);

		bool ContainsReference(IRecordNotifier reference);

		void AddEntryUpdatingHandler(StateHandler handler);

		void RemoveEntryUpdatingHandler(StateHandler handler);

		void AddEntryUpdatedHandler(StateHandler handler);

		void RemoveEntryUpdatedHandler(StateHandler handler);

		void AddEntryReplacingHandler(StateHandler handler);

		void RemoveEntryReplacingHandler(StateHandler handler);

		void AddEntryReplacedHandler(StateHandler handler);

		void RemoveEntryReplacedHandler(StateHandler handler);

		/// <summary>
		/// Notifications that cover several entries at once take a CommandHandler instead of a
		/// StateHandler.
		/// </summary>
		void AddEntriesUpdatingHandler(CommandHandler handler);

		void RemoveEntriesUpdatingHandler(CommandHandler handler);

		void AddEntriesUpdatedHandler(CommandHandler handler);

		void RemoveEntriesUpdatedHandler(CommandHandler handler);

		void AddEntriesReplacingHandler(CommandHandler handler);

		void RemoveEntriesReplacingHandler(CommandHandler handler);

		void AddEntriesReplacedHandler(CommandHandler handler);

		void RemoveEntriesReplacedHandler(CommandHandler handler);

		/// <summary>
		/// Relink, detach, reattach and flush notifications follow the same Add and Remove pattern
		/// with StateHandler.
		/// </summary>
		void AddEntryRelinkingHandler(StateHandler handler);

		void RemoveEntryRelinkingHandler(StateHandler handler);

		void AddEntryRelinkedHandler(StateHandler handler);

		void RemoveEntryRelinkedHandler(StateHandler handler);

		void AddEntryDetachingHandler(StateHandler handler);

		void RemoveEntryDetachingHandler(StateHandler handler);

		void AddEntryDetachedHandler(StateHandler handler);

		void RemoveEntryDetachedHandler(StateHandler handler);

		void AddEntryReattachingHandler(StateHandler handler);

		void RemoveEntryReattachingHandler(StateHandler handler);

		void AddEntryReattachedHandler(StateHandler handler);

		void RemoveEntryReattachedHandler(StateHandler handler);

		void AddEntryFlushingHandler(StateHandler handler);

		void RemoveEntryFlushingHandler(StateHandler handler);
	}

	/// <summary>
	/// Represents an owner of an observable node.
	/// </summary>
	public interface IElementOwner : IRecordMeta
	{
		/// <summary>
		/// An owner exposes the observable that belongs to its node.
		/// </summary>
		INodeObservable GetObservable();
	}

	/// <summary>
	/// Represents a collection of storage providers.
	/// </summary>
	[DefaultMember("Item")]
	public interface INodeCollection : IRecordList, ICollection, IEnumerable
	{
		/// <summary>
		/// Providers are reached by position, and IndexOfKey maps a versioned name back to a
		/// position.
		/// </summary>
		IStorageProvider GetItem(int index);

		int IndexOfKey(VersionedName name);

		/// <summary>
		/// Attach and detach use ItemChangedHandler, moves use MetaHandler, validation uses
		/// NestedChangedHandler, and insert and remove use StorageEventHandler.
		/// </summary>
		void AddAttached(ItemChangedHandler handler);

		void RemoveAttached(ItemChangedHandler handler);

		void AddDetached(ItemChangedHandler handler);

		void RemoveDetached(ItemChangedHandler handler);

		void AddMoved(MetaHandler handler);

		void RemoveMoved(MetaHandler handler);

		void AddValidating(NestedChangedHandler handler);

		void RemoveValidating(NestedChangedHandler handler);

		void AddInserted(StorageEventHandler handler);

		void RemoveInserted(StorageEventHandler handler);

		void AddRemoved(StorageEventHandler handler);

		void RemoveRemoved(StorageEventHandler handler);
	}

	/// <summary>
	/// Represents a storage provider that belongs to a record list.
	/// </summary>
	public interface INodeSource : IStorageProvider
	{
		/// <summary>
		/// A node source is a storage provider that can also return the record list it belongs to.
		/// </summary>
		IRecordList GetOwner();
	}

	/// <summary>
	/// Represents a collection of tree items addressed by node references.
	/// </summary>
	[DefaultMember("Item")]
	public interface IItemCollection : IChangeNotifier, ICollection, IEnumerable
	{
		/// <summary>
		/// Both lookups take a node reference. ElementNodeBase.CreateRenderState returns null for
		/// this type, so callers of that method must accept null.
		/// </summary>
		TreeItem GetEntry(CacheBase reference);

		TreeItem GetOrThrow(CacheBase reference);
	}

	/// <summary>
	/// Represents an observable node with its state, results and events.
	/// </summary>
	public interface INodeObservable : IRecordNotifier, IColumnInfo
	{
		/// <summary>
		/// Exposes the node behind the observable, next to its state and display data.
		/// </summary>
		TreeNode GetNode();

		RecordState GetState();

		string GetTitle();

		/// <summary>
		/// Title, comment, graph and preview graph each have a setter, while state, error, message,
		/// kind and contexts can only be read through this contract.
		/// </summary>
		void SetTitle(string value);

		string GetComment();

		void SetComment(string value);

		Exception GetError();

		string GetErrorMessage();

		/// <summary>
		/// Running and finished are queried as separate flags alongside GetState.
		/// </summary>
		bool IsRunning();

		bool IsFinished();

		GraphData GetGraph();

		void SetGraph(GraphData value);

		GraphData GetPreviewGraph();

		void SetPreviewGraph(GraphData value);

		RecordKind GetKind();

		string GetKindName();

		ContextCollection GetContexts();

		/// <summary>
		/// Every UI and lifecycle notification, from Clicked through Resume, is registered with a
		/// plain EventHandler.
		/// </summary>
		void AddClicked(EventHandler handler);

		void RemoveClicked(EventHandler handler);

		void AddChanged(EventHandler handler);

		void RemoveChanged(EventHandler handler);

		void AddLoaded(EventHandler handler);

		void RemoveLoaded(EventHandler handler);

		void AddUnloaded(EventHandler handler);

		void RemoveUnloaded(EventHandler handler);

		void AddFocused(EventHandler handler);

		void RemoveFocused(EventHandler handler);

		void AddBlurred(EventHandler handler);

		void RemoveBlurred(EventHandler handler);

		void AddInput(EventHandler handler);

		void RemoveInput(EventHandler handler);

		void AddSubmit(EventHandler handler);

		void RemoveSubmit(EventHandler handler);

		void AddReset(EventHandler handler);

		void RemoveReset(EventHandler handler);

		void AddOpened(EventHandler handler);

		void RemoveOpened(EventHandler handler);

		void AddClosed(EventHandler handler);

		void RemoveClosed(EventHandler handler);

		void AddSaved(EventHandler handler);

		void RemoveSaved(EventHandler handler);

		void AddRestored(EventHandler handler);

		void RemoveRestored(EventHandler handler);

		void AddExpanded(EventHandler handler);

		void RemoveExpanded(EventHandler handler);

		void AddCollapsed(EventHandler handler);

		void RemoveCollapsed(EventHandler handler);

		void AddSelected(EventHandler handler);

		void RemoveSelected(EventHandler handler);

		void AddCancel(EventHandler handler);

		void RemoveCancel(EventHandler handler);

		void AddStart(EventHandler handler);

		void RemoveStart(EventHandler handler);

		void AddStop(EventHandler handler);

		void RemoveStop(EventHandler handler);

		void AddPause(EventHandler handler);

		void RemovePause(EventHandler handler);

		void AddResume(EventHandler handler);

		void RemoveResume(EventHandler handler);

		/// <summary>
		/// The observable can write itself either to an XmlWriter or to a plain TextWriter.
		/// </summary>
		void WriteXml(XmlWriter writer);

		void WriteText(TextWriter writer);
	}

	/// <summary>
	/// Represents a list of tree nodes addressed by node references.
	/// </summary>
	[DefaultMember("Item")]
	public interface IItemList : IFilterCollection, ICollection, IEnumerable
	{
		/// <summary>
		/// Both methods take a node reference. NullNode.CreateRenderer throws NotSupportedException
		/// instead of returning a list of this type.
		/// </summary>
		TreeNode GetItem(CacheBase reference);

		TreeNode GetOrCreateItem(CacheBase reference);
	}
}
