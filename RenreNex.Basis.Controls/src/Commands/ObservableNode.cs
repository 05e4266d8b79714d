/*
 * Keeps a current element chosen from a bindable collection, falls back to the collection's own
 * element when none is set, and turns a change of that element into a chain of before and after
 * notifications. When SetCurrent swaps the element, it builds a change record for each level:
 * layer, then section, then row, column and cell. Each level is raised only if the object at that
 * level actually differs. Three nesting counters (update, batch, lock) raise a notification when
 * their depth leaves or returns to zero. Handlers are stored in delegate fields that are updated
 * with compare-and-swap, and internal Fire methods let other code in the assembly raise events
 * directly.
 */
using System;
using System.Threading;

using App.Contexts;
using App.Events;

namespace Commands
{
	/// <summary>
	/// Tracks the current element of a bindable collection and relays its change notifications.
	/// </summary>
	public class ObservableNode 
	{
		/// <summary>
		/// The collection is set once in the constructor. Its own element is the fallback for every
		/// lookup while current is null, and its registry supplies the elements visited by the
		/// Refresh methods.
		/// </summary>
		private BindableCollection root;
		/// <summary>
		/// Null means no element is selected, so every Get method resolves through root instead.
		/// </summary>
		private App.Contexts.Element current;

		/// <summary>
		/// Nesting depths of the Begin/End pairs. Each pair only notifies on the 0→1 and 1→0
		/// transitions.
		/// </summary>
		private int updateCount;
		private int batchCount;
		/// <summary>
		/// Nothing here stops this from going below zero, which is why GetUnlocked tests &lt;= 0
		/// rather than == 0.
		/// </summary>
		private int lockCount;

		/// <summary>
		/// Each event below is a multicast delegate field that changes only through
		/// AddHandler/RemoveHandler. A null field means no subscribers.
		/// </summary>
		private EventHandler updateStarted;
		private EventHandler batchStarted;
		private EventHandler lockStarted;

		/// <summary>
		/// The -ing/-ed pairs of change events are raised in mirrored order by the cascade in the
		/// raising region.
		/// </summary>
		private SelectionHandler elementChanging;
		private SelectionHandler elementChanged;

		private FilterHandler layerInserting;
		private FilterHandler layerInserted;

		private StateChangedHandler layerOpening;
		private StateChangedHandler layerOpened;
		private StateChangedHandler layerClosing;
		private StateChangedHandler layerClosed;
		private StateChangedHandler layerSizing;
		private StateChangedHandler layerSized;
		private StateChangedHandler layerDropping;

		private SaveHandler sectionRebinding;
		private SaveHandler sectionRebound;

		private RefreshHandler itemSelecting;
		private RefreshHandler itemSelected;
		private RefreshHandler itemHovering;
		private RefreshHandler itemHovered;

		private DeleteHandler drawing;

		private SearchHandler rowValidating;
		private SearchHandler rowValidated;

		private SortHandler textPainting;
		private SortHandler textPainted;

		private ResizeHandler columnScrolling;
		private ResizeHandler columnScrolled;

		private ScrollHandler scrollMeasuring;
		private ScrollHandler scrollMeasured;

		private OpenHandler dragging;
		private OpenHandler dragged;

		private PrintHandler cellPasting;
		private PrintHandler cellPasted;

		private ExportHandler exporting;
		private ExportHandler exported;

		/// <summary>
		/// Creates a node for the specified collection.
		/// </summary>
		public ObservableNode(BindableCollection aa) 
		{
			// The argument is not checked for null. A null collection only fails later, when a
			// lookup falls back to root or a Refresh method runs.
			root = aa;
		}

		#region collection

		/// <summary>
		/// Gets the collection used by this node.
		/// </summary>
		public BindableCollection GetRoot() 
		{
			return root;
		}

		#endregion

		#region current element

		/// <summary>
		/// Gets the current element.
		/// </summary>
		public App.Contexts.Element GetCurrent() 
		{
			return current;
		}

		/// <summary>
		/// Sets the current element.
		/// </summary>
		public void SetCurrent(App.Contexts.Element aa) 
		{
			// Uses reference identity, so setting the same instance again raises nothing, while a
			// distinct but equal object still triggers the full cascade.
			if (!ReferenceEquals(current, aa)) 
			{
				// The same record goes to both phases, so the before and after notifications
				// describe the same pair of elements.
				ElementChange bb = new ElementChange(current, aa);
				OnElementChanging(bb);

				// Assigned between the two phases so that changing handlers still see the old
				// element through GetCurrent and changed handlers see the new one.
				current = aa;

				OnElementChanged(bb);
			}
		}

		/// <summary>
		/// Gets the layer of the current element.
		/// </summary>
		public Element GetLayer()
		{
			// Like the other getters below, this resolves against the current element at call
			// time. Nothing is cached, so the result follows any change to the element's tracker.
			return ResolveLayer(current);
		}

