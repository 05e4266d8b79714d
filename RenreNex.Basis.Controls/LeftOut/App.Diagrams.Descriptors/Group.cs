/*
 * Keeps editable chart nodes in step with a source element. Property setters on each node raise a
 * matching event only when the value actually changes, and EditableNode also records local edits
 * as a dirty flag. A Group lazily creates two ChildView copies bound to its parent's Primary and
 * Secondary elements, and recomputes its own dirty flag whenever either view's flag flips. Edits
 * go back to the source through Apply or are dropped through Revert, while the source-change
 * handlers copy values in only when the node has no pending edits. BindableList's watchers forward
 * item notifications to the owning list, tagged with change options derived from each watcher's
 * alignment.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using Domain;
using Diagrams.Styles;
using Collections;

namespace App.Diagrams.Descriptors
{
	public abstract partial class NotifyingNode : IChartElement, TextStyle, IBindingSource
	{
		/// <summary>
		/// Created on first call and kept afterwards, so every caller gets the same dictionary
		/// instance.
		/// </summary>
		public IDictionary Events()
		{
			if (events == null)
			{
				events = new HybridDictionary();
			}
			return events;
		}

		/// <summary>
		/// Each setter compares before assigning, so setting the current value raises nothing. The
		/// properties map to events as follows: Active to AxisChanged, Dirty to AxisMoved,
		/// IsSelected to AxisAdded and IsLocked to AxisRemoved.
		/// </summary>
		public bool Active
		{
			get { return active; }
			set
			{
				if (active != value)
				{
					active = value;
					this.OnEnabledChanged();
				}
			}
		}
		
		public bool Dirty
		{
			get { return dirty; }
			set
			{
				if (dirty != value)
				{
					dirty = value;
					this.OnVisibleChanged();
				}
			}
		}
		
		/// <summary>
		/// Index and Position both report through OnParentChanged, so DataChanged carries the old
		/// and new value for either property.
		/// </summary>
		public int Index
		{
			get { return index; }
			set
			{
				if (index != value)
				{
					int oldValue = index;
					index = value;
					this.OnParentChanged(oldValue, value);
				}
			}
		}
		
		public TextAlignment2 Position
		{
			get { return position; }
			set
			{
				if (position != value)
				{
					TextAlignment2 oldValue = position;
					position = value;
					this.OnParentChanged(oldValue, value);
				}
			}
		}
		
		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (isSelected != value)
				{
					isSelected = value;
					this.OnActiveChanged();
				}
			}
		}
		
		public bool IsLocked
		{
			get { return isLocked; }
			set
			{
				if (isLocked != value)
				{
					isLocked = value;
					this.OnLockedChanged();
				}
			}
		}
		
		public event DataEventHandler DataChanged;

		public event AxisEventHandler AxisChanged;

		public event AxisEventHandler AxisMoved;

		public event AxisEventHandler AxisAdded;

		public event AxisEventHandler AxisRemoved;
		
		/// <summary>
		/// Passes this node together with the old and new values; with no handlers attached nothing
		/// is created or raised.
		/// </summary>
		protected virtual void OnParentChanged(TextAlignment2 oldValue, TextAlignment2 newValue)
		{
			if (DataChanged != null)
			{
				DataChanged(this, new DataChangedEventArgs(this, oldValue, newValue));
			}
		}

		protected virtual void OnEnabledChanged()
		{
			if (AxisChanged != null)
			{
				AxisChanged(this, new ElementEventArgs(this));
			}
		}

		protected virtual void OnVisibleChanged()
		{
			if (AxisMoved != null)
			{
				AxisMoved(this, new ElementEventArgs(this));
			}
		}

		protected virtual void OnActiveChanged()
		{
			if (AxisAdded != null)
			{
				AxisAdded(this, new ElementEventArgs(this));
			}
		}

		protected virtual void OnLockedChanged()
		{
			if (AxisRemoved != null)
			{
				AxisRemoved(this, new ElementEventArgs(this));
			}
		}
	}
	
	public abstract partial class BindableList : IPlotItemCollection
	{
		private abstract partial class ListWatcher : ListWatcherBase
		{
			/// <summary>
			/// options is computed once from the alignment and is the base of every RaiseChanged
			/// call below. ObjectWatcher passes Center and CollectionWatcher passes Right.
			/// </summary>
			public ListWatcher(BindableList list, Alignment itemAlignment) : base(3)
			{
				owner = list;
				alignment = itemAlignment;
				options = BindableList.GetChangeOptions(itemAlignment);
			}
			
			/// <summary>
			/// The owner decides both permissions for this watcher's alignment: Contains gates
			/// additions and IsValid gates removals.
			/// </summary>
			public override bool AllowAdd()
			{
				return owner.Contains(alignment);
			}
			
			public override bool AllowRemove()
			{
				return owner.IsValid(alignment);
			}
			
			protected override bool SupportsSorting()
			{
				return owner.SupportsSorting();
			}
			
			protected override TextAlignment2 GetItemValue()
			{
				return owner.GetItemValue(alignment);
			}
			
			/// <summary>
			/// The owner sorts first and the base watcher after it, whereas Reset below runs the
			/// base first and notifies the owner afterwards.
			/// </summary>
			protected override void ApplySort(string property, bool ascending)
			{
				owner.ApplySort(property, ascending);
				base.ApplySort(property, ascending);
			}
			
			protected override void RemoveSort(string property)
			{
				owner.RemoveSort(property);
				base.RemoveSort(property);
			}
			
			protected override void Reset()
			{
				base.Reset();
				owner.OnReset();
			}
			
			/// <summary>
			/// Added items are reported with Ticks on top of the alignment's options; property
			/// changes below add Values instead.
			/// </summary>
			protected override void OnItemAdded(TextStyle item, int index, int first, int second, int third)
			{
				base.OnItemAdded(item, index, first, second, third);
				owner.RaiseChanged(options | ChartOptions.Ticks);
			}
			
			protected override void OnPropertyChanged(IChartElement element, TextAlignment2 oldValue, TextAlignment2 newValue)
			{
				base.OnPropertyChanged(element, oldValue, newValue);
				owner.RaiseChanged(options | ChartOptions.Values);
			}
			
			/// <summary>
			/// The cast throws if the item is not an IChartElement. In the node classes here,
			/// AxisChanged fires on Active changes and AxisMoved on Dirty changes; these are routed
			/// to HandleItemAdded and HandleItemRemoved, whose targets each subclass chooses.
			/// </summary>
			protected override void Subscribe(TextStyle item, int index)
			{
				IChartElement element = (IChartElement)item;
				element.AxisChanged += new AxisEventHandler(this.HandleItemAdded);
				element.AxisMoved += new AxisEventHandler(this.HandleItemRemoved);
				base.Subscribe(item, index);
			}
			
			/// <summary>
			/// Removing freshly created delegates works because delegates compare equal by target
			/// and method, so this undoes exactly what Subscribe added.
			/// </summary>
			protected override void Unsubscribe(TextStyle item, int index)
			{
				IChartElement element = (IChartElement)item;
				element.AxisChanged -= new AxisEventHandler(this.HandleItemAdded);
				element.AxisMoved -= new AxisEventHandler(this.HandleItemRemoved);
				base.Unsubscribe(item, index);
			}

			/// <summary>
			/// These internal wrappers let BindableList call RefreshCore and ResumeCore on its
			/// watchers.
			/// </summary>
			internal void Refresh()
			{
				this.RefreshCore();
			}

			internal void Resume()
			{
				this.ResumeCore();
			}
		}
		
		/// <summary>
		/// Sends subscribed items' notifications to the owner's object handlers, using the Center
		/// alignment.
		/// </summary>
		private class ObjectWatcher : ListWatcher
		{
			public ObjectWatcher(BindableList list) : base(list, Alignment.Center)
			{
			}
			
			protected override void HandleItemAdded(object sender, ElementEventArgs e)
			{
				owner.OnObjectAdded(sender, e);
			}
			
			protected override void HandleItemRemoved(object sender, ElementEventArgs e)
			{
				owner.OnObjectRemoved(sender, e);
			}
		}
		
		/// <summary>
		/// Sends subscribed items' notifications to the owner's collection-item handlers, using the
		/// Right alignment.
		/// </summary>
		private class CollectionWatcher : ListWatcher
		{
			public CollectionWatcher(BindableList list) : base(list, Alignment.Right)
			{
			}
			
			protected override void HandleItemAdded(object sender, ElementEventArgs e)
			{
				owner.OnCollectionItemAdded(sender, e);
			}
			
			protected override void HandleItemRemoved(object sender, ElementEventArgs e)
			{
				owner.OnCollectionItemRemoved(sender, e);
			}
		}
	}
	
	public partial class Group : IAxisProvider, IBindingSource
	{
		public IAxisProvider Parent() { return parent; }
		
		/// <summary>
		/// OnParentChanging runs while the old parent is still stored and OnParentChanged runs
		/// after the new one is set. Assigning the same parent does nothing.
		/// </summary>
		public void Parent(IAxisProvider value)
		{
			if (parent != value)
			{
				this.OnParentChanging();
				parent = value;
				this.OnParentChanged();
			}
		}

		/// <summary>
		/// Lock-free subscribe: the combined delegate is stored only if the field still holds the
		/// value just read. If another thread changed it, CompareExchange returns the newer value
		/// and the loop retries with it. Every Add and Remove method in this file uses the same
		/// pattern.
		/// </summary>
		public void AddSelectionChanged(EventHandler handler)
		{
			EventHandler current = selectionChanged;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref selectionChanged, (EventHandler)global::System.Delegate.Combine(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		/// <summary>
		/// Removing a handler that was never added leaves the list unchanged, since Delegate.Remove
		/// returns the source list when nothing matches.
		/// </summary>
		public void RemoveSelectionChanged(EventHandler handler)
		{
			EventHandler current = selectionChanged;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref selectionChanged, (EventHandler)global::System.Delegate.Remove(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		public void AddListChanged(EventHandler handler)
		{
			EventHandler current = listChanged;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref listChanged, (EventHandler)global::System.Delegate.Combine(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}
		
		public void RemoveListChanged(EventHandler handler)
		{
			EventHandler current = listChanged;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref listChanged, (EventHandler)global::System.Delegate.Remove(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}
		
		public void AddCleared(EventHandler handler)
		{
			EventHandler current = cleared;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref cleared, (EventHandler)global::System.Delegate.Combine(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}
		
		public void RemoveCleared(EventHandler handler)
		{
			EventHandler current = cleared;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref cleared, (EventHandler)global::System.Delegate.Remove(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		/// <summary>
		/// Raised from SetDirty each time the group's dirty flag flips, in either direction.
		/// </summary>
		protected virtual void OnCleared()
		{
			if (cleared != null)
			{
				cleared(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// The view is bound once, on first access, to the parent's Primary element, or to nothing
		/// when no parent is set. A view already created keeps the source it got at that time.
		/// </summary>
		public EditableNode Children()
		{
			if (children == null)
			{
				children = new ChildView(this);
				children.SetSource(parent != null ? parent.Primary : null);
			}
			return children;
		}

		public EditableNode Items()
		{
			if (items == null)
			{
				items = new ChildView(this);
				items.SetSource(parent != null ? parent.Secondary : null);
			}
			return items;
		}

		/// <summary>
		/// Reading Primary or Secondary through the interface creates the view if needed.
		/// </summary>
		IChartElement IAxisProvider.Primary
		{
			get { return Children(); }
		}

		IChartElement IAxisProvider.Secondary
		{
			get { return Items(); }
		}

		/// <summary>
		/// Only views that already exist are applied. Each Apply writes back only when that view is
		/// dirty and has a source.
		/// </summary>
		public void AcceptChanges()
		{
			if (children != null)
			{
				children.Apply();
			}
			if (items != null)
			{
				items.Apply();
			}
		}
		
		public void RejectChanges()
		{
			if (children != null)
			{
				children.Revert();
			}
			if (items != null)
			{
				items.Revert();
			}
		}

		public IDictionary Events()
		{
			if (events == null)
			{
				events = new HybridDictionary();
			}
			return events;
		}
		
		private ChildView children = null;
		
		private ChildView items = null;
		
		/// <summary>
		/// The group is dirty when either view is dirty. Example: children dirty and items clean
		/// gives true. After children.Apply clears its flag, ChildView.OnUnbound calls this again,
		/// the group becomes clean, and cleared fires once for that flip.
		/// </summary>
		protected virtual void UpdateDirtyState(EditableNode node)
		{
			if (children != null && children.IsDirty())
			{
				this.SetDirty(true);
			}
			else if (items != null && items.IsDirty())
			{
				this.SetDirty(true);
			}
			else
			{
				this.SetDirty(false);
			}
		}

		public bool IsDirty() { return isDirty; }
		
		/// <summary>
		/// Only a real change raises the cleared event through OnCleared.
		/// </summary>
		private void SetDirty(bool value)
		{
			if (isDirty != value)
			{
				isDirty = value;
				this.OnCleared();
			}
		}
		
		/// <summary>
		/// An editable copy owned by a group. It re-exposes SetSource so Group can bind it, and
		/// hooks OnUnbound, which EditableNode calls on every dirty-flag change, to keep the
		/// group's flag current.
		/// </summary>
		private class ChildView : EditableNode
		{
			public ChildView(Group owner) : base(owner)
			{
			}
			
			internal new void SetSource(IChartElement value)
			{
				base.SetSource(value);
			}
			
			/// <summary>
			/// isDirty has already changed when this runs, so UpdateDirtyState reads the new value.
			/// </summary>
			protected override void OnUnbound()
			{
				base.OnUnbound();
				group.UpdateDirtyState(this);
			}
		}
	}

	public abstract partial class EditableNode : IChartElement, TextStyle, IBindingSource
	{
		protected EditableNode(Group owner)
		{
			// The count starts at 0, so MarkDirty records edits as dirty from the start. Every
			// BeginUpdate here is matched by one EndUpdate.
			updateCount = 0;
			group = owner;
		}

		public IDictionary Events()
		{
			if (events == null)
			{
				events = new HybridDictionary();
			}
			return events;
		}

		public IChartElement Source()
		{
			return source;
		}
		
		/// <summary>
		/// OnSourceChanging runs while the field still points to the old source; OnBound then
		/// copies from the new one. Setting the same source does nothing.
		/// </summary>
		protected void SetSource(IChartElement value)
		{
			if (source != value)
			{
				this.OnSourceChanging();
				source = value;
				this.OnBound();
			}
		}

		public Group Group()
		{
			return group;
		}
		
		IAxisProvider IChartElement.Provider
		{
			get { return group; }
		}

		/// <summary>
		/// These setters work as in NotifyingNode, except each change handler first calls
		/// MarkDirty. A user edit outside an update block therefore makes the node dirty.
		/// </summary>
		public bool Active
		{
			get { return active; }
			set
			{
				if (active != value)
				{
					active = value;
					this.OnEnabledChanged();
				}
			}
		}

		public bool Dirty
		{
			get { return dirty; }
			set
			{
				if (dirty != value)
				{
					dirty = value;
					this.OnVisibleChanged();
				}
			}
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (isSelected != value)
				{
					isSelected = value;
					this.OnActiveChanged();
				}
			}
		}

		public bool IsLocked
		{
			get { return isLocked; }
			set
			{
				if (isLocked != value)
				{
					isLocked = value;
					this.OnLockedChanged();
				}
			}
		}

		public int Index
		{
			get { return index; }
			set
			{
				if (index != value)
				{
					int oldValue = index;
					index = value;
					this.OnParentChanged(oldValue, value);
				}
			}
		}

		public TextAlignment2 Position
		{
			get { return position; }
			set
			{
				if (position != value)
				{
					TextAlignment2 oldValue = position;
					position = value;
					this.OnParentChanged(oldValue, value);
				}
			}
		}

		public void AddSourceChanging(EventHandler handler)
		{
			EventHandler current = sourceChanging;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref sourceChanging, (EventHandler)global::System.Delegate.Combine(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		public void RemoveSourceChanging(EventHandler handler)
		{
			EventHandler current = sourceChanging;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref sourceChanging, (EventHandler)global::System.Delegate.Remove(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		public void AddBound(EventHandler handler)
		{
			EventHandler current = bound;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref bound, (EventHandler)global::System.Delegate.Combine(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		public void RemoveBound(EventHandler handler)
		{
			EventHandler current = bound;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref bound, (EventHandler)global::System.Delegate.Remove(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		public void AddUnbound(EventHandler handler)
		{
			EventHandler current = unbound;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref unbound, (EventHandler)global::System.Delegate.Combine(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		public void RemoveUnbound(EventHandler handler)
		{
			EventHandler current = unbound;
			EventHandler previous;
			do
			{
				previous = current;
				current = global::System.Threading.Interlocked.CompareExchange(ref unbound, (EventHandler)global::System.Delegate.Remove(previous, handler), previous);
			}
			while ((object)current != (object)previous);
		}

		public event AxisEventHandler AxisChanged;
		
		public event AxisEventHandler AxisMoved;

		public event AxisEventHandler AxisAdded;
		
		public event AxisEventHandler AxisRemoved;

		public event DataEventHandler DataChanged;

		/// <summary>
		/// Called before the field changes, so DetachSource acts on the outgoing source; a null
		/// source skips it.
		/// </summary>
		protected virtual void OnSourceChanging()
		{
			if (source != null)
			{
				this.DetachSource();
			}
			if (sourceChanging != null)
			{
				sourceChanging(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Copying runs with updateCount at 0, so each differing value briefly marks the node
		/// dirty. Example: source Active true and node false gives Active=true, then MarkDirty,
		/// SetDirty(true), and OnUnbound, so a ChildView's group turns dirty. The SetDirty(false)
		/// below then leaves a freshly bound node clean. With a null source the old values stay and
		/// the node is only marked clean.
		/// </summary>
		protected virtual void OnBound()
		{
			if (source != null)
			{
				this.Active = source.Active;
				this.Dirty = source.Dirty;
				this.IsSelected = source.IsSelected;
				this.IsLocked = source.IsLocked;
				this.Index = source.Index;
				this.Position = source.Position;
				this.AttachSource();
			}
			this.SetDirty(false);
			if (bound != null)
			{
				bound(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// SetDirty calls this on every change of the dirty flag; it raises the unbound event.
		/// </summary>
		protected virtual void OnUnbound()
		{
			if (unbound != null)
			{
				unbound(this, EventArgs.Empty);
			}
		}

		protected virtual void OnEnabledChanged()
		{
			MarkDirty();
			if (AxisChanged != null)
			{
				AxisChanged(this, new ElementEventArgs(this));
			}
		}

		protected virtual void OnVisibleChanged()
		{
			MarkDirty();
			if (AxisMoved != null)
			{
				AxisMoved(this, new ElementEventArgs(this));
			}
		}

		protected virtual void OnActiveChanged()
		{
			MarkDirty();
			if (AxisAdded != null)
			{
				AxisAdded(this, new ElementEventArgs(this));
			}
		}

		protected virtual void OnLockedChanged()
		{
			MarkDirty();
			if (AxisRemoved != null)
			{
				AxisRemoved(this, new ElementEventArgs(this));
			}
		}

		protected virtual void OnParentChanged(TextAlignment2 oldValue, TextAlignment2 newValue)
		{
			MarkDirty();
			if (DataChanged != null)
			{
				DataChanged(this, new DataChangedEventArgs(this, oldValue, newValue));
			}
		}

		/// <summary>
		/// Writes local values back only when there are edits and a source. The writes sit between
		/// DetachSource and AttachSource, and the OnSource handlers below throw while this node is
		/// still dirty. The flag is cleared only after reattaching.
		/// </summary>
		public void Apply()
		{
			if (IsDirty() && source != null)
			{
				this.DetachSource();
				
				source.Active = this.Active;
				source.Dirty = this.Dirty;
				source.IsSelected = this.IsSelected;
				source.IsLocked = this.IsLocked;
				
				source.Index = this.Index;
				source.Position = this.Position;
				
				this.AttachSource();
				
				this.SetDirty(false);
			}
		}
		
		/// <summary>
		/// BeginUpdate raises updateCount, so the setters' MarkDirty calls do nothing while values
		/// are restored; change events still fire. Without a source the edited values stay and only
		/// the flag is cleared.
		/// </summary>
		public void Revert()
		{
			if (IsDirty())
			{
				this.BeginUpdate();
				
				if (source != null)
				{
					this.Active = source.Active;
					this.Dirty = source.Dirty;
					this.IsSelected = source.IsSelected;
					this.IsLocked = source.IsLocked;
					
					this.Index = source.Index;
					this.Position = source.Position;
				}

				this.EndUpdate();
				
				this.SetDirty(false);
			}
		}

		/// <summary>
		/// Copies the source's new value only when there are no local edits, inside an update block
		/// so the node stays clean. With pending edits it throws InvalidOperationException rather
		/// than overwrite them. The handlers below follow the same rule.
		/// </summary>
		private void OnSourceActiveChanged(object sender, ElementEventArgs e)
		{
			if (! IsDirty())
			{
				this.BeginUpdate();
				this.Active = e.GetElement().Active;
				this.EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}
		
		private void OnSourceDirtyChanged(object sender, ElementEventArgs e)
		{
			if (! IsDirty())
			{
				this.BeginUpdate();
				this.Dirty = e.GetElement().Dirty;
				this.EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}
		
		private void OnSourceSelectedChanged(object sender, ElementEventArgs e)
		{
			if (! IsDirty())
			{
				this.BeginUpdate();
				this.IsSelected = e.GetElement().IsSelected;
				this.EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}
		
		private void OnSourceLockedChanged(object sender, ElementEventArgs e)
		{
			if (! IsDirty())
			{
				this.BeginUpdate();
				this.IsLocked = e.GetElement().IsLocked;
				this.EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Position takes the new value from the event args rather than reading it from the
		/// element.
		/// </summary>
		private void OnSourcePositionChanged(object sender, DataChangedEventArgs e)
		{
			if (! IsDirty())
			{
				this.BeginUpdate();
				this.Position = e.GetNewValue();
				this.EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		public bool IsDirty() { return isDirty; }
		
		/// <summary>
		/// True outside any BeginUpdate/EndUpdate block.
		/// </summary>
		protected bool IsIdle() { return updateCount == 0; }
		
		/// <summary>
		/// Only a real change calls OnUnbound, so repeated MarkDirty calls notify once.
		/// </summary>
		protected void SetDirty(bool value)
		{
			if (isDirty != value)
			{
				isDirty = value;
				this.OnUnbound();
			}
		}
		
		/// <summary>
		/// Any nonzero count suppresses marking. Example: after one BeginUpdate the count is 1, and
		/// a setter change leaves the flag as it was.
		/// </summary>
		protected void MarkDirty()
		{
			if (updateCount == 0)
			{
				this.SetDirty(true);
			}
		}
		
		/// <summary>
		/// Must be paired with BeginUpdate; the count has no lower bound here.
		/// </summary>
		protected void EndUpdate()
		{
			--updateCount;
		}
		
		protected void BeginUpdate()
		{
			++updateCount;
		}
	}
	
}
