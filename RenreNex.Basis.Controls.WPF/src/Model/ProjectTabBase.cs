/*
 * Provides an abstract WPF TabItem base for project tabs: subclasses supply every state flag, the
 * title, zoom, presenter and operations such as Open, Save, Compile and Run, while the base keeps
 * the event plumbing. Each of the many events lives in a private delegate field. Public Add/Remove
 * methods change these fields through a lock-free compare-exchange loop, and protected virtual On*
 * methods invoke them with this tab as sender. The base never calls its own On* methods, so a
 * subclass must raise each event itself. The constructor makes the tab its own host and puts
 * itself in Tag, and a private flag tracks initialization.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using App.Tree;
using Bindings;
using RenreNex.UI.Projects;

namespace Model
{
    public abstract class ProjectTabBase : TabItem, IDisposable
    {
	    /// <summary>
	    /// Set once in the constructor to this same object and never reassigned, so HostTab()
	    /// always returns the tab itself.
	    /// </summary>
	    private TabItem hostTab;
	    /// <summary>
	    /// Each event field holds the combined multicast delegate of its subscribers, or null when
	    /// none are attached. Only the matching Add/Remove pair writes a field, and only the
	    /// matching On* method reads it.
	    /// </summary>
	    private EventHandler loaded;
	    private EventHandler unloaded;
	    private EventHandler saved;
	    private EventHandler closing;
	    private EventHandler closed;
	    private EventHandler opened;
	    private EventHandler modified;
	    private EventHandler renamed;
	    private EventHandler selected;
	    private EventHandler deselected;
	    private EventHandler activated;
	    private EventHandler deactivated;
	    private EventHandler focused;
	    private EventHandler blurred;
	    private EventHandler compiled;
	    private EventHandler running;
	    private EventHandler stopped;
	    private EventHandler zoomChanged;
	    private EventHandler resized;
	    private EventHandler moved;
	    private EventHandler expanded;
	    /// <summary>
	    /// Unlike the other event fields, this one is typed ItemChangedHandler, so it has its own
	    /// Add/Remove pair and is raised with ProjectPopupEventArgs instead of EventArgs.
	    /// </summary>
	    private ItemChangedHandler projectChanged;
	    private EventHandler collapsed;
	    private EventHandler refreshed;
	    /// <summary>
	    /// Starts false and changes only through SetInitialized; the inherited WPF initialization
	    /// state is never consulted or updated.
	    /// </summary>
	    private bool initialized;

	    /// <summary>
	    /// The base class never reads these abstract flags, so what each one means, and how
	    /// IsModified, IsDirty and IsSaved relate to each other, is decided entirely by subclasses.
	    /// </summary>
	    public abstract bool IsModified { get; }

	    public abstract bool IsReadOnly { get; }

	    public abstract bool IsVisibleInTree { get; }

	    public abstract bool CanClose { get; }

	    public abstract bool CanSave { get; }

	    public abstract bool CanUndo { get; }

	    public abstract bool CanRedo { get; }

	    public abstract bool IsDirty { get; }

	    public abstract bool IsLocked { get; }

	    public abstract bool IsSaved { get; }

	    /// <summary>
	    /// Declared with new because TabItem, through FrameworkElement, already has an IsLoaded
	    /// property. Code that sees this object only as a FrameworkElement reaches WPF's property,
	    /// not this one.
	    /// </summary>
	    public new abstract bool IsLoaded { get; }

	    public abstract bool IsPinned { get; }

	    public abstract bool IsExpanded { get; }

	    public abstract bool IsFocusable { get; }

	    public abstract string Title { get; }

	    public abstract string Status { get; }

	    /// <summary>
	    /// Setting Zoom raises nothing by itself; a subclass that wants zoomChanged subscribers
	    /// notified has to call OnZoomChanged from its setter or from ApplyZoom.
	    /// </summary>
	    public abstract double Zoom { get; set; }

	    public abstract void ApplyZoom(double zoom);

	    /// <summary>
	    /// Hides TabItem's Content property. WPF bindings and XAML still use the inherited
	    /// property, not this one.
	    /// </summary>
	    public new abstract object Content { get; }

	    /// <summary>
	    /// Hides FrameworkElement's DataContext property. Bindings still resolve through the
	    /// inherited property, so this property's value does not reach them unless a subclass also
	    /// assigns the property.
	    /// </summary>
	    public new abstract object DataContext { get; }

	    /// <summary>
	    /// Subclasses return the element that displays the tab's contents; the base neither stores
	    /// it nor assigns it to the inherited Content.
	    /// </summary>
	    public abstract UIElement Presenter { get; }

	    public abstract bool IsActive { get; }

	    /// <summary>
	    /// Paired with IsActive. The base does not raise activated or deactivated here, so
	    /// subclasses decide whether SetActive fires those events.
	    /// </summary>
	    public abstract void SetActive(bool active);

	    public abstract void Refresh();

	    public abstract void Reload();

	    /// <summary>
	    /// Open, Close, Save and Export each receive a ProjectForm from the caller. The base adds
	    /// no checks around them, for example against CanSave or CanClose.
	    /// </summary>
	    public abstract void Open(ProjectForm form);

	    public abstract void Close(ProjectForm form);

	    public abstract void Save(ProjectForm form);

	    public abstract void Export(ProjectForm form);

	    public abstract void Validate();

	    public abstract void Compile();

	    public abstract void Run();

	    public abstract void MoveTo(Point location);

	    public abstract void Select();

	    public abstract void Deselect();

	    /// <summary>
	    /// A separate abstract method; it does not hide or override the Focus method inherited from
	    /// UIElement, so calling Focus() still runs WPF's focus logic.
	    /// </summary>
	    public abstract void Focus2();

	    public abstract void Blur();

	    /// <summary>
	    /// Each subclass builds and returns its own Subject; the base keeps no reference to the
	    /// result.
	    /// </summary>
	    public abstract Subject CreateView();

	    public TabItem HostTab()
	    {
		    return hostTab;
	    }

	    /// <summary>
	    /// Storing this in Tag lets code that holds the tab only as a TabItem cast Tag back to
	    /// ProjectTabBase. Replacing Tag elsewhere would break that lookup, but HostTab() would
	    /// keep working because it reads the field.
	    /// </summary>
	    public ProjectTabBase()
	    {
		    hostTab = this;
		    hostTab.Tag = this;
	    }

	    /// <summary>
	    /// Lock-free subscribe: read the field, build a new combined delegate, and publish it only
	    /// if the field still holds the delegate that was read. CompareExchange returns the field's
	    /// value before the call, so any difference means another thread wrote first, and the loop
	    /// retries with that newer value. Example: the field holds A, thread 1 adds B while thread
	    /// 2 adds C, and thread 2 wins with A+C. Thread 1's exchange then returns A+C instead of A,
	    /// so it retries and stores A+C+B. Neither addition is lost. Combining with a null handler
	    /// leaves the list unchanged.
	    /// </summary>
	    public void AddLoaded(EventHandler handler)
	    {
		    EventHandler current = loaded;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref loaded, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Same retry loop as AddLoaded, with Delegate.Remove in place of Combine. Remove drops the
	    /// last occurrence of the handler, so removing A from A+B+A leaves A+B. A handler that is
	    /// not subscribed leaves the list as it was, and removing the only handler stores null,
	    /// which makes OnLoaded skip the call.
	    /// </summary>
	    public void RemoveLoaded(EventHandler handler)
	    {
		    EventHandler current = loaded;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref loaded, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// The unloaded field uses the same compare-exchange pattern; the loop ends only when the
	    /// exchange succeeds against the exact delegate that was read.
	    /// </summary>
	    public void AddUnloaded(EventHandler handler)
	    {
		    EventHandler current = unloaded;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref unloaded, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveUnloaded(EventHandler handler)
	    {
		    EventHandler current = unloaded;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref unloaded, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Subscribing to saved follows the AddLoaded pattern; adding the same handler twice
	    /// subscribes it twice, so it runs twice per raise.
	    /// </summary>
	    public void AddSaved(EventHandler handler)
	    {
		    EventHandler current = saved;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref saved, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveSaved(EventHandler handler)
	    {
		    EventHandler current = saved;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref saved, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Like the other event fields, closing is only a notification; its handlers receive plain
	    /// EventArgs and return nothing, so they cannot veto a close.
	    /// </summary>
	    public void AddClosing(EventHandler handler)
	    {
		    EventHandler current = closing;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref closing, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveClosing(EventHandler handler)
	    {
		    EventHandler current = closing;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref closing, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddClosed(EventHandler handler)
	    {
		    EventHandler current = closed;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref closed, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveClosed(EventHandler handler)
	    {
		    EventHandler current = closed;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref closed, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddOpened(EventHandler handler)
	    {
		    EventHandler current = opened;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref opened, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveOpened(EventHandler handler)
	    {
		    EventHandler current = opened;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref opened, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Same loop as AddLoaded. ReferenceEquals is used because delegates override equality, and
	    /// the retry must detect whether the exact stored object changed, not whether an equal list
	    /// was swapped in.
	    /// </summary>
	    public void AddModified(EventHandler handler)
	    {
		    EventHandler current = modified;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref modified, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveModified(EventHandler handler)
	    {
		    EventHandler current = modified;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref modified, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddRenamed(EventHandler handler)
	    {
		    EventHandler current = renamed;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref renamed, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveRenamed(EventHandler handler)
	    {
		    EventHandler current = renamed;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref renamed, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddSelected(EventHandler handler)
	    {
		    EventHandler current = selected;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref selected, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveSelected(EventHandler handler)
	    {
		    EventHandler current = selected;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref selected, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddDeselected(EventHandler handler)
	    {
		    EventHandler current = deselected;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref deselected, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveDeselected(EventHandler handler)
	    {
		    EventHandler current = deselected;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref deselected, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// The activated field is written only here and in RemoveActivated; the base never raises
	    /// it from SetActive.
	    /// </summary>
	    public void AddActivated(EventHandler handler)
	    {
		    EventHandler current = activated;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref activated, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveActivated(EventHandler handler)
	    {
		    EventHandler current = activated;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref activated, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddDeactivated(EventHandler handler)
	    {
		    EventHandler current = deactivated;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref deactivated, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveDeactivated(EventHandler handler)
	    {
		    EventHandler current = deactivated;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref deactivated, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddFocused(EventHandler handler)
	    {
		    EventHandler current = focused;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref focused, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveFocused(EventHandler handler)
	    {
		    EventHandler current = focused;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref focused, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddBlurred(EventHandler handler)
	    {
		    EventHandler current = blurred;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref blurred, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveBlurred(EventHandler handler)
	    {
		    EventHandler current = blurred;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref blurred, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Same compare-exchange pattern as AddLoaded for compiled; Compile() in this class does
	    /// not raise it on its own.
	    /// </summary>
	    public void AddCompiled(EventHandler handler)
	    {
		    EventHandler current = compiled;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref compiled, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveCompiled(EventHandler handler)
	    {
		    EventHandler current = compiled;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref compiled, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddRunning(EventHandler handler)
	    {
		    EventHandler current = running;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref running, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveRunning(EventHandler handler)
	    {
		    EventHandler current = running;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref running, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddStopped(EventHandler handler)
	    {
		    EventHandler current = stopped;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref stopped, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveStopped(EventHandler handler)
	    {
		    EventHandler current = stopped;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref stopped, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// zoomChanged subscribers are notified only when a subclass calls OnZoomChanged.
	    /// </summary>
	    public void AddZoomChanged(EventHandler handler)
	    {
		    EventHandler current = zoomChanged;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref zoomChanged, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveZoomChanged(EventHandler handler)
	    {
		    EventHandler current = zoomChanged;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref zoomChanged, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// The resized field is handled by the same retry loop; the base does not connect it to
	    /// WPF's SizeChanged event.
	    /// </summary>
	    public void AddResized(EventHandler handler)
	    {
		    EventHandler current = resized;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref resized, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveResized(EventHandler handler)
	    {
		    EventHandler current = resized;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref resized, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// moved is maintained by the same loop; the base does not raise it from MoveTo.
	    /// </summary>
	    public void AddMoved(EventHandler handler)
	    {
		    EventHandler current = moved;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref moved, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveMoved(EventHandler handler)
	    {
		    EventHandler current = moved;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref moved, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddExpanded(EventHandler handler)
	    {
		    EventHandler current = expanded;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref expanded, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveExpanded(EventHandler handler)
	    {
		    EventHandler current = expanded;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref expanded, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Same algorithm as AddLoaded, but the result of Delegate.Combine is cast to
	    /// ItemChangedHandler, since Combine returns the base Delegate type.
	    /// </summary>
	    public void AddProjectChanged(ItemChangedHandler handler)
	    {
		    ItemChangedHandler current = projectChanged;
		    ItemChangedHandler expected;
		    do
		    {
			    expected = current;
			    ItemChangedHandler value = (ItemChangedHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref projectChanged, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Removal mirrors RemoveLoaded; the cast to ItemChangedHandler also handles null, which is
	    /// what Remove returns once the last handler is gone.
	    /// </summary>
	    public void RemoveProjectChanged(ItemChangedHandler handler)
	    {
		    ItemChangedHandler current = projectChanged;
		    ItemChangedHandler expected;
		    do
		    {
			    expected = current;
			    ItemChangedHandler value = (ItemChangedHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref projectChanged, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void AddCollapsed(EventHandler handler)
	    {
		    EventHandler current = collapsed;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref collapsed, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveCollapsed(EventHandler handler)
	    {
		    EventHandler current = collapsed;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref collapsed, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Refresh() and Reload() do not raise refreshed; a subclass must call OnRefreshed itself.
	    /// </summary>
	    public void AddRefreshed(EventHandler handler)
	    {
		    EventHandler current = refreshed;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			    current = Interlocked.CompareExchange(ref refreshed, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    public void RemoveRefreshed(EventHandler handler)
	    {
		    EventHandler current = refreshed;
		    EventHandler expected;
		    do
		    {
			    expected = current;
			    EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			    current = Interlocked.CompareExchange(ref refreshed, value, expected);
		    }
		    while (!ReferenceEquals(current, expected));
	    }

	    /// <summary>
	    /// Handlers run synchronously on the calling thread, in the order they were added, with
	    /// this tab as sender. If a handler throws, the exception reaches the caller and the
	    /// handlers after it do not run. Overrides that skip the base call stop the event from
	    /// being raised.
	    /// </summary>
	    protected virtual void OnLoaded(EventArgs e)
	    {
		    if (loaded != null)
		    {
			    loaded(this, e);
		    }
	    }

	    /// <summary>
	    /// Raises unloaded the same way as OnLoaded; the null check means a tab with no subscribers
	    /// does nothing.
	    /// </summary>
	    protected virtual void OnUnloaded(EventArgs e)
	    {
		    if (unloaded != null)
		    {
			    unloaded(this, e);
		    }
	    }

	    protected virtual void OnSaved(EventArgs e)
	    {
		    if (saved != null)
		    {
			    saved(this, e);
		    }
	    }

	    /// <summary>
	    /// Subclasses choose when to call this relative to Close; the base imposes no order between
	    /// closing and closed.
	    /// </summary>
	    protected virtual void OnClosing(EventArgs e)
	    {
		    if (closing != null)
		    {
			    closing(this, e);
		    }
	    }

	    protected virtual void OnClosed(EventArgs e)
	    {
		    if (closed != null)
		    {
			    closed(this, e);
		    }
	    }

	    protected virtual void OnOpened(EventArgs e)
	    {
		    if (opened != null)
		    {
			    opened(this, e);
		    }
	    }

	    protected virtual void OnModified(EventArgs e)
	    {
		    if (modified != null)
		    {
			    modified(this, e);
		    }
	    }

	    protected virtual void OnRenamed(EventArgs e)
	    {
		    if (renamed != null)
		    {
			    renamed(this, e);
		    }
	    }

	    protected virtual void OnSelected(EventArgs e)
	    {
		    if (selected != null)
		    {
			    selected(this, e);
		    }
	    }

	    protected virtual void OnDeselected(EventArgs e)
	    {
		    if (deselected != null)
		    {
			    deselected(this, e);
		    }
	    }

	    /// <summary>
	    /// Subclasses typically pair this with OnDeactivated around SetActive, but the base
	    /// enforces no pairing.
	    /// </summary>
	    protected virtual void OnActivated(EventArgs e)
	    {
		    if (activated != null)
		    {
			    activated(this, e);
		    }
	    }

	    protected virtual void OnDeactivated(EventArgs e)
	    {
		    if (deactivated != null)
		    {
			    deactivated(this, e);
		    }
	    }

	    protected virtual void OnFocused(EventArgs e)
	    {
		    if (focused != null)
		    {
			    focused(this, e);
		    }
	    }

	    protected virtual void OnBlurred(EventArgs e)
	    {
		    if (blurred != null)
		    {
			    blurred(this, e);
		    }
	    }

	    protected virtual void OnCompiled(EventArgs e)
	    {
		    if (compiled != null)
		    {
			    compiled(this, e);
		    }
	    }

	    protected virtual void OnRunning(EventArgs e)
	    {
		    if (running != null)
		    {
			    running(this, e);
		    }
	    }

	    protected virtual void OnStopped(EventArgs e)
	    {
		    if (stopped != null)
		    {
			    stopped(this, e);
		    }
	    }

	    /// <summary>
	    /// Passes the EventArgs given by the caller; the new zoom value is not included, so
	    /// handlers have to read Zoom from the sender.
	    /// </summary>
	    protected virtual void OnZoomChanged(EventArgs e)
	    {
		    if (zoomChanged != null)
		    {
			    zoomChanged(this, e);
		    }
	    }

	    protected virtual void OnResized(EventArgs e)
	    {
		    if (resized != null)
		    {
			    resized(this, e);
		    }
	    }

	    protected virtual void OnMoved(EventArgs e)
	    {
		    if (moved != null)
		    {
			    moved(this, e);
		    }
	    }

	    protected virtual void OnExpanded(EventArgs e)
	    {
		    if (expanded != null)
		    {
			    expanded(this, e);
		    }
	    }

	    /// <summary>
	    /// Takes ProjectPopupEventArgs and hands them to ItemChangedHandler subscribers with this
	    /// tab as sender.
	    /// </summary>
	    protected virtual void OnProjectChanged(ProjectPopupEventArgs e)
	    {
		    if (projectChanged != null)
		    {
			    projectChanged(this, e);
		    }
	    }

	    protected virtual void OnCollapsed(EventArgs e)
	    {
		    if (collapsed != null)
		    {
			    collapsed(this, e);
		    }
	    }

	    /// <summary>
	    /// The last of the On* raisers; like the others, it does nothing when refreshed is null.
	    /// </summary>
	    protected virtual void OnRefreshed(EventArgs e)
	    {
		    if (refreshed != null)
		    {
			    refreshed(this, e);
		    }
	    }

	    /// <summary>
	    /// Empty by default. It does not clear the event fields or detach subscribers, so a
	    /// subclass that holds resources or needs subscribers released must override it.
	    /// </summary>
	    public virtual void Dispose()
	    {
	    }

	    /// <summary>
	    /// A method marked new that hides FrameworkElement's IsInitialized property within this
	    /// assembly. It returns the private flag, while WPF and code outside the assembly still
	    /// read the inherited property.
	    /// </summary>
	    internal new bool IsInitialized()
	    {
		    return initialized;
	    }

	    /// <summary>
	    /// The only writer of the flag. Nothing in this class calls it, so IsInitialized() returns
	    /// false until some code in the same assembly sets it.
	    /// </summary>
	    internal void SetInitialized(bool value)
	    {
		    initialized = value;
	    }
    }
}