		/// <summary>
		/// Gets the section of the current element.
		/// </summary>
		public ChangeTracker GetSection()
		{
			return ResolveSection(current);
		}

		/// <summary>
		/// Gets the row of the current element.
		/// </summary>
		public RowInfo GetRow()
		{
			return ResolveRow(current);
		}

		/// <summary>
		/// Gets the column of the current element.
		/// </summary>
		public ColumnInfo GetColumn()
		{
			return ResolveColumn(current);
		}

		/// <summary>
		/// Gets the cell of the current element.
		/// </summary>
		public ObservableSource GetCell()
		{
			return ResolveCell(current);
		}

		#endregion

		/// <summary>
		/// With no element given, the collection's own element stands in. For example, when current
		/// is null, GetLayer returns root.GetElement().
		/// </summary>
		private Element ResolveLayer(App.Contexts.Element aa) 
		{
			if (aa == null)
				return root.GetElement();

			return aa.GetElement();
		}

		private ChangeTracker ResolveSection(App.Contexts.Element aa) 
		{
			// The fallback is the same as in ResolveLayer. A null Element at either step makes the
			// result null instead of throwing.
			return SectionOf((aa != null) ? aa.GetElement() : root.GetElement());
		}

		private ChangeTracker SectionOf(Element aa) 
		{
			if (aa == null)
				return null;

			return aa.GetTracker();
		}

		private RowInfo ResolveRow(App.Contexts.Element aa) 
		{
			return RowOf((aa != null) ? aa.GetElement() : root.GetElement());
		}

		/// <summary>
		/// Walks Element → tracker → row. A null at any link stops the walk and yields null;
		/// ColumnOf and CellOf follow the same pattern.
		/// </summary>
		private RowInfo RowOf(Element aa) 
		{
			if (aa == null)
				return null;

			return RowOf(aa.GetTracker());
		}

		private RowInfo RowOf(ChangeTracker aa) 
		{
			if (aa == null)
				return null;

			return aa.GetRow();
		}

		private ColumnInfo ResolveColumn(App.Contexts.Element aa) 
		{
			return ColumnOf((aa != null) ? aa.GetElement() : root.GetElement());
		}

		private ColumnInfo ColumnOf(Element aa) 
		{
			if (aa == null)
				return null;

			return ColumnOf(aa.GetTracker());
		}

		private ColumnInfo ColumnOf(ChangeTracker aa) 
		{
			if (aa == null)
				return null;

			return aa.GetColumn();
		}

		private ObservableSource ResolveCell(App.Contexts.Element aa) 
		{
			return CellOf((aa != null) ? aa.GetElement() : root.GetElement());
		}

		private ObservableSource CellOf(Element aa) 
		{
			if (aa == null)
				return null;

			return CellOf(aa.GetTracker());
		}

		private ObservableSource CellOf(ChangeTracker aa) 
		{
			if (aa == null)
				return null;

			return aa.GetCell();
		}

		/// <summary>
		/// Returns null when both sides resolve to the same layer, including when both are null.
		/// For example, moving between two elements that share a layer produces no layer events and
		/// therefore no section, row, column or cell events.
		/// </summary>
		private PairChangeEventArgs CreateLayerChange(ElementChange aa) 
		{
			Element bb = ResolveLayer(aa.Before());
			Element cb = ResolveLayer(aa.After());

			if (ReferenceEquals(bb, cb))
				return null;

			return new PairChangeEventArgs(bb, cb);
		}

		/// <summary>
		/// Compares the trackers of the two layers and gives null if they are the same instance.
		/// This is what stops the cascade below the layer level.
		/// </summary>
		private ItemMovedArgs CreateSectionChange(PairChangeEventArgs aa) 
		{
			ChangeTracker bb = SectionOf(aa.First);
			ChangeTracker cb = SectionOf(aa.Second);

			if (ReferenceEquals(bb, cb))
				return null;

			return new ItemMovedArgs(bb, cb);
		}

		/// <summary>
		/// Row, column and cell records are each built from the same section record but compared
		/// independently. So a section change can raise a row event without any column event.
		/// </summary>
		private RowChangedArgs CreateRowChange(ItemMovedArgs aa) 
		{
			RowInfo bb = RowOf(aa.Before());
			RowInfo cb = RowOf(aa.After());

			if (ReferenceEquals(bb, cb))
				return null;

			return new RowChangedArgs(bb, cb);
		}

		private ColumnChangedArgs CreateColumnChange(ItemMovedArgs aa) 
		{
			ColumnInfo bb = ColumnOf(aa.Before());
			ColumnInfo cb = ColumnOf(aa.After());

			if (ReferenceEquals(bb, cb))
				return null;

			return new ColumnChangedArgs(bb, cb);
		}

		/// <summary>
		/// As with rows and columns, both cells are looked up through the trackers of the section
		/// record, and identical instances suppress the event.
		/// </summary>
		private SourcePairEventArgs CreateCellChange(ItemMovedArgs aa) 
		{
			ObservableSource bb = CellOf(aa.Before());
			ObservableSource cb = CellOf(aa.After());

			if (ReferenceEquals(bb, cb))
				return null;

			return new SourcePairEventArgs(bb, cb);
		}

		#region counters

		/// <summary>
		/// Checks whether an update is in progress.
		/// </summary>
		public bool GetUpdating() 
		{
			// True while at least one BeginUpdate has not been matched by an EndUpdate.
			return (updateCount > 0);
		} 

		/// <summary>
		/// Checks whether a batch is in progress.
		/// </summary>
		public bool GetBatching() 
		{
			return (batchCount > 0);
		}

		/// <summary>
		/// Checks whether the node is not locked.
		/// </summary>
		public bool GetUnlocked() 
		{
			// Treats zero or a negative depth as unlocked.
			return (lockCount <= 0);
		}

		/// <summary>
		/// Begins an update.
		/// </summary>
		protected void BeginUpdate() 
		{
			// The postfix increment compares the old value. Two nested BeginUpdate calls take the
			// count 0→1 (notifies) then 1→2 (silent).
			if (updateCount++ == 0)
				OnUpdateStarted(EventArgs.Empty);
		}

		/// <summary>
		/// Ends an update.
		/// </summary>
		protected void EndUpdate() 
		{
			// Raises the same notification as BeginUpdate. Continuing the example, 2→1 is silent
			// and 1→0 notifies, so a handler must read GetUpdating to tell a start from an end.
			if (--updateCount == 0)
				OnUpdateStarted(EventArgs.Empty);
		}

		/// <summary>
		/// Begins a batch.
		/// </summary>
		protected void BeginBatch() 
		{
			// Same transition rule as BeginUpdate, applied to the batch depth.
			if (batchCount++ == 0)
				OnBatchStarted(EventArgs.Empty);
		}

		/// <summary>
		/// Ends a batch.
		/// </summary>
		protected void EndBatch() 
		{
			// Like EndUpdate, reuses the start notification for the return to zero; GetBatching
			// distinguishes the two.
			if (--batchCount == 0)
				OnBatchStarted(EventArgs.Empty);
		}

		/// <summary>
		/// Begins a lock.
		/// </summary>
		protected void BeginLock() 
		{
			// Same transition rule for the lock depth. GetUnlocked turns false after the first
			// call.
			if (lockCount++ == 0)
				OnLockStarted(EventArgs.Empty);
		}

		/// <summary>
		/// Ends a lock.
		/// </summary>
		protected void EndLock() 
		{
			// Notifies on the return to zero, after which GetUnlocked is true again.
			if (--lockCount == 0)
				OnLockStarted(EventArgs.Empty);
		}

		#endregion

		#region refresh

		/// <summary>
		/// Refreshes the layers of all elements.
		/// </summary>
		public void RefreshLayers() 
		{
			// The collection's own element is refreshed first, then each registered entry in
			// enumeration order.
			RefreshElementLayers(root.GetElement());

			foreach (Object kb in root.GetRegistry()) 
			{
				// Each registry entry is cast to App.Contexts.Element, so an entry of another type
				// throws InvalidCastException and stops the loop midway.
				RefreshElementLayers(((App.Contexts.Element) kb).GetElement());
			}
		}

		/// <summary>
		/// Refreshes the sections of all elements.
		/// </summary>
		public void RefreshSections() 
		{
			// Same traversal as RefreshLayers, but only the section refresh is applied.
			RefreshElementSections(root.GetElement());

			foreach (Object lb in root.GetRegistry()) 
			{
				RefreshElementSections(((App.Contexts.Element) lb).GetElement());
			}
		}

		/// <summary>
		/// Refreshes the rows of all elements.
		/// </summary>
		public void RefreshRows() 
		{
			RefreshElementRows(root.GetElement());

			foreach (Object mb in root.GetRegistry()) 
			{
				RefreshElementRows(((App.Contexts.Element) mb).GetElement());
			}
		}

		/// <summary>
		/// Refreshes the columns of all elements.
		/// </summary>
		public void RefreshColumns() 
		{
			RefreshElementColumns(root.GetElement());

			foreach (Object nb in root.GetRegistry()) 
			{
				RefreshElementColumns(((App.Contexts.Element) nb).GetElement());
			}
		}

		/// <summary>
		/// Checks HasLayers on the Element and again on its tracker. Both must be true before the
		/// tracker is refreshed.
		/// </summary>
		private static void RefreshElementLayers(Element aa) 
		{
			if (aa != null && aa.HasLayers()) 
			{
				RefreshTrackerLayers(aa.GetTracker());
			}
		}

		private static void RefreshElementSections(Element aa) 
		{
			if (aa != null && aa.HasSections())
			{
				RefreshTrackerSections(aa.GetTracker());
			}
		}

		/// <summary>
		/// Same double check for rows: the Element and its tracker must both report rows.
		/// </summary>
		private static void RefreshElementRows(Element aa) 
		{
			if (aa != null && aa.HasRows()) 
			{
				RefreshTrackerRows(aa.GetTracker());
			}
		}

		/// <summary>
		/// Unlike the other three, this has no Has check and leaves the work to the element itself.
		/// </summary>
		private static void RefreshElementColumns(Element aa) 
		{
			if (aa != null) 
			{
				aa.RefreshColumns();
			}
		}

		private static void RefreshTrackerLayers(ChangeTracker aa) 
		{
			if (aa != null && aa.HasLayers()) 
			{
				aa.RefreshLayers();
			}
		}

		private static void RefreshTrackerSections(ChangeTracker aa) 
		{
			if (aa != null && aa.HasSections()) 
			{
				aa.RefreshSections();
			}
		}

		private static void RefreshTrackerRows(ChangeTracker aa) 
		{
			if (aa != null && aa.HasRows()) 
			{
				aa.RefreshRows();
			}
		}

		#endregion

		#region handlers

		/// <summary>
		/// Lock-free subscription: takes a snapshot of the field, builds the combined delegate, and
		/// writes it only if the field still holds the snapshot. If another thread changed it,
		/// CompareExchange returns the newer value and the loop retries with that.
		/// </summary>
		private static void AddHandler<T>(ref T field, T aa) where T : Delegate
		{
			T bb = field;
			T cb;

			do 
			{
				cb = bb;
				// Delegate.Combine treats a null side as empty, so the first subscription simply
				// stores the handler.
				T db = (T) Delegate.Combine(cb, aa);
				// CompareExchange returns the value the field held before the call. The loop ends
				// when that equals the snapshot, meaning the write went through.
				bb = Interlocked.CompareExchange<T>(ref field, db, cb);
			}
			while (!ReferenceEquals(bb, cb));
		}

		/// <summary>
		/// Same retry loop as AddHandler. Delegate.Remove yields null when the last handler is
		/// removed, and leaves the list unchanged if the handler was never added.
		/// </summary>
		private static void RemoveHandler<T>(ref T field, T aa) where T : Delegate
		{
			T bb = field;
			T cb;

			do 
			{
				cb = bb;
				T db = (T) Delegate.Remove(cb, aa);
				bb = Interlocked.CompareExchange<T>(ref field, db, cb);
			}
			while (!ReferenceEquals(bb, cb));
		}

		/// <summary>
		/// Each public pair forwards to the compare-and-swap helpers, so subscribing and
		/// unsubscribing can happen from several threads without losing handlers.
		/// </summary>
		public void AddUpdateStarted(EventHandler aa) { AddHandler(ref updateStarted, aa); }
		public void RemoveUpdateStarted(EventHandler aa) { RemoveHandler(ref updateStarted, aa); }
		public void AddBatchStarted(EventHandler aa) { AddHandler(ref batchStarted, aa); }
		public void RemoveBatchStarted(EventHandler aa) { RemoveHandler(ref batchStarted, aa); }
		public void AddLockStarted(EventHandler aa) { AddHandler(ref lockStarted, aa); }
		public void RemoveLockStarted(EventHandler aa) { RemoveHandler(ref lockStarted, aa); }

		public void AddElementChanging(SelectionHandler aa) { AddHandler(ref elementChanging, aa); }
		public void RemoveElementChanging(SelectionHandler aa) { RemoveHandler(ref elementChanging, aa); }
		public void AddElementChanged(SelectionHandler aa) { AddHandler(ref elementChanged, aa); }
		public void RemoveElementChanged(SelectionHandler aa) { RemoveHandler(ref elementChanged, aa); }

		public void AddLayerInserting(FilterHandler aa) { AddHandler(ref layerInserting, aa); }
		public void RemoveLayerInserting(FilterHandler aa) { RemoveHandler(ref layerInserting, aa); }
		public void AddLayerInserted(FilterHandler aa) { AddHandler(ref layerInserted, aa); }
		public void RemoveLayerInserted(FilterHandler aa) { RemoveHandler(ref layerInserted, aa); }

		public void AddLayerOpening(StateChangedHandler aa) { AddHandler(ref layerOpening, aa); }
		public void RemoveLayerOpening(StateChangedHandler aa) { RemoveHandler(ref layerOpening, aa); }
		public void AddLayerOpened(StateChangedHandler aa) { AddHandler(ref layerOpened, aa); }
		public void RemoveLayerOpened(StateChangedHandler aa) { RemoveHandler(ref layerOpened, aa); }
		public void AddLayerClosing(StateChangedHandler aa) { AddHandler(ref layerClosing, aa); }
		public void RemoveLayerClosing(StateChangedHandler aa) { RemoveHandler(ref layerClosing, aa); }
		public void AddLayerClosed(StateChangedHandler aa) { AddHandler(ref layerClosed, aa); }
		public void RemoveLayerClosed(StateChangedHandler aa) { RemoveHandler(ref layerClosed, aa); }
		public void AddLayerSizing(StateChangedHandler aa) { AddHandler(ref layerSizing, aa); }
		public void RemoveLayerSizing(StateChangedHandler aa) { RemoveHandler(ref layerSizing, aa); }
		public void AddLayerSized(StateChangedHandler aa) { AddHandler(ref layerSized, aa); }
		public void RemoveLayerSized(StateChangedHandler aa) { RemoveHandler(ref layerSized, aa); }
		public void AddLayerDropping(StateChangedHandler aa) { AddHandler(ref layerDropping, aa); }
		public void RemoveLayerDropping(StateChangedHandler aa) { RemoveHandler(ref layerDropping, aa); }

		public void AddSectionRebinding(SaveHandler aa) { AddHandler(ref sectionRebinding, aa); }
		public void RemoveSectionRebinding(SaveHandler aa) { RemoveHandler(ref sectionRebinding, aa); }
		public void AddSectionRebound(SaveHandler aa) { AddHandler(ref sectionRebound, aa); }
		public void RemoveSectionRebound(SaveHandler aa) { RemoveHandler(ref sectionRebound, aa); }

		public void AddItemSelecting(RefreshHandler aa) { AddHandler(ref itemSelecting, aa); }
		public void RemoveItemSelecting(RefreshHandler aa) { RemoveHandler(ref itemSelecting, aa); }
		public void AddItemSelected(RefreshHandler aa) { AddHandler(ref itemSelected, aa); }
		public void RemoveItemSelected(RefreshHandler aa) { RemoveHandler(ref itemSelected, aa); }
		public void AddItemHovering(RefreshHandler aa) { AddHandler(ref itemHovering, aa); }
		public void RemoveItemHovering(RefreshHandler aa) { RemoveHandler(ref itemHovering, aa); }
		public void AddItemHovered(RefreshHandler aa) { AddHandler(ref itemHovered, aa); }
		public void RemoveItemHovered(RefreshHandler aa) { RemoveHandler(ref itemHovered, aa); }

		public void AddDrawing(DeleteHandler aa) { AddHandler(ref drawing, aa); }
		public void RemoveDrawing(DeleteHandler aa) { RemoveHandler(ref drawing, aa); }

		public void AddRowValidating(SearchHandler aa) { AddHandler(ref rowValidating, aa); }
		public void RemoveRowValidating(SearchHandler aa) { RemoveHandler(ref rowValidating, aa); }
		public void AddRowValidated(SearchHandler aa) { AddHandler(ref rowValidated, aa); }
		public void RemoveRowValidated(SearchHandler aa) { RemoveHandler(ref rowValidated, aa); }

		public void AddTextPainting(SortHandler aa) { AddHandler(ref textPainting, aa); }
		public void RemoveTextPainting(SortHandler aa) { RemoveHandler(ref textPainting, aa); }
		public void AddTextPainted(SortHandler aa) { AddHandler(ref textPainted, aa); }
		public void RemoveTextPainted(SortHandler aa) { RemoveHandler(ref textPainted, aa); }

		public void AddColumnScrolling(ResizeHandler aa) { AddHandler(ref columnScrolling, aa); }
		public void RemoveColumnScrolling(ResizeHandler aa) { RemoveHandler(ref columnScrolling, aa); }
		public void AddColumnScrolled(ResizeHandler aa) { AddHandler(ref columnScrolled, aa); }
		public void RemoveColumnScrolled(ResizeHandler aa) { RemoveHandler(ref columnScrolled, aa); }

		public void AddScrollMeasuring(ScrollHandler aa) { AddHandler(ref scrollMeasuring, aa); }
		public void RemoveScrollMeasuring(ScrollHandler aa) { RemoveHandler(ref scrollMeasuring, aa); }
		public void AddScrollMeasured(ScrollHandler aa) { AddHandler(ref scrollMeasured, aa); }
		public void RemoveScrollMeasured(ScrollHandler aa) { RemoveHandler(ref scrollMeasured, aa); }

		public void AddDragging(OpenHandler aa) { AddHandler(ref dragging, aa); }
		public void RemoveDragging(OpenHandler aa) { RemoveHandler(ref dragging, aa); }
		public void AddDragged(OpenHandler aa) { AddHandler(ref dragged, aa); }
		public void RemoveDragged(OpenHandler aa) { RemoveHandler(ref dragged, aa); }

		public void AddCellPasting(PrintHandler aa) { AddHandler(ref cellPasting, aa); }
		public void RemoveCellPasting(PrintHandler aa) { RemoveHandler(ref cellPasting, aa); }
		public void AddCellPasted(PrintHandler aa) { AddHandler(ref cellPasted, aa); }
		public void RemoveCellPasted(PrintHandler aa) { RemoveHandler(ref cellPasted, aa); }

		public void AddExporting(ExportHandler aa) { AddHandler(ref exporting, aa); }
		public void RemoveExporting(ExportHandler aa) { RemoveHandler(ref exporting, aa); }
		public void AddExported(ExportHandler aa) { AddHandler(ref exported, aa); }
		public void RemoveExported(ExportHandler aa) { RemoveHandler(ref exported, aa); }

		#endregion

		#region raising

		/// <summary>
		/// Raised when the update state has been changed.
		/// </summary>
		protected virtual void OnUpdateStarted(EventArgs aa) 
		{
			// Handlers receive this node as the sender. The update, batch and lock notifications
			// always carry EventArgs.Empty.
			if (updateStarted != null)
				updateStarted(this, aa);
		}

		/// <summary>
		/// Raised when the batch state has been changed.
		/// </summary>
		protected virtual void OnBatchStarted(EventArgs aa) 
		{
			if (batchStarted != null)
				batchStarted(this, aa);
		}

		/// <summary>
		/// Raised when the lock state has been changed.
		/// </summary>
		protected virtual void OnLockStarted(EventArgs aa) 
		{
			if (lockStarted != null)
				lockStarted(this, aa);
		}

		/// <summary>
		/// Raised before the current element changes.
		/// </summary>
		protected virtual void OnElementChanging(ElementChange aa) 
		{
			// Outside-in order: element subscribers run first, then the layer level if the layer
			// differs. The layer level in turn reaches section, row, column and cell.
			if (elementChanging != null)
				elementChanging(this, aa);

			NotifyLayerInserting(CreateLayerChange(aa));
		}

		/// <summary>
		/// Raised after the current element has been changed.
		/// </summary>
		protected virtual void OnElementChanged(ElementChange aa) 
		{
			// Mirror of OnElementChanging: the inner levels finish their after-events before
			// element subscribers are told. The layer record is rebuilt from the same change
			// record as in the before phase.
			NotifyLayerInserted(CreateLayerChange(aa));

			if (elementChanged != null)
				elementChanged(this, aa);
		}

		/// <summary>
		/// Raised before the layer changes.
		/// </summary>
		protected virtual void OnLayerInserting(PairChangeEventArgs aa) 
		{
			// Layer subscribers run before the section record is built. An overriding subclass
			// that skips the base call also cuts off every deeper level.
			if (layerInserting != null)
				layerInserting(this, aa);

			NotifySectionRebinding(CreateSectionChange(aa));
		}

		/// <summary>
		/// Raised after the layer has been changed.
		/// </summary>
		protected virtual void OnLayerInserted(PairChangeEventArgs aa) 
		{
			// Section and deeper after-events complete before layer subscribers run.
			NotifySectionRebound(CreateSectionChange(aa));

			if (layerInserted != null)
				layerInserted(this, aa);
		}

		/// <summary>
		/// The opening, closing, sizing and dropping events have no cascade and are reached only
		/// through the Fire methods or subclasses.
		/// </summary>
		protected virtual void OnLayerOpening(ChangeEventArgs aa) 
		{
			if (layerOpening != null)
				layerOpening(this, aa);
		}

		protected virtual void OnLayerOpened(ChangeEventArgs aa) 
		{
			if (layerOpened != null)
				layerOpened(this, aa);
		}

		protected virtual void OnLayerClosing(ChangeEventArgs aa) 
		{
			if (layerClosing != null)
				layerClosing(this, aa);
		}

		protected virtual void OnLayerClosed(ChangeEventArgs aa) 
		{
			if (layerClosed != null)
				layerClosed(this, aa);
		}

		protected virtual void OnLayerSizing(ChangeEventArgs aa) 
		{
			if (layerSizing != null)
				layerSizing(this, aa);
		}

		protected virtual void OnLayerSized(ChangeEventArgs aa) 
		{
			if (layerSized != null)
				layerSized(this, aa);
		}

		protected virtual void OnLayerDropping(ChangeEventArgs aa) 
		{
			if (layerDropping != null)
				layerDropping(this, aa);
		}

		/// <summary>
		/// Raised before the section changes.
		/// </summary>
		protected virtual void OnSectionRebinding(ItemMovedArgs aa) 
		{
			// After section subscribers, the three deeper levels are raised in the order row,
			// column, cell. Each level is skipped when its before and after objects are identical.
			if (sectionRebinding != null)
				sectionRebinding(this, aa);

			NotifyRowValidating(CreateRowChange(aa));
			NotifyColumnScrolling(CreateColumnChange(aa));
			NotifyCellPasting(CreateCellChange(aa));
		}

		/// <summary>
		/// Raised after the section has been changed.
		/// </summary>
		protected virtual void OnSectionRebound(ItemMovedArgs aa) 
		{
			// The reverse order, cell, column, row, then section subscribers, keeps after-events
			// nested inside the matching before-events.
			NotifyCellPasted(CreateCellChange(aa));
			NotifyColumnScrolled(CreateColumnChange(aa));
			NotifyRowValidated(CreateRowChange(aa));

			if (sectionRebound != null)
				sectionRebound(this, aa);
		}

		/// <summary>
		/// Selection and hover events carry ItemReplacedArgs as given and have no dependent levels.
		/// </summary>
		protected virtual void OnItemSelecting(ItemReplacedArgs aa) 
		{
			if (itemSelecting != null)
				itemSelecting(this, aa);
		}

		protected virtual void OnItemSelected(ItemReplacedArgs aa) 
		{
			if (itemSelected != null)
				itemSelected(this, aa);
		}

		protected virtual void OnItemHovering(ItemReplacedArgs aa) 
		{
			if (itemHovering != null)
				itemHovering(this, aa);
		}

		protected virtual void OnItemHovered(ItemReplacedArgs aa) 
		{
			if (itemHovered != null)
				itemHovered(this, aa);
		}

		protected virtual void OnDrawing(ClearArgs aa) 
		{
			if (drawing != null)
				drawing(this, aa);
		}

		/// <summary>
		/// Within this class, row events come only from the section cascade or a subclass, since no
		/// Fire method exists for them. Column and cell events are in the same position.
		/// </summary>
		protected virtual void OnRowValidating(RowChangedArgs aa) 
		{
			if (rowValidating != null)
				rowValidating(this, aa);
		}

		protected virtual void OnRowValidated(RowChangedArgs aa) 
		{
			if (rowValidated != null)
				rowValidated(this, aa);
		}

		protected virtual void OnTextPainting(SortArgs aa) 
		{
			if (textPainting != null)
				textPainting(this, aa);
		}

		protected virtual void OnTextPainted(SortArgs aa) 
		{
			if (textPainted != null)
				textPainted(this, aa);
		}

		protected virtual void OnColumnScrolling(ColumnChangedArgs aa) 
		{
			if (columnScrolling != null)
				columnScrolling(this, aa);
		}

		protected virtual void OnColumnScrolled(ColumnChangedArgs aa) 
		{
			if (columnScrolled != null)
				columnScrolled(this, aa);
		}

		/// <summary>
		/// Passes FilterArgs straight through to scroll measuring handlers with no cascade.
		/// </summary>
		protected virtual void OnScrollMeasuring(FilterArgs aa) 
		{
			if (scrollMeasuring != null)
				scrollMeasuring(this, aa);
		}

		protected virtual void OnScrollMeasured(FilterArgs aa) 
		{
			if (scrollMeasured != null)
				scrollMeasured(this, aa);
		}

		protected virtual void OnCellPasting(SourcePairEventArgs aa) 
		{
			if (cellPasting != null)
				cellPasting(this, aa);
		}

		protected virtual void OnCellPasted(SourcePairEventArgs aa) 
		{
			if (cellPasted != null)
				cellPasted(this, aa);
		}

		protected virtual void OnDragging(GroupArgs aa) 
		{
			if (dragging != null)
				dragging(this, aa);
		}

		protected virtual void OnDragged(GroupArgs aa) 
		{
			if (dragged != null)
				dragged(this, aa);
		}

		/// <summary>
		/// Exporting and exported hand the SourceRef to subscribers unchanged.
		/// </summary>
		protected virtual void OnExporting(SourceRef aa) 
		{
			if (exporting != null)
				exporting(this, aa);
		}

		protected virtual void OnExported(SourceRef aa) 
		{
			if (exported != null)
				exported(this, aa);
		}

		/// <summary>
		/// The Notify wrappers turn a null record, meaning nothing changed at that level, into no
		/// event at all.
		/// </summary>
		private void NotifyLayerInserting(PairChangeEventArgs aa)
		{
			if (aa != null)
				OnLayerInserting(aa);
		}

		private void NotifyLayerInserted(PairChangeEventArgs aa)
		{
			if (aa != null)
				OnLayerInserted(aa);
		}

		private void NotifySectionRebinding(ItemMovedArgs aa)
		{
			if (aa != null)
				OnSectionRebinding(aa);
		}

		private void NotifySectionRebound(ItemMovedArgs aa)
		{
			if (aa != null)
				OnSectionRebound(aa);
		}

		private void NotifyRowValidating(RowChangedArgs aa)
		{
			if (aa != null)
				OnRowValidating(aa);
		}

		private void NotifyRowValidated(RowChangedArgs aa)
		{
			if (aa != null)
				OnRowValidated(aa);
		}

		private void NotifyColumnScrolling(ColumnChangedArgs aa)
		{
			if (aa != null)
				OnColumnScrolling(aa);
		}

		private void NotifyColumnScrolled(ColumnChangedArgs aa)
		{
			if (aa != null)
				OnColumnScrolled(aa);
		}

		private void NotifyCellPasting(SourcePairEventArgs aa)
		{
			if (aa != null)
				OnCellPasting(aa);
		}

		private void NotifyCellPasted(SourcePairEventArgs aa)
		{
			if (aa != null)
				OnCellPasted(aa);
		}

		#endregion

		#region internal

		/// <summary>
		/// These forward without a null check. OnLayerInserting reads First and Second from its
		/// argument, so callers must pass a built record.
		/// </summary>
		internal void FireLayerInserting(PairChangeEventArgs aa)
		{
			OnLayerInserting(aa);
		}

		internal void FireLayerInserted(PairChangeEventArgs aa)
		{
			OnLayerInserted(aa);
		}

		internal void FireLayerOpening(ChangeEventArgs aa)
		{
			OnLayerOpening(aa);
		}

		internal void FireLayerOpened(ChangeEventArgs aa)
		{
			OnLayerOpened(aa);
		}

		internal void FireLayerClosing(ChangeEventArgs aa)
		{
			OnLayerClosing(aa);
		}

		internal void FireLayerClosed(ChangeEventArgs aa)
		{
			OnLayerClosed(aa);
		}

		internal void FireLayerSizing(ChangeEventArgs aa)
		{
			OnLayerSizing(aa);
		}

		internal void FireLayerSized(ChangeEventArgs aa)
		{
			OnLayerSized(aa);
		}

		internal void FireLayerDropping(ChangeEventArgs aa)
		{
			OnLayerDropping(aa);
		}

		/// <summary>
		/// Raising a section change this way also runs the row, column and cell cascade, just as a
		/// change of the current element does.
		/// </summary>
		internal void FireSectionRebinding(ItemMovedArgs aa)
		{
			OnSectionRebinding(aa);
		}

		internal void FireSectionRebound(ItemMovedArgs aa)
		{
			OnSectionRebound(aa);
		}

		/// <summary>
		/// Selection, hover, drawing, painting, measuring, drag and export events are raised only
		/// through these forwarders or a subclass.
		/// </summary>
		internal void FireItemSelecting(ItemReplacedArgs aa)
		{
			OnItemSelecting(aa);
		}

		internal void FireItemSelected(ItemReplacedArgs aa)
		{
			OnItemSelected(aa);
		}

		internal void FireItemHovering(ItemReplacedArgs aa)
		{
			OnItemHovering(aa);
		}

		internal void FireItemHovered(ItemReplacedArgs aa)
		{
			OnItemHovered(aa);
		}

		internal void FireDrawing(ClearArgs aa)
		{
			OnDrawing(aa);
		}

		internal void FireTextPainting(SortArgs aa)
		{
			OnTextPainting(aa);
		}

		internal void FireTextPainted(SortArgs aa)
		{
			OnTextPainted(aa);
		}

		internal void FireScrollMeasuring(FilterArgs aa)
		{
			OnScrollMeasuring(aa);
		}

		internal void FireScrollMeasured(FilterArgs aa)
		{
			OnScrollMeasured(aa);
		}

		internal void FireDragging(GroupArgs aa)
		{
			OnDragging(aa);
		}

		internal void FireDragged(GroupArgs aa)
		{
			OnDragged(aa);
		}

		internal void FireExporting(SourceRef aa)
		{
			OnExporting(aa);
		}

		internal void FireExported(SourceRef aa)
		{
			OnExported(aa);
		}

		/// <summary>
		/// The scope methods give the assembly access to the protected counters. Each Begin must be
		/// matched by its End, or the depth never returns to zero and the end notification never
		/// fires.
		/// </summary>
		internal void BeginUpdateScope()
		{
			BeginUpdate();
		}

		internal void EndUpdateScope()
		{
			EndUpdate();
		}

		internal void BeginBatchScope()
		{
			BeginBatch();
		}

		internal void EndBatchScope()
		{
			EndBatch();
		}

		internal void BeginLockScope()
		{
			BeginLock();
		}

		internal void EndLockScope()
		{
			EndLock();
		}

		#endregion
	}
}
