#define TRACE

using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text;
using System.Threading;
using App.Blocks;
using App.Expressions;
using CodeDomAdapters;
using Core;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

#nullable disable

namespace ModelGraph;

using Domain = App.Expressions.Domain;

/// <summary>Represents a unit of the model graph connected to its inputs, outputs, children and activations.</summary>
public abstract class DataUnit : CountOptions<DataUnit>, IComparable, IComparable<DataUnit>
{
    /// <summary>
    /// A state value outside the walk states 0 to 3 and the end state -1. ResumeSort and
    /// ResumeVisit set it after switching to a nested unit, so that their do-while loop runs once
    /// more for that unit.
    /// </summary>
    private const int ResumeAgain = 777;

    /// <summary>
    /// Shared counter that hands out ids in construction order; CompareTo orders units by these
    /// ids.
    /// </summary>
    private static long nextId = 1L;

    private long id;
    /// <summary>
    /// Created on the first read of Properties, so a unit that never uses custom properties keeps
    /// this null.
    /// </summary>
    private IDictionary properties;
    /// <summary>
    /// Every setter that changes state wraps its work between scope.DecrementDepth and
    /// scope.MarkClosed, as do the activation transitions. Dispose sets it to null.
    /// </summary>
    protected ModelingSystem scope;
    protected Domain unitKey;
    protected ChangeArgs context;
    /// <summary>
    /// Derived generator: ApplyValue builds it from initialValue with Prepend, and an init unit's
    /// value is appended to its owner's value. Null means no value, and Refresh then gives the unit
    /// no key.
    /// </summary>
    private CodeGenerator value;
    /// <summary>
    /// The generator last passed to ApplyValue, compared by reference so that passing the same one
    /// again does nothing. For an init unit it is reset to null and rebuilt lazily by
    /// GetInitialValue.
    /// </summary>
    private CodeGenerator initialValue;
    /// <summary>
    /// Handle made from value by ApplyValue and SyncInit. It stays null when there is no value or
    /// when the context has a source.
    /// </summary>
    private DynamicValue frame;
    /// <summary>
    /// Null until Prepare runs. On an owner it points to the companion init unit, and on the init
    /// unit it points to the init unit itself, which is how IsInitUnit and IsInitOwned tell the two
    /// apart.
    /// </summary>
    private DataUnit initUnit;
    /// <summary>
    /// Set only on an init unit, to the unit that created it. GetInitOwner returns the unit itself
    /// when this is unset.
    /// </summary>
    private DataUnit initOwner;
    private Status category;
    /// <summary>
    /// Above zero only while this class edits the unit's inputs or children. InputSet, OutputSet
    /// and ChildSet throw when it is zero, and it is a counter so that nested unlocked edits work.
    /// </summary>
    private int unlockCount;
    /// <summary>
    /// Sort, Unsort and Invalidate act only on units whose priority is Normal. GetInitUnit, Bump
    /// and DeactivationHandler raise it by one only for a short time.
    /// </summary>
    private Priority priority;
    private bool enabled;
    /// <summary>
    /// Set by Finish. Dispose throws unless it is set.
    /// </summary>
    private bool finished;
    /// <summary>
    /// Set by MarkPersistent during Unsort. While it is set, ReleaseActivation keeps released units
    /// in the activation set.
    /// </summary>
    private bool persistent;
    /// <summary>
    /// Set by Start and cleared by Dispose. IsFlagged reports it, and DeactivationHandler acts only
    /// on units where it is set.
    /// </summary>
    private bool started;
    private InputSet inputs;
    private OutputSet outputs;
    private ChildSet children;
    private ActivationSet activations;
    /// <summary>
    /// Style to apply at the next ApplyStyle. Refresh of a unit with no inputs recomputes a Primary
    /// value from the unit's value. An Option1 style is never applied and makes the unit give up
    /// its key. CommitLink sets Secondary when the key fits the unit neither before nor after.
    /// </summary>
    private Marker pendingStyle;
    private Marker style;
    /// <summary>
    /// The input link whose source supplies currentKey, or null when the current key is the unit's
    /// own or when there is no key.
    /// </summary>
    private InputLink currentLink;
    /// <summary>
    /// The input link the committed key was inherited from. When this is null and committedKey is
    /// not, the key was acquired from unitKey: it must be returned with ReleaseKey, while an
    /// inherited key is only announced with OnKeyReleased.
    /// </summary>
    private InputLink committedLink;
    /// <summary>
    /// Sentinel of the ring of incoming links, threaded through NextInput and PreviousInput. Its
    /// NextOutput is not part of any ring and serves as a mark: it is non-null while Sort or
    /// Invalidate has marked the unit, or while DetectCycle has visited it.
    /// </summary>
    private InputLink inputHead;
    /// <summary>
    /// Sentinel of the ring of outgoing links, threaded through NextOutput. Its spare NextInput is
    /// a second mark: Sort sets it and Invalidate clears it. A unit with only the inputHead mark
    /// has therefore been invalidated, and a unit with both marks is sorted and valid.
    /// </summary>
    private InputLink outputHead;
    /// <summary>
    /// Set when ReachableEnumerator rewrites the marks on this unit's input links. RestoreAll and
    /// RestoreLink put the tie marks back before the next refresh.
    /// </summary>
    private bool reachableDirty;
    /// <summary>
    /// Number of input links marked Selected or Checked, that is, inputs counted as resolved. A
    /// unit may commit a key only when this equals inputCount.
    /// </summary>
    private int resolvedCount;
    /// <summary>
    /// The latest key under IsBefore among the resolved inputs, or the unit's own new key.
    /// CommitLink copies it to committedKey.
    /// </summary>
    private ComponentBase currentKey;
    /// <summary>
    /// The key the unit has accepted and passes on in Propagate. Only a unit with a committed key
    /// feeds keys downstream; ResetKey, DetachLink and CommitLink change or remove it.
    /// </summary>
    private ComponentBase committedKey;
    /// <summary>
    /// These counts are kept next to the rings so that Count needs no walk. InputSet and OutputSet
    /// compare them to decide which ring to search.
    /// </summary>
    private int inputCount;
    private int outputCount;
    private int childCount;
    private int activationCount;
    /// <summary>
    /// Sentinel of the child ring. The first ChildSet.Add creates it and it is kept afterwards; its
    /// Parent and Child are both this unit.
    /// </summary>
    private ChildLink childHead;
    /// <summary>
    /// This unit's node in its parent's child ring, or null when the unit has no parent.
    /// </summary>
    private ChildLink parentLink;
    /// <summary>
    /// Return point for Sort, Unsort, Propagate, DetectCycle, ClearCycle, Detach and RestoreAll:
    /// the link that led into this unit. After this unit's part of the walk is done, the walk goes
    /// on along the previous unit's ring from this link.
    /// </summary>
    private InputLink resumeLink;
    /// <summary>
    /// Return point for Invalidate and the Prepare passes. It is separate from resumeLink so that
    /// an Invalidate running inside Sort does not overwrite Sort's return path.
    /// </summary>
    private InputLink visitLink;
    private ChildLink resumeChild;
    private ChildLink visitChild;
    /// <summary>
    /// Sentinel of this unit's activation ring, created by the first attach. Its Unit is null.
    /// </summary>
    private ActivationLink activationHead;
    /// <summary>
    /// This unit's node in its owner's activation ring. While it is set, SetValue throws and the
    /// owner's ActivationSet supplies the value.
    /// </summary>
    private ActivationLink ownActivation;
    /// <summary>
    /// Starts null and is assigned only from the result of EventHelper.AddHandler.
    /// </summary>
    private IDictionary events;
    /// <summary>
    /// Updated without locks by the compare-exchange loops below. RaiseDisposed invokes it.
    /// </summary>
    private TermAction changedHandler;
    private TermAssignHandler valueCallback;

    #region Properties

    /// <summary>Get the name of the unit.</summary>
    public abstract string Name();

    /// <summary>Build the text representation of the unit.</summary>
    public abstract StringBuilder ToText();

    /// <summary>Create a new unit within the specified context.</summary>
    protected DataUnit(ChangeArgs context)
    {
        // Ids are handed out in construction order, which is the order CompareTo uses.
        id = nextId++;
        properties = null;
        scope = context.GetScope();
        unitKey = context.GetRoot();
        this.context = context;
        value = null;
        initialValue = null;
        frame = null;
        initUnit = null;
        initOwner = null;
        category = Status.Value3;
        unlockCount = 0;
        priority = Priority.Normal;
        enabled = true;
        finished = false;
        persistent = false;
        started = false;
        // The three sets only wrap this unit; the links themselves live in the rings whose
        // sentinels are built below.
        inputs = new InputSet(this);
        outputs = new OutputSet(this);
        children = new ChildSet(this);
        // Stays null until GetActivations is called, and HasActivations tests for that.
        activations = null;
        pendingStyle = Marker.Primary;
        style = Marker.Primary;
        inputHead = new InputLink();
        outputHead = new InputLink();
        reachableDirty = false;
        resolvedCount = 0;
        currentLink = null;
        currentKey = null;
        inputCount = 0;
        outputCount = 0;
        childCount = 0;
        activationCount = 0;
        childHead = null;
        parentLink = null;
        resumeLink = null;
        visitLink = null;
        resumeChild = null;
        visitChild = null;
        // Each sentinel is its own neighbour on the ring it heads, which makes an empty ring. Its
        // other pair of pointers starts null, and the ordering code reads null as not marked.
        inputHead.Source = this;
        inputHead.Target = this;
        inputHead.NextInput = inputHead;
        inputHead.NextOutput = null;
        inputHead.PreviousInput = inputHead;
        inputHead.PreviousOutput = null;
        outputHead.Source = this;
        outputHead.Target = this;
        outputHead.NextInput = null;
        outputHead.NextOutput = outputHead;
        outputHead.PreviousInput = null;
        outputHead.PreviousOutput = outputHead;
        activationHead = null;
        ownActivation = null;
    }

    /// <summary>Get the unique identifier.</summary>
    public long GetId()
    {
        return id;
    }

    public int CompareTo(DataUnit unit)
    {
        // Orders units by creation id. A null argument throws, because unit.id is read.
        return id.CompareTo(unit.id);
    }

    int IComparable.CompareTo(object obj)
    {
        // An object that is not a DataUnit throws InvalidCastException.
        return id.CompareTo(((DataUnit)obj).id);
    }

    /// <summary>Get the custom properties of the unit.</summary>
    public IDictionary Properties
    {
        get
        {
            // Created lazily; HybridDictionary suits the few entries a unit usually has.
            if (properties == null)
            {
                properties = new HybridDictionary();
            }
            return properties;
        }
    }

    public virtual string Describe()
    {
        return ToString();
    }

    public virtual string Label()
    {
        return ToString();
    }

    public override string ToString()
    {
        return this.ToText().ToString();
    }

    public virtual object Evaluate(object arg)
    {
        // Returns null unless a subclass overrides it.
        return null;
    }

    public ModelingSystem GetScope()
    {
        return scope;
    }

    public ChangeArgs GetContext()
    {
        return context;
    }

    public Domain GetUnitKey()
    {
        return unitKey;
    }

    public DynamicValue GetFrame()
    {
        return frame;
    }

    public Marker GetStyle()
    {
        return style;
    }

    public ComponentBase GetCurrentKey()
    {
        return currentKey;
    }

    /// <summary>Get the units connected to the input of this unit.</summary>
    public IMutableSet GetInputs()
    {
        return inputs;
    }

    /// <summary>Get the units connected to the output of this unit.</summary>
    public IMutableSet GetOutputs()
    {
        return outputs;
    }

    /// <summary>Get the child units.</summary>
    public IMutableSet GetChildren()
    {
        return children;
    }

    /// <summary>Get the parent unit if defined, or null otherwise.</summary>
    public DataUnit GetParent()
    {
        // A unit with no parent node, including a detached one, reports null.
        if (parentLink != null)
        {
            return parentLink.Parent;
        }
        return null;
    }

    /// <summary>Set the parent unit. The parent unit will contain this unit among its children.</summary>
    public void SetParent(DataUnit parent)
    {
        // A unit with no parent is added directly. Otherwise it is first removed from its old
        // parent, because ChildSet.Add throws for a unit whose parent is already another unit.
        // Passing the current parent does nothing, and passing null only detaches. Both calls
        // throw while the parent's unlockCount is zero.
        if (parentLink == null)
        {
            if (parent != null)
            {
                parent.GetChildren().Add(this);
                return;
            }
        }
        else if (parentLink.Parent != parent)
        {
            if (parentLink.Parent != null)
            {
                parentLink.Parent.GetChildren().Remove(this);
            }
            if (parent != null)
            {
                parent.GetChildren().Add(this);
            }
        }
    }

    public IKeyedCollection GetActivations()
    {
        // Created on first request, so units that never activate anything keep no set.
        if (activations == null)
        {
            activations = new ActivationSet(this);
        }
        return activations;
    }

    public bool HasActivations()
    {
        return activations != null;
    }

    public DataUnit GetOwnActivation()
    {
        // Reports the unit that owns this unit's activation node, not the node itself.
        if (ownActivation != null)
        {
            return ownActivation.Owner;
        }
        return null;
    }

    public CodeGenerator GetValue()
    {
        return value;
    }

    public CodeGenerator GetInitialValue()
    {
        // An init unit holds no initialValue after ApplyValue or BindInit. On first read it wraps
        // its owner's initialValue in a ConstraintGenerator and caches it. The owner must also be
        // its parent and still point to this init unit; CreateInit arranges this by adding the
        // init unit as a child.
        if (initUnit == this && initialValue == null)
        {
            DataUnit parent = this.GetParent();
            if (parent != null && parent.initUnit == this && parent.initialValue != null)
            {
                initialValue = new ConstraintGenerator(parent.initialValue);
            }
        }
        return initialValue;
    }

    public void SetValue(CodeGenerator source)
    {
        // An init unit gets its value from its owner's ApplyValue or BindInit, and an activation
        // unit gets it from its owner's ActivationSet, so direct setting is refused for both.
        if (initUnit == this)
        {
            throw new InvalidOperationException();
        }
        if (ownActivation != null)
        {
            throw new InvalidOperationException();
        }
        this.ApplyValue(source);
    }

    private void ApplyValue(CodeGenerator source)
    {
        // Does nothing when the same generator is passed again. The comparison is with
        // initialValue, the generator as given, not with the derived value.
        if (initialValue != source)
        {
            scope.DecrementDepth();
            // cleared: the value is being removed. noFrame: no frame handle is built, which
            // happens without a value or when the context has a source. noInputs: no inputs are
            // copied, which happens without a value or without a context source.
            bool cleared = source == null;
            bool noFrame = source == null || context.GetSource() != null;
            bool noInputs = source == null || context.GetSource() == null;
            // The inputs are replaced within one unlocked window. The old links are cleared and
            // the source's inputs added, so the unit's incoming links follow the context source.
            this.OnValueChanging();
            unlockCount++;
            inputs.Clear();
            // Reset so that Refresh of a unit with no inputs takes the style from the new value.
            pendingStyle = Marker.Primary;
            initialValue = source;
            // Cleared before Prepend runs, so if Prepend throws the unit is left with no value
            // instead of the old one.
            value = null;
            value = cleared ? null : source.Prepend(this);
            // AddRange ignores null, so a cleared value or a missing context source leaves the
            // unit with no inputs.
            inputs.AddRange(noInputs ? null : context.GetSource().GetInputs());
            unlockCount--;
            // An owner with an init unit also takes the init unit as an extra input, and rebuilds
            // the init unit's value by appending to its own value. This unit's Changed event is
            // raised only after the init unit has been rebuilt as well.
            if (initUnit != null)
            {
                if (!cleared)
                {
                    unlockCount++;
                    inputs.Add(initUnit);
                    unlockCount--;
                }
                initUnit.OnValueChanging();
                initUnit.unlockCount++;
                initUnit.inputs.Clear();
                initUnit.pendingStyle = Marker.Primary;
                initUnit.initialValue = null;
                initUnit.value = null;
                initUnit.value = cleared ? null : value.Append(initUnit);
                initUnit.inputs.AddRange(noInputs ? null : context.GetSource().GetInputs());
                initUnit.unlockCount--;
                this.OnValueChanged();
                initUnit.OnValueChanged();
                // Refresh runs only for enabled units. A disabled unit keeps its key state until
                // SetEnabled refreshes it.
                if (enabled)
                {
                    Refresh();
                }
                if (initUnit.enabled)
                {
                    initUnit.Refresh();
                }
                // Frames are set after the refreshes. With a context source or no value, both
                // frames become null.
                this.SetFrame(noFrame ? null : value.CreateHandle());
                initUnit.SetFrame(noFrame ? null : initUnit.value.CreateHandle());
            }
            else
            {
                this.OnValueChanged();
                if (enabled)
                {
                    Refresh();
                }
                this.SetFrame(noFrame ? null : value.CreateHandle());
            }
            // Deferred and pending activations take their values from this unit through
            // ComputeValue, so they are recomputed after every value change.
            if (activations != null)
            {
                activations.RefreshValues();
            }
            scope.MarkClosed();
        }
    }

    protected virtual CodeGenerator ComputeValue(bool full)
    {
        // Activation moves to Deferred or Pending call this, and so does RefreshValues, so a unit
        // whose activations reach those states must override it.
        throw new NotSupportedException();
    }

    protected CodeGenerator ReadValue(bool full)
    {
        // Protected helper: null without a value; otherwise the value's statements, wrapped with
        // Expression.LiftReference unless full is set.
        return (CodeGenerator)(value == null ? null : full ? (object)value.GetStatements() : Expression.LiftReference(value.GetStatements()));
    }

    private void SetFrame(DynamicValue newFrame)
    {
        // Events are raised only for a real change of the reference.
        if (frame != newFrame)
        {
            this.OnFrameChanging();
            frame = newFrame;
            this.OnFrameChanged();
        }
    }

    public Status GetCategory()
    {
        return category;
    }

    public void SetCategory(Status newCategory)
    {
        // A category change is refused while the unit is enabled and has a value. CreateInit
        // therefore disables the init unit before it sets the init unit's category.
        if (category != newCategory)
        {
            if (enabled && value != null)
            {
                throw new InvalidOperationException();
            }
            this.OnCategoryChanging();
            category = newCategory;
            this.OnCategoryChanged();
        }
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool newEnabled)
    {
        if (enabled != newEnabled)
        {
            scope.DecrementDepth();
            // A unit without an init unit changes alone and refreshes only if it has a value.
            // Becoming disabled makes Refresh drop the key, and becoming enabled lets Refresh take
            // a key again.
            if (initUnit == null)
            {
                this.OnEnabledChanging();
                enabled = newEnabled;
                this.OnEnabledChanged();
                if (value != null)
                {
                    Refresh();
                }
            }
            else
            {
                // An init unit follows its owner, so changing it directly is refused. The owner's
                // change is copied to the init unit, with the events of both units paired and each
                // unit refreshed only if it has a value.
                if (initUnit == this)
                {
                    throw new InvalidOperationException();
                }
                this.OnEnabledChanging();
                initUnit.OnEnabledChanging();
                enabled = newEnabled;
                initUnit.enabled = newEnabled;
                this.OnEnabledChanged();
                initUnit.OnEnabledChanged();
                if (value != null)
                {
                    Refresh();
                }
                if (initUnit.value != null)
                {
                    initUnit.Refresh();
                }
            }
            scope.MarkClosed();
        }
    }

    public Priority GetPriority()
    {
        return priority;
    }

    public void SetPriority(Priority newPriority)
    {
        // The #define TRACE at the top of the file keeps this assertion compiled in, so setting
        // the priority of an init unit is reported.
        Trace.Assert(!(initUnit == this), "init != this");
        if (priority != newPriority)
        {
            scope.DecrementDepth();
            this.OnPriorityChanging();
            priority = newPriority;
            this.OnPriorityChanged();
            scope.MarkClosed();
        }
    }

    /// <summary>Raise and restore the priority so that the dependent units are updated.</summary>
    public void Bump()
    {
        // Raises the priority by one and lowers it again through SetPriority. Each step raises the
        // priority events and runs the scope bracket, and the unit ends at its old priority.
        Priority current = GetPriority();
        current++;
        this.SetPriority(current);
        current = GetPriority();
        current--;
        this.SetPriority(current);
    }

    public bool IsInitUnit()
    {
        return initUnit == this;
    }

    public bool IsInitOwned()
    {
        return initUnit != this && initUnit != null;
    }

    /// <summary>Get the unit computing the initial value, creating it if needed.</summary>
    public DataUnit GetInitUnit()
    {
        // Prepare runs only for the first caller. The priority is one higher only around
        // scope.MarkClosed, and the plain field is changed without events.
        if (initUnit == null)
        {
            scope.DecrementDepth();
            Prepare();
            priority++;
            scope.MarkClosed();
            priority--;
        }
        return initUnit;
    }

    public DataUnit GetInitOwner()
    {
        // A unit that is not an init unit is its own init owner.
        if (initOwner == null)
        {
            return this;
        }
        return initOwner;
    }

    protected virtual DataUnit CreateInitUnit(Domain key)
    {
        // ActivationSet uses this to make a unit for a key. The default asks the context for a
        // partial built for this unit and key, then looks up its "(value)" unit.
        return context.CreateDefaultPartial(this, key).Value().Lookup("(value)");
    }

    private Marker ComputeStyle()
    {
        // Without a value the style falls back to Primary.
        if (value != null)
        {
            return value.ToDescriptor();
        }
        return Marker.Primary;
    }

    private void ApplyStyle()
    {
        // Applies a pending style unless it is unchanged or is an Option1 style. Each direct
        // target's pendingStyle is then reset to Primary, so the change reaches them the next time
        // they are refreshed or committed.
        if (style != pendingStyle && !pendingStyle.IsOption1())
        {
            this.OnStyleChanging();
            style = pendingStyle;
            this.OnStyleChanged();
            InputLink head = outputHead;
            for (InputLink link = head.NextOutput; link != head; link = link.NextOutput)
            {
                link.Target.pendingStyle = Marker.Primary;
            }
        }
    }

    public static bool IsKeyed(DataUnit unit)
    {
        // True only when every input is resolved and a key is committed. IsUnkeyed is its exact
        // negation.
        return unit.resolvedCount == unit.inputCount && unit.committedKey != null;
    }

    public static bool IsUnkeyed(DataUnit unit)
    {
        return unit.resolvedCount != unit.inputCount || unit.committedKey == null;
    }

    public static bool HasValue(DataUnit unit)
    {
        return unit.value != null;
    }

    public static bool HasNoValue(DataUnit unit)
    {
        return unit.value == null;
    }

    public static bool IsFlagged(DataUnit unit)
    {
        // IsFlagged reports whether Start has run and Dispose has not.
        return unit.started;
    }

    /// <summary>Enumerate the units reachable from the specified unit.</summary>
    public static ITermSequence Iterate(DataUnit unit)
    {
        // The enumeration is lazy and rewrites the input-link marks of the units it passes.
        // RestoreAll repairs them at the next Refresh.
        return new ReachableUnits(unit);
    }

    public virtual void Start()
    {
        // RaiseInitialized raises the event whose key RaiseInitialized uses; subclasses may
        // override both Start and RaiseInitialized.
        started = true;
        this.RaiseInitialized();
    }

    public virtual void Dispose()
    {
        // Requires Finish to have run. Afterwards the sentinels, scope, domain and context are
        // gone, so the unit can no longer be linked, refreshed or given a value. RaiseDisposed
        // runs after the sentinels are dropped but while scope and context are still set.
        if (!finished)
        {
            throw new InvalidOperationException();
        }
        inputHead = null;
        outputHead = null;
        started = false;
        this.RaiseDisposed();
        scope = null;
        unitKey = null;
        context = null;
    }

    #endregion

    #region Events

    public void AddDisposedHandler(TermAction handler)
    {
        // The store is replaced by AddHandler's result on every registration; removal keeps the
        // same reference.
        events = EventHelper.AddHandler(events, EventHelper.EventKeyAul, handler);
    }

    public void RemoveDisposedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyAul, handler);
    }

    public void AddChangedHandler(TermAction handler)
    {
        // Adds without a lock: the handler is combined with a snapshot, the result is published
        // only if the field still holds that snapshot, and otherwise the loop retries with the
        // value another thread stored.
        TermAction current = changedHandler;
        TermAction previous;
        do
        {
            previous = current;
            TermAction combined = (TermAction)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref changedHandler, combined, previous);
        }
        while (current != (object)previous);
    }

    public void RemoveChangedHandler(TermAction handler)
    {
        // Same retry loop as AddChangedHandler. Delegate.Remove leaves the list unchanged when the
        // handler is not in it.
        TermAction current = changedHandler;
        TermAction previous;
        do
        {
            previous = current;
            TermAction reduced = (TermAction)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref changedHandler, reduced, previous);
        }
        while (current != (object)previous);
    }

    public void AddCategoryChangingHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyB, handler);
    }

    public void RemoveCategoryChangingHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyB, handler);
    }

    public void AddCategoryChangedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerB, handler);
    }

    public void RemoveCategoryChangedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerB, handler);
    }

    public void AddStyleChangingHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyC, handler);
    }

    public void RemoveStyleChangingHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyC, handler);
    }

    public void AddStyleChangedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerC, handler);
    }

    public void RemoveStyleChangedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerC, handler);
    }

    public void AddEnabledChangingHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyD, handler);
    }

    public void RemoveEnabledChangingHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyD, handler);
    }

    public void AddEnabledChangedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerD, handler);
    }

    public void RemoveEnabledChangedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerD, handler);
    }

    public void AddPriorityChangingHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyE, handler);
    }

    public void RemovePriorityChangingHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyE, handler);
    }

    public void AddPriorityChangedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerE, handler);
    }

    public void RemovePriorityChangedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerE, handler);
    }

    public void AddLinkHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyF, handler);
    }

    public void RemoveLinkHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyF, handler);
    }

    public void AddKeyRefinedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerF, handler);
    }

    public void RemoveKeyRefinedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerF, handler);
    }

    public void AddKeyReleasedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyG, handler);
    }

    public void RemoveKeyReleasedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyG, handler);
    }

    public void AddKeyCreatedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerG, handler);
    }

    public void RemoveKeyCreatedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerG, handler);
    }

    public void AddKeyFinishedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyH, handler);
    }

    public void RemoveKeyFinishedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyH, handler);
    }

    public void AddValueChangingHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerH, handler);
    }

    public void RemoveValueChangingHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerH, handler);
    }

    public void AddValueChangedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyI, handler);
    }

    public void RemoveValueChangedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyI, handler);
    }

    public void AddFrameChangingHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerI, handler);
    }

    public void RemoveFrameChangingHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerI, handler);
    }

    public void AddFrameChangedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyJ, handler);
    }

    public void RemoveFrameChangedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyJ, handler);
    }

    public void AddDirtyHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerJ, handler);
    }

    public void RemoveDirtyHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerJ, handler);
    }

    public void AddCleanHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyK, handler);
    }

    public void RemoveCleanHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyK, handler);
    }

    public void AddValueHandler(TermAssignHandler handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerK, handler);
    }

    public void RemoveValueHandler(TermAssignHandler handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerK, handler);
    }

    public void AddValueCallback(TermAssignHandler handler)
    {
        // Same compare-exchange loop as AddChangedHandler, for the list of value callbacks raised
        // by RaiseValueCallback.
        TermAssignHandler current = valueCallback;
        TermAssignHandler previous;
        do
        {
            previous = current;
            TermAssignHandler combined = (TermAssignHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref valueCallback, combined, previous);
        }
        while (current != (object)previous);
    }

    public void RemoveValueCallback(TermAssignHandler handler)
    {
        TermAssignHandler current = valueCallback;
        TermAssignHandler previous;
        do
        {
            previous = current;
            TermAssignHandler reduced = (TermAssignHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref valueCallback, reduced, previous);
        }
        while (current != (object)previous);
    }

    public void AddInputAddedHandler(PairAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerL, handler);
    }

    public void RemoveInputAddedHandler(PairAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerL, handler);
    }

    public void AddInputRemovedHandler(PairAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyM, handler);
    }

    public void RemoveInputRemovedHandler(PairAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyM, handler);
    }

    public void AddOutputAddedHandler(PairAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerM, handler);
    }

    public void RemoveOutputAddedHandler(PairAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerM, handler);
    }

    public void AddOutputRemovedHandler(PairAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyN, handler);
    }

    public void RemoveOutputRemovedHandler(PairAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyN, handler);
    }

    public void AddChildAddedHandler(PairHandler handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyLowerN, handler);
    }

    public void RemoveChildAddedHandler(PairHandler handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyLowerN, handler);
    }

    public void AddChildRemovedHandler(PairHandler handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyAun, handler);
    }

    public void RemoveChildRemovedHandler(PairHandler handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyAun, handler);
    }

    public void AddParentAddedHandler(PairHandler handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyO, handler);
    }

    public void RemoveParentAddedHandler(PairHandler handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyO, handler);
    }

    public void AddParentRemovedHandler(PairHandler handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyP2, handler);
    }

    public void RemoveParentRemovedHandler(PairHandler handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyP2, handler);
    }

    public void AddActivationAddedHandler(PairCallback handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyP, handler);
    }

    public void RemoveActivationAddedHandler(PairCallback handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyP, handler);
    }

    public void AddActivationRemovedHandler(PairCallback handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyQ2, handler);
    }

    public void RemoveActivationRemovedHandler(PairCallback handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyQ2, handler);
    }

    public void AddActivationActivatedHandler(PairCallback handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyQ, handler);
    }

    public void RemoveActivationActivatedHandler(PairCallback handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyQ, handler);
    }

    public void AddActivationDeferredHandler(PairCallback handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyR2, handler);
    }

    public void RemoveActivationDeferredHandler(PairCallback handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyR2, handler);
    }

    public void AddActivationDeactivatedHandler(PairCallback handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyR, handler);
    }

    public void RemoveActivationDeactivatedHandler(PairCallback handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyR, handler);
    }

    public void AddActivationPendingHandler(PairCallback handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyS2, handler);
    }

    public void RemoveActivationPendingHandler(PairCallback handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyS2, handler);
    }

    public void AddOwnerAddedHandler(PairCallback handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyS, handler);
    }

    public void RemoveOwnerAddedHandler(PairCallback handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyS, handler);
    }

    public void AddOwnerRemovedHandler(PairCallback handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyT2, handler);
    }

    public void RemoveOwnerRemovedHandler(PairCallback handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyT2, handler);
    }

    public void AddActivatingHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyT, handler);
    }

    public void RemoveActivatingHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyT, handler);
    }

    public void AddScheduledHandler(TermHandler handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyU2, handler);
    }

    public void RemoveScheduledHandler(TermHandler handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyU2, handler);
    }

    public void AddActivatedHandler(TermAction handler)
    {
        events = EventHelper.AddHandler(events, EventHelper.EventKeyU, handler);
    }

    public void RemoveActivatedHandler(TermAction handler)
    {
        EventHelper.RemoveHandler(events, EventHelper.EventKeyU, handler);
    }

    protected virtual void RaiseInitialized()
    {
        EventHelper.Raise(events, EventHelper.EventKeyAul, this, this);
    }

    protected virtual void RaiseDisposed()
    {
        // The handler list is invoked only when something is registered; it gets this unit as both
        // arguments.
        if (changedHandler != null)
        {
            changedHandler(this, this);
        }
    }

    protected virtual void OnCategoryChanging()
    {
        EventHelper.Raise(events, EventHelper.EventKeyB, this, this);
    }

    protected virtual void OnCategoryChanged()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerB, this, this);
    }

    protected virtual void OnStyleChanging()
    {
        EventHelper.Raise(events, EventHelper.EventKeyC, this, this);
    }

    protected virtual void OnStyleChanged()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerC, this, this);
    }

    protected virtual void OnEnabledChanging()
    {
        EventHelper.Raise(events, EventHelper.EventKeyD, this, this);
    }

    protected virtual void OnEnabledChanged()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerD, this, this);
    }

    protected virtual void OnPriorityChanging()
    {
        EventHelper.Raise(events, EventHelper.EventKeyE, this, this);
    }

    protected virtual void OnPriorityChanged()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerE, this, this);
    }

    protected virtual void OnLinked()
    {
        EventHelper.Raise(events, EventHelper.EventKeyF, this, this);
    }

    protected virtual void OnKeyRefined()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerF, this, this);
    }

    protected virtual void OnKeyReleased()
    {
        EventHelper.Raise(events, EventHelper.EventKeyG, this, this);
    }

    protected virtual void OnKeyCreated()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerG, this, this);
    }

    protected virtual void OnKeyFinished()
    {
        EventHelper.Raise(events, EventHelper.EventKeyH, this, this);
    }

    protected virtual void OnValueChanging()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerH, this, this);
    }

    protected virtual void OnValueChanged()
    {
        EventHelper.Raise(events, EventHelper.EventKeyI, this, this);
    }

    protected virtual void OnFrameChanging()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerI, this, this);
    }

    protected virtual void OnFrameChanged()
    {
        EventHelper.Raise(events, EventHelper.EventKeyJ, this, this);
    }

    protected virtual void OnDirty()
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerJ, this, this);
    }

    protected virtual void OnClean()
    {
        EventHelper.Raise(events, EventHelper.EventKeyK, this, this);
    }

    protected virtual void OnValue(object arg)
    {
        // Passes the caller's argument after the two unit arguments.
        EventHelper.Raise(events, EventHelper.EventKeyLowerK, this, this, arg);
    }

    protected virtual void RaiseValueCallback(object arg)
    {
        if (valueCallback != null)
        {
            valueCallback(this, this, arg);
        }
    }

    /// <summary>
    /// Pair events always pass the two ends in a fixed order, whichever unit raises them: source
    /// then target for links, parent then child, and owner then activation unit.
    /// </summary>
    protected virtual void OnInputAdded(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerL, this, unit, this);
    }

    protected virtual void OnInputRemoved(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyM, this, unit, this);
    }

    protected virtual void OnOutputAdded(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerM, this, this, unit);
    }

    protected virtual void OnOutputRemoved(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyN, this, this, unit);
    }

    /// <summary>
    /// ChildSet.Add raises this on the parent under the child-added key, with the new child as the
    /// second unit.
    /// </summary>
    protected virtual void NotifyInput(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyLowerN, this, this, unit);
    }

    /// <summary>
    /// ChildSet.Detach raises this on the parent under the child-removed key.
    /// </summary>
    protected virtual void NotifyOutput(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyAun, this, this, unit);
    }

    protected virtual void OnParentAdded(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyO, this, unit, this);
    }

    protected virtual void OnParentRemoved(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyP2, this, unit, this);
    }

    protected virtual void OnActivationAdded(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyP, this, this, unit);
    }

    protected virtual void OnActivationRemoved(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyQ2, this, this, unit);
    }

    protected virtual void OnActivationActivated(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyQ, this, this, unit);
    }

    protected virtual void OnActivationDeferred(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyR2, this, this, unit);
    }

    protected virtual void OnActivationDeactivated(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyR, this, this, unit);
    }

    protected virtual void OnActivationPending(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyS2, this, this, unit);
    }

    protected virtual void OnOwnerAdded(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyS, this, unit, this);
    }

    protected virtual void OnOwnerRemoved(DataUnit unit)
    {
        EventHelper.Raise(events, EventHelper.EventKeyT2, this, unit, this);
    }

    protected virtual void MarkPersistent()
    {
        // Only Unsort sets this, and nothing in this class clears it.
        persistent = true;
    }

    protected virtual void ReleaseActivation(DataUnit unit)
    {
        // Finish reaches here through ReleaseOwnActivation. A persistent owner keeps the unit in
        // its activation set.
        if (!persistent)
        {
            activations.RemoveUnit(unit);
        }
    }

    protected virtual void OnActivating()
    {
        EventHelper.Raise(events, EventHelper.EventKeyT, this, this);
    }

    protected virtual void OnScheduled(IRunnable runnable)
    {
        EventHelper.Raise(events, EventHelper.EventKeyU2, this, this, runnable);
    }

    protected virtual void OnActivated()
    {
        EventHelper.Raise(events, EventHelper.EventKeyU, this, this);
    }

    /// <summary>
    /// BeforeRefresh and AfterRefresh wrap every Refresh, including the refreshes started by
    /// ApplyValue, SetEnabled and SyncInit.
    /// </summary>
    protected virtual void BeforeRefresh()
    {
    }

    protected virtual void AfterRefresh()
    {
    }

    /// <summary>
    /// OnPrepare and OnCommit wrap Prepare: they run before the init unit is created and after
    /// every pass has finished.
    /// </summary>
    protected virtual void OnPrepare()
    {
    }

    protected virtual void OnCommit()
    {
    }

    #endregion

    #region Ordering

    private void AdvanceSort(ref int state, ref InputLink link, ref ChildLink child)
    {
        AdvanceSort(this, ref state, ref link, ref child);
    }

    private void AdvanceVisit(ref int state, ref InputLink link, ref ChildLink child)
    {
        AdvanceVisit(this, ref state, ref link, ref child);
    }

    private void ResumeSort(ref int state, ref InputLink link, ref ChildLink child)
    {
        ResumeSort(this, ref state, ref link, ref child);
    }

    private void ResumeVisit(ref int state, ref InputLink link, ref ChildLink child)
    {
        ResumeVisit(this, ref state, ref link, ref child);
    }

    private static void AdvanceSort(DataUnit unit, ref int state, ref InputLink link, ref ChildLink child)
    {
        // Moves the walk to the next part of the unit's neighbourhood when one part ends. After
        // the outputs (state 0) come the inputs, after the inputs (state 1) the parent, after the
        // parent (state 2) the children, and after the children the return point stored on the
        // unit. Parts that are missing are skipped.
        switch (state)
        {
            case 0:
                link = unit.inputHead;
                state = 1;
                return;
            case 1:
                // The parent comes before the children. State 2 leaves the node in child so that
                // the parent step can read both ends of it.
                if (unit.parentLink != null)
                {
                    child = unit.parentLink;
                    state = 2;
                    return;
                }
                if (unit.childHead != null)
                {
                    child = unit.childHead;
                    state = 3;
                    return;
                }
                ResumeSort(unit, ref state, ref link, ref child);
                return;
            case 2:
                if (unit.childHead != null)
                {
                    child = unit.childHead;
                    state = 3;
                    return;
                }
                ResumeSort(unit, ref state, ref link, ref child);
                return;
            case 3:
                ResumeSort(unit, ref state, ref link, ref child);
                return;
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Same order as AdvanceSort, but it returns through visitLink and visitChild, so it can run
    /// while a sort walk holds resumeLink.
    /// </summary>
    private static void AdvanceVisit(DataUnit unit, ref int state, ref InputLink link, ref ChildLink child)
    {
        switch (state)
        {
            case 0:
                link = unit.inputHead;
                state = 1;
                return;
            case 1:
                if (unit.parentLink != null)
                {
                    child = unit.parentLink;
                    state = 2;
                    return;
                }
                if (unit.childHead != null)
                {
                    child = unit.childHead;
                    state = 3;
                    return;
                }
                ResumeVisit(unit, ref state, ref link, ref child);
                return;
            case 2:
                if (unit.childHead != null)
                {
                    child = unit.childHead;
                    state = 3;
                    return;
                }
                ResumeVisit(unit, ref state, ref link, ref child);
                return;
            case 3:
                ResumeVisit(unit, ref state, ref link, ref child);
                return;
            default:
                throw new InvalidOperationException();
        }
    }

    private static void ResumeSort(DataUnit unit, ref int state, ref InputLink link, ref ChildLink child)
    {
        // Goes back to the unit the walk came from, using the return point stored on this unit and
        // clearing it. A link into this unit means it was entered from the previous unit's output
        // ring, so that ring resumes (state 0). A link out of it means it was entered from an
        // input ring, so that ring resumes (state 1). With nothing stored, the unit is the start
        // and the walk ends (state -1).
        do
        {
            if (unit.resumeLink != null)
            {
                if (unit.resumeLink.Target == unit)
                {
                    link = unit.resumeLink;
                    unit.resumeLink = null;
                    state = 0;
                }
                else if (unit.resumeLink.Source == unit)
                {
                    link = unit.resumeLink;
                    unit.resumeLink = null;
                    state = 1;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else if (unit.resumeChild != null)
            {
                // This unit was entered as a parent from nested's parent step. Nested's next part
                // is its children, or, if it has none, its own return point, handled by looping
                // with unit set to nested.
                DataUnit parent = unit.resumeChild.Parent;
                DataUnit nested = unit.resumeChild.Child;
                if (parent == unit)
                {
                    if (nested.childHead == null)
                    {
                        unit.resumeChild = null;
                        state = ResumeAgain;
                        unit = nested;
                    }
                    else
                    {
                        unit.resumeChild = null;
                        child = nested.childHead;
                        state = 3;
                    }
                }
                else if (nested == unit)
                {
                    // This unit was entered as a child from its parent's child ring, which resumes
                    // after this node.
                    child = unit.resumeChild;
                    unit.resumeChild = null;
                    state = 3;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                state = -1;
            }
        }
        while (state == ResumeAgain);
    }

    /// <summary>
    /// Mirror of ResumeSort that uses visitLink and visitChild.
    /// </summary>
    private static void ResumeVisit(DataUnit unit, ref int state, ref InputLink link, ref ChildLink child)
    {
        do
        {
            if (unit.visitLink != null)
            {
                if (unit.visitLink.Target == unit)
                {
                    link = unit.visitLink;
                    unit.visitLink = null;
                    state = 0;
                }
                else if (unit.visitLink.Source == unit)
                {
                    link = unit.visitLink;
                    unit.visitLink = null;
                    state = 1;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else if (unit.visitChild != null)
            {
                DataUnit parent = unit.visitChild.Parent;
                DataUnit nested = unit.visitChild.Child;
                if (parent == unit)
                {
                    if (nested.childHead == null)
                    {
                        unit.visitChild = null;
                        state = ResumeAgain;
                        unit = nested;
                    }
                    else
                    {
                        unit.visitChild = null;
                        child = nested.childHead;
                        state = 3;
                    }
                }
                else if (nested == unit)
                {
                    child = unit.visitChild;
                    unit.visitChild = null;
                    state = 3;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                state = -1;
            }
        }
        while (state == ResumeAgain);
    }

    /// <summary>
    /// Steps along an output ring. At the sentinel the walk turns to the same unit's inputs. A
    /// target whose priority is not Normal is not entered, and the source is invalidated instead.
    /// An unmarked Normal target gets both marks, stores the link as its return point and becomes
    /// the unit whose outputs are walked.
    /// </summary>
    private static void SortOutputStep(ref int state, ref InputLink link)
    {
        link = link.NextOutput;
        DataUnit source = link.Source;
        DataUnit target = link.Target;
        if (link == target.outputHead)
        {
            state = 1;
            link = target.inputHead;
            return;
        }
        if (target.priority != Priority.Normal)
        {
            source.Invalidate();
            return;
        }
        // A target that already has the inputHead mark, whether sorted or invalidated, is passed
        // over, which keeps the walk finite on cycles.
        if (target.inputHead.NextOutput == null)
        {
            target.inputHead.NextOutput = target.inputHead;
            target.outputHead.NextInput = target.outputHead;
            target.resumeLink = link;
            target.resumeChild = null;
            state = 0;
            link = target.outputHead;
        }
    }

    /// <summary>
    /// Steps along an input ring. Sources whose priority is not Normal are skipped without
    /// invalidating anything. An unmarked source is entered at its outputs with this link as its
    /// return point.
    /// </summary>
    private static void SortInputStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        link = link.NextInput;
        DataUnit source = link.Source;
        if (link == source.inputHead)
        {
            source.AdvanceSort(ref state, ref link, ref child);
            return;
        }
        if (!(source.priority != Priority.Normal) && source.inputHead.NextOutput == null)
        {
            source.inputHead.NextOutput = source.inputHead;
            source.outputHead.NextInput = source.outputHead;
            source.resumeLink = link;
            source.resumeChild = null;
            state = 0;
            link = source.outputHead;
        }
    }

    /// <summary>
    /// A parent whose priority is not Normal invalidates the child. An unmarked parent is entered
    /// through resumeChild, so that ResumeSort later goes on with the child's own children.
    /// </summary>
    private static void SortParentStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (parent.priority != Priority.Normal)
        {
            unit.Invalidate();
            unit.AdvanceSort(ref state, ref link, ref child);
            return;
        }
        if (parent.inputHead.NextOutput == null)
        {
            parent.inputHead.NextOutput = parent.inputHead;
            parent.outputHead.NextInput = parent.outputHead;
            parent.resumeLink = null;
            parent.resumeChild = child;
            state = 0;
            link = parent.outputHead;
            return;
        }
        unit.AdvanceSort(ref state, ref link, ref child);
    }

    /// <summary>
    /// At the sentinel the child ring of this parent is done and its return point is used.
    /// Otherwise a child whose priority is not Normal invalidates the parent, and an unmarked child
    /// is entered.
    /// </summary>
    private static void SortChildStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        child = child.Next;
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (child == unit.childHead)
        {
            unit.ResumeSort(ref state, ref link, ref child);
            return;
        }
        if (unit.priority != Priority.Normal)
        {
            parent.Invalidate();
            return;
        }
        if (unit.inputHead.NextOutput == null)
        {
            unit.inputHead.NextOutput = unit.inputHead;
            unit.outputHead.NextInput = unit.outputHead;
            unit.resumeLink = null;
            unit.resumeChild = child;
            state = 0;
            link = unit.outputHead;
        }
    }

    /// <summary>
    /// Invalidate's step over inputs: the walk goes upstream only, over inputs, parent and
    /// children, and never over outputs. Each Normal unit that is unmarked or still valid gets the
    /// invalidated pattern (inputHead mark set, outputHead mark cleared) and is entered at its own
    /// inputs.
    /// </summary>
    private static void RefreshInputStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        link = link.NextInput;
        DataUnit source = link.Source;
        if (link == source.inputHead)
        {
            source.AdvanceVisit(ref state, ref link, ref child);
            return;
        }
        if (!(source.priority != Priority.Normal))
        {
            if (source.inputHead.NextOutput == null || source.outputHead.NextInput != null)
            {
                source.inputHead.NextOutput = source.inputHead;
                source.outputHead.NextInput = null;
                source.visitLink = link;
                source.visitChild = null;
                state = 1;
                link = source.inputHead;
            }
        }
    }

    /// <summary>
    /// A parent whose priority is not Normal is passed over; otherwise the parent is entered under
    /// the same test as an input source.
    /// </summary>
    private static void RefreshParentStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (parent.priority != Priority.Normal)
        {
            unit.AdvanceVisit(ref state, ref link, ref child);
            return;
        }
        if (parent.inputHead.NextOutput == null || parent.outputHead.NextInput != null)
        {
            parent.inputHead.NextOutput = parent.inputHead;
            parent.outputHead.NextInput = null;
            parent.visitLink = null;
            parent.visitChild = child;
            state = 1;
            link = parent.inputHead;
            return;
        }
        unit.AdvanceVisit(ref state, ref link, ref child);
    }

    /// <summary>
    /// At the sentinel the visit returns through the parent's return point. Otherwise a Normal
    /// child that is unmarked or still valid is invalidated and entered.
    /// </summary>
    private static void RefreshChildStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        child = child.Next;
        DataUnit unit = child.Child;
        if (child == unit.childHead)
        {
            unit.ResumeVisit(ref state, ref link, ref child);
            return;
        }
        if (!(unit.priority != Priority.Normal))
        {
            if (unit.inputHead.NextOutput == null || unit.outputHead.NextInput != null)
            {
                unit.inputHead.NextOutput = unit.inputHead;
                unit.outputHead.NextInput = null;
                unit.visitLink = null;
                unit.visitChild = child;
                state = 1;
                link = unit.inputHead;
            }
        }
    }

    /// <summary>
    /// Clears both marks on each marked Normal target and enters it. A target that was sorted and
    /// valid first gives up its key and becomes persistent.
    /// </summary>
    private static void UnsortOutputStep(ref int state, ref InputLink link)
    {
        link = link.NextOutput;
        DataUnit target = link.Target;
        if (link == target.outputHead)
        {
            state = 1;
            link = target.inputHead;
            return;
        }
        if (!(target.priority != Priority.Normal) && target.inputHead.NextOutput != null)
        {
            if (target.outputHead.NextInput != null)
            {
                target.ResetKey();
                target.MarkPersistent();
            }
            target.inputHead.NextOutput = null;
            target.outputHead.NextInput = null;
            target.resumeLink = link;
            target.resumeChild = null;
            state = 0;
            link = target.outputHead;
        }
    }

    /// <summary>
    /// Same as UnsortOutputStep for an input source, entering it at its outputs with this link as
    /// its return point.
    /// </summary>
    private static void UnsortInputStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        link = link.NextInput;
        DataUnit source = link.Source;
        if (link == source.inputHead)
        {
            source.AdvanceSort(ref state, ref link, ref child);
            return;
        }
        if (!(source.priority != Priority.Normal) && source.inputHead.NextOutput != null)
        {
            if (source.outputHead.NextInput != null)
            {
                source.ResetKey();
                source.MarkPersistent();
            }
            source.inputHead.NextOutput = null;
            source.outputHead.NextInput = null;
            source.resumeLink = link;
            source.resumeChild = null;
            state = 0;
            link = source.outputHead;
        }
    }

    /// <summary>
    /// A marked parent is cleared and entered through resumeChild, and gives up its key first if it
    /// was valid.
    /// </summary>
    private static void UnsortParentStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (parent.priority != Priority.Normal)
        {
            unit.AdvanceSort(ref state, ref link, ref child);
            return;
        }
        if (parent.inputHead.NextOutput != null)
        {
            if (parent.outputHead.NextInput != null)
            {
                parent.ResetKey();
                parent.MarkPersistent();
            }
            parent.inputHead.NextOutput = null;
            parent.outputHead.NextInput = null;
            parent.resumeLink = null;
            parent.resumeChild = child;
            state = 0;
            link = parent.outputHead;
            return;
        }
        unit.AdvanceSort(ref state, ref link, ref child);
    }

    /// <summary>
    /// Clears and enters each marked Normal child. At the sentinel the walk returns through the
    /// parent's return point.
    /// </summary>
    private static void UnsortChildStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        child = child.Next;
        DataUnit unit = child.Child;
        if (child == unit.childHead)
        {
            unit.ResumeSort(ref state, ref link, ref child);
            return;
        }
        if (!(unit.priority != Priority.Normal) && unit.inputHead.NextOutput != null)
        {
            if (unit.outputHead.NextInput != null)
            {
                unit.ResetKey();
                unit.MarkPersistent();
            }
            unit.inputHead.NextOutput = null;
            unit.outputHead.NextInput = null;
            unit.resumeLink = null;
            unit.resumeChild = child;
            state = 0;
            link = unit.outputHead;
        }
    }

    /// <summary>
    /// Marks every Normal unit joined to this one through outputs, inputs, parent or child links,
    /// beginning with this unit's outputs. The walk ends when it comes back to this unit, whose
    /// return fields are cleared here so that the end is recognised. Nothing happens if this unit
    /// is not Normal or is already marked.
    /// </summary>
    internal void Sort()
    {
        if (priority == Priority.Normal && inputHead.NextOutput == null)
        {
            inputHead.NextOutput = inputHead;
            outputHead.NextInput = outputHead;
            resumeLink = null;
            resumeChild = null;
            InputLink link = outputHead;
            ChildLink child = parentLink;
            int state = 0;
            // State 0 walks an output ring, 1 an input ring, 2 a parent node and 3 a child ring;
            // -1 ends the walk.
            while (state >= 0)
            {
                if (state == 0)
                {
                    SortOutputStep(ref state, ref link);
                }
                else if (state == 1)
                {
                    SortInputStep(ref state, ref link, ref child);
                }
                else if (state == 2)
                {
                    SortParentStep(ref state, ref link, ref child);
                }
                else if (state == 3)
                {
                    SortChildStep(ref state, ref link, ref child);
                }
            }
        }
    }

    /// <summary>
    /// Works only on a sorted, valid Normal unit. It clears this unit's outputHead mark and spreads
    /// the invalidated pattern upstream. Units that already carry that pattern stop the spread.
    /// Because it also marks units that Sort has not reached yet, Sort later treats those units as
    /// visited and does not enter them.
    /// </summary>
    private void Invalidate()
    {
        if (priority == Priority.Normal && inputHead.NextOutput != null && outputHead.NextInput != null)
        {
            outputHead.NextInput = null;
            visitLink = null;
            visitChild = null;
            InputLink link = inputHead;
            ChildLink child = parentLink;
            int state = 1;
            while (state >= 0)
            {
                if (state == 0)
                {
                    // Visit walks set visitLink only to links whose Source is the entered unit, so
                    // state 0 should not arise; reaching it throws.
                    throw new InvalidOperationException();
                }
                if (state == 1)
                {
                    RefreshInputStep(ref state, ref link, ref child);
                }
                else if (state == 2)
                {
                    RefreshParentStep(ref state, ref link, ref child);
                }
                else if (state == 3)
                {
                    RefreshChildStep(ref state, ref link, ref child);
                }
            }
        }
    }

    /// <summary>
    /// Undoes Sort over the same region. This unit becomes persistent if it was valid but keeps its
    /// key, while every other valid unit reached also gives up its key in its step.
    /// </summary>
    internal void Unsort()
    {
        if (priority == Priority.Normal && inputHead.NextOutput != null)
        {
            if (outputHead.NextInput != null)
            {
                this.MarkPersistent();
            }
            inputHead.NextOutput = null;
            outputHead.NextInput = null;
            resumeLink = null;
            resumeChild = null;
            InputLink link = outputHead;
            ChildLink child = childHead;
            int state = 0;
            while (state >= 0)
            {
                if (state == 0)
                {
                    UnsortOutputStep(ref state, ref link);
                }
                else if (state == 1)
                {
                    UnsortInputStep(ref state, ref link, ref child);
                }
                else if (state == 2)
                {
                    UnsortParentStep(ref state, ref link, ref child);
                }
                else if (state == 3)
                {
                    UnsortChildStep(ref state, ref link, ref child);
                }
            }
        }
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Drops the key, which also cascades through Detach to units downstream. It then clears the
    /// input marks, leaves the owner's activation set unless that owner is persistent, and removes
    /// every input, which allows Dispose.
    /// </summary>
    internal void Finish()
    {
        ResetKey();
        ClearInputMarks();
        ReleaseOwnActivation();
        unlockCount++;
        inputs.Clear();
        unlockCount--;
        finished = true;
    }

    private void ReleaseOwnActivation()
    {
        if (ownActivation != null)
        {
            ownActivation.Owner.ReleaseActivation(this);
        }
    }

    /// <summary>
    /// The three passes each finish before the next begins. So every reached unit has its init unit
    /// before any binding happens, and every binding is in place before SyncInit refreshes and
    /// propagates keys.
    /// </summary>
    private void Prepare()
    {
        this.OnPrepare();
        CreateInit();
        CreateInitAll();
        BindInit();
        BindInitAll();
        SyncInit();
        SyncInitAll();
        this.OnCommit();
    }

    private void CreateInit()
    {
        ChangeNotice notice = context.CreateReference(this);
        // Both units point to the same init unit from here on: the owner through initUnit, and the
        // init unit through its own initUnit.
        initUnit = notice.Value().Lookup("(init)");
        initUnit.initUnit = initUnit;
        initUnit.initOwner = this;
        // Disabled before SetCategory, which throws for an enabled unit that has a value. SyncInit
        // later copies the owner's enabled state.
        initUnit.enabled = false;
        initUnit.SetCategory(Status.Value1);
        unlockCount++;
        children.Add(initUnit);
        unlockCount--;
    }

    /// <summary>
    /// Runs only for a unit with a value. The init unit becomes an extra input and gets a value
    /// appended to the owner's value, with inputs copied from the context source as ApplyValue
    /// copies them.
    /// </summary>
    private void BindInit()
    {
        if (value != null)
        {
            unlockCount++;
            inputs.Add(initUnit);
            unlockCount--;
            initUnit.OnValueChanging();
            initUnit.unlockCount++;
            initUnit.inputs.Clear();
            initUnit.initialValue = null;
            initUnit.value = null;
            initUnit.value = value.Append(initUnit);
            initUnit.inputs.AddRange(context.GetSource() != null ? context.GetSource().GetInputs() : null);
            initUnit.unlockCount--;
            initUnit.OnValueChanged();
        }
    }

    private void SyncInit()
    {
        // The assignment copies the owner's enabled state to the init unit whatever the outcome,
        // and both units are refreshed only when enabled with a value.
        if ((initUnit.enabled = enabled) && value != null)
        {
            Refresh();
            initUnit.Refresh();
        }
        // Frames follow the same rule as in ApplyValue: none without a value or with a context
        // source.
        if (value == null || context.GetSource() != null)
        {
            this.SetFrame(null);
            initUnit.SetFrame(null);
            return;
        }
        this.SetFrame(value.CreateHandle());
        initUnit.SetFrame(initUnit.value.CreateHandle());
    }

    private bool NeedsInit()
    {
        // These predicates also act as the visited marks of the Prepare passes. Once a unit has
        // been handled it no longer matches, so each unit is handled at most once and cycles end.
        return initUnit == null;
    }

    private bool NeedsInitBinding()
    {
        return initUnit != null && initUnit.value == null && value != null;
    }

    private bool NeedsInitSync()
    {
        return initUnit != null && !initUnit.enabled && enabled;
    }

    /// <summary>
    /// Prepare's first pass over inputs: the pass walks upstream, creates an init unit for each
    /// source that lacks one and enters it, and passes over sources that already have one.
    /// </summary>
    private static void CreateInitInputStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        link = link.NextInput;
        DataUnit source = link.Source;
        if (link == source.inputHead)
        {
            source.AdvanceVisit(ref state, ref link, ref child);
            return;
        }
        if (source.NeedsInit())
        {
            source.CreateInit();
            source.visitLink = link;
            source.visitChild = null;
            state = 1;
            link = source.inputHead;
        }
    }

    /// <summary>
    /// Second pass: binds each upstream source whose init unit has no value yet while the source
    /// itself has one.
    /// </summary>
    private static void BindInitInputStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        link = link.NextInput;
        DataUnit source = link.Source;
        if (link == source.inputHead)
        {
            source.AdvanceVisit(ref state, ref link, ref child);
            return;
        }
        if (source.NeedsInitBinding())
        {
            source.BindInit();
            source.visitLink = link;
            source.visitChild = null;
            state = 1;
            link = source.inputHead;
        }
    }

    /// <summary>
    /// Third pass: syncs each upstream source that is enabled while its init unit is not.
    /// </summary>
    private static void SyncInitInputStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        link = link.NextInput;
        DataUnit source = link.Source;
        if (link == source.inputHead)
        {
            source.AdvanceVisit(ref state, ref link, ref child);
            return;
        }
        if (source.NeedsInitSync())
        {
            source.SyncInit();
            source.visitLink = link;
            source.visitChild = null;
            state = 1;
            link = source.inputHead;
        }
    }

    private static void CreateInitParentStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        // The init work spreads between parent and child only when both have the same unitKey;
        // otherwise the child simply goes on to its next part.
        if (!parent.NeedsInit() || parent.GetUnitKey() != unit.GetUnitKey())
        {
            unit.AdvanceVisit(ref state, ref link, ref child);
            return;
        }
        parent.CreateInit();
        parent.visitLink = null;
        parent.visitChild = child;
        state = 1;
        link = parent.inputHead;
    }

    private static void BindInitParentStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (!parent.NeedsInitBinding() || parent.GetUnitKey() != unit.GetUnitKey())
        {
            unit.AdvanceVisit(ref state, ref link, ref child);
            return;
        }
        parent.BindInit();
        parent.visitLink = null;
        parent.visitChild = child;
        state = 1;
        link = parent.inputHead;
    }

    private static void SyncInitParentStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (!parent.NeedsInitSync() || parent.GetUnitKey() != unit.GetUnitKey())
        {
            unit.AdvanceVisit(ref state, ref link, ref child);
            return;
        }
        parent.SyncInit();
        parent.visitLink = null;
        parent.visitChild = child;
        state = 1;
        link = parent.inputHead;
    }

    private static void CreateInitChildStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        child = child.Next;
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (child == unit.childHead)
        {
            unit.ResumeVisit(ref state, ref link, ref child);
            return;
        }
        // A child is entered only when it needs the work and has the parent's unitKey.
        if (unit.NeedsInit() && unit.GetUnitKey() == parent.GetUnitKey())
        {
            unit.CreateInit();
            unit.visitLink = null;
            unit.visitChild = child;
            state = 1;
            link = unit.inputHead;
        }
    }

    private static void BindInitChildStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        child = child.Next;
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (child == unit.childHead)
        {
            unit.ResumeVisit(ref state, ref link, ref child);
            return;
        }
        if (unit.NeedsInitBinding() && unit.GetUnitKey() == parent.GetUnitKey())
        {
            unit.BindInit();
            unit.visitLink = null;
            unit.visitChild = child;
            state = 1;
            link = unit.inputHead;
        }
    }

    private static void SyncInitChildStep(ref int state, ref InputLink link, ref ChildLink child)
    {
        child = child.Next;
        DataUnit parent = child.Parent;
        DataUnit unit = child.Child;
        if (child == unit.childHead)
        {
            unit.ResumeVisit(ref state, ref link, ref child);
            return;
        }
        if (unit.NeedsInitSync() && unit.GetUnitKey() == parent.GetUnitKey())
        {
            unit.SyncInit();
            unit.visitLink = null;
            unit.visitChild = child;
            state = 1;
            link = unit.inputHead;
        }
    }

    /// <summary>
    /// The walk starts at this unit's inputs with empty return fields, so returning to this unit
    /// ends it.
    /// </summary>
    private void CreateInitAll()
    {
        visitLink = null;
        visitChild = null;
        InputLink link = inputHead;
        ChildLink child = parentLink;
        int state = 1;
        while (state >= 0)
        {
            if (state == 0)
            {
                throw new InvalidOperationException();
            }
            if (state == 1)
            {
                CreateInitInputStep(ref state, ref link, ref child);
            }
            else if (state == 2)
            {
                CreateInitParentStep(ref state, ref link, ref child);
            }
            else if (state == 3)
            {
                CreateInitChildStep(ref state, ref link, ref child);
            }
        }
    }

    private void BindInitAll()
    {
        visitLink = null;
        visitChild = null;
        InputLink link = inputHead;
        ChildLink child = parentLink;
        int state = 1;
        while (state >= 0)
        {
            if (state == 0)
            {
                throw new InvalidOperationException();
            }
            if (state == 1)
            {
                BindInitInputStep(ref state, ref link, ref child);
            }
            else if (state == 2)
            {
                BindInitParentStep(ref state, ref link, ref child);
            }
            else if (state == 3)
            {
                BindInitChildStep(ref state, ref link, ref child);
            }
        }
    }

    private void SyncInitAll()
    {
        visitLink = null;
        visitChild = null;
        InputLink link = inputHead;
        ChildLink child = parentLink;
        int state = 1;
        while (state >= 0)
        {
            if (state == 0)
            {
                throw new InvalidOperationException();
            }
            if (state == 1)
            {
                SyncInitInputStep(ref state, ref link, ref child);
            }
            else if (state == 2)
            {
                SyncInitParentStep(ref state, ref link, ref child);
            }
            else if (state == 3)
            {
                SyncInitChildStep(ref state, ref link, ref child);
            }
        }
    }

    #endregion

    #region Keys

    /// <summary>
    /// Each acquired key is an own key of this unit; it is later returned through ReleaseKey, never
    /// through OnKeyReleased.
    /// </summary>
    private ComponentBase AcquireKey()
    {
        ComponentBase key = unitKey.CreateRequest(this);
        this.OnKeyCreated();
        return key;
    }

    private void ReleaseKey(ComponentBase key)
    {
        unitKey.FinishRequest(key);
        this.OnKeyFinished();
    }

    /// <summary>
    /// Chooses the unit's key from its current state. A disabled unit or one without a value drops
    /// its key and marks. A unit with no inputs uses an own key. A unit that is downstream of
    /// itself drops its key. Any other unit inherits from its inputs only when all of them are
    /// resolved.
    /// </summary>
    private void Refresh()
    {
        this.BeforeRefresh();
        // Restores the tie marks that ReachableEnumerator rewrote, so RecomputeCurrent and
        // HasCycle read consistent marks.
        RestoreAll();
        if (!enabled || value == null)
        {
            ResetKey();
            ClearInputMarks();
        }
        else if (inputCount == 0)
        {
            // With no inputs there is no input walk to return to, so the return points and the
            // resolved count are reset.
            resumeLink = null;
            visitLink = null;
            resolvedCount = 0;
            // Primary means the style has not been computed, so it is taken from the value's
            // descriptor; any other pending style is kept.
            pendingStyle = pendingStyle == Marker.Primary ? ComputeStyle() : pendingStyle;
            if (pendingStyle.IsOption1())
            {
                ResetKey();
                DropCurrentLink();
            }
            else
            {
                // A unit with no inputs cannot inherit. A key left over from an input is announced
                // as released and replaced by a fresh own key; an own key is kept; a unit with no
                // key acquires one.
                if (committedLink != null)
                {
                    this.OnKeyReleased();
                    committedKey = currentKey = AcquireKey();
                    currentLink = null;
                    committedLink = null;
                }
                else if (committedKey != null)
                {
                    currentKey = committedKey;
                    currentLink = committedLink;
                }
                else
                {
                    committedKey = currentKey = AcquireKey();
                    currentLink = null;
                    committedLink = null;
                }
                ApplyStyle();
                Propagate();
            }
        }
        else if (HasCycle())
        {
            // A unit that reaches itself downstream through keyed units gives up its key, but its
            // input marks are still recomputed so that resolvedCount stays correct.
            ResetKey();
            RecomputeCurrent();
        }
        else
        {
            RecomputeCurrent();
            // With three inputs of which two sources have keys, resolvedCount is 2, not 3, so the
            // key is reset. Once all three are resolved, CommitLink decides on the latest key and
            // Propagate passes the result on.
            if (resolvedCount == inputCount)
            {
                CommitLink(currentLink);
                Propagate();
            }
            else
            {
                ResetKey();
            }
        }
        this.AfterRefresh();
    }

    /// <summary>
    /// Detach runs first, while this unit's key is still set, because Detach walks only when a key
    /// is committed.
    /// </summary>
    private void ResetKey()
    {
        Detach();
        if (committedLink != null)
        {
            this.OnKeyReleased();
        }
        else if (committedKey != null)
        {
            this.ReleaseKey(committedKey);
        }
        committedKey = null;
        committedLink = null;
    }

    /// <summary>
    /// Unmarks every input and forgets the current choice; the committed key is left to ResetKey.
    /// </summary>
    private void ClearInputMarks()
    {
        InputLink head = inputHead;
        for (InputLink link = head.NextInput; link != head; link = link.NextInput)
        {
            link.Selected = false;
            link.Checked = false;
        }
        resolvedCount = 0;
        currentKey = null;
        currentLink = null;
    }

    /// <summary>
    /// Unmarking the current link also takes it out of resolvedCount, so the unit stays unresolved
    /// until a later recompute.
    /// </summary>
    private void DropCurrentLink()
    {
        if (currentLink != null)
        {
            currentLink.Selected = false;
            currentLink.Checked = false;
            resolvedCount--;
            currentKey = null;
            currentLink = null;
        }
    }

    /// <summary>
    /// Rebuilds the input marks from scratch. Sole holder of the latest key: Selected and Checked.
    /// Tie for that key: Selected only. Resolved with another key: Checked only. Unresolved:
    /// neither. Example: inputs A (k1), B (k2) and C (k2) with k1 before k2. A takes the key; B
    /// demotes A to Checked; C ties with B, so B and C are both left Selected; resolvedCount is 3.
    /// </summary>
    private void RecomputeCurrent()
    {
        resolvedCount = 0;
        currentLink = null;
        currentKey = null;
        InputLink head = inputHead;
        for (InputLink link = head.NextInput; link != head; link = link.NextInput)
        {
            DataUnit source = link.Source;
            if (source.value != null && source.committedKey != null)
            {
                link.Selected = true;
                link.Checked = true;
                if (currentKey == null)
                {
                    currentKey = source.committedKey;
                    currentLink = link;
                }
                else if (currentKey == source.committedKey)
                {
                    currentLink.Checked = false;
                    link.Checked = false;
                }
                else if (currentKey.IsBefore(source.committedKey))
                {
                    DemoteCurrent();
                    currentKey = source.committedKey;
                    currentLink = link;
                }
                else
                {
                    link.Selected = false;
                    link.Checked = true;
                }
                resolvedCount++;
            }
            else
            {
                link.Selected = false;
                link.Checked = false;
            }
        }
    }

    /// <summary>
    /// A sole holder only loses Selected. A tie is broken up by giving every link that still holds
    /// the old key the lost marking.
    /// </summary>
    private void DemoteCurrent()
    {
        if (currentLink.Checked)
        {
            currentLink.Selected = false;
            return;
        }
        InputLink head = inputHead;
        for (InputLink link = head.NextInput; link != head; link = link.NextInput)
        {
            if (link.Selected && link.Source.committedKey == currentKey)
            {
                link.Selected = false;
                link.Checked = true;
            }
        }
    }

    /// <summary>
    /// ReachableEnumerator leaves one tied link current and the other tied links unselected but
    /// checked. This sets each link that shares the current key back to Selected and unchecked, and
    /// unchecks the current link too.
    /// </summary>
    private void RestoreMarks()
    {
        if (reachableDirty)
        {
            if (currentLink != null)
            {
                InputLink head = inputHead;
                for (InputLink link = head.NextInput; link != head; link = link.NextInput)
                {
                    if (link != currentLink && link.Source.committedKey == currentKey)
                    {
                        link.Selected = true;
                        link.Checked = currentLink.Checked = false;
                    }
                }
            }
            reachableDirty = false;
        }
    }

    /// <summary>
    /// Counts one newly resolved input and places it among the marks by the same rules as
    /// RecomputeCurrent. The first resolved input becomes current at once; if the current key has
    /// been lost, the marks are rebuilt first.
    /// </summary>
    private static InputLink AttachLink(InputLink link)
    {
        DataUnit source = link.Source;
        DataUnit target = link.Target;
        if (target.resolvedCount++ == 0)
        {
            target.currentKey = source.committedKey;
            target.currentLink = link;
            link.Selected = true;
            link.Checked = true;
        }
        else
        {
            if (target.currentKey == null)
            {
                target.RecomputeCurrent();
            }
            link.Selected = true;
            link.Checked = true;
            if (target.currentKey == null)
            {
                target.currentKey = source.committedKey;
                target.currentLink = link;
            }
            else if (target.currentKey == source.committedKey)
            {
                target.currentLink.Checked = false;
                link.Checked = false;
            }
            else if (target.currentKey.IsBefore(source.committedKey))
            {
                target.DemoteCurrent();
                target.currentKey = source.committedKey;
                target.currentLink = link;
            }
            else
            {
                // The new key is not after the current one, so the link keeps Checked and is
                // counted as resolved without being chosen.
                link.Selected = false;
            }
        }
        return link;
    }

    /// <summary>
    /// Updates a link that was already resolved after its source's key changed. A selected link
    /// that moves ahead takes the current key, and breaks a tie if it was part of one. A selected
    /// link that falls back, and a lost link that may now catch up, both force a full recompute.
    /// </summary>
    private static InputLink UpdateLink(InputLink link)
    {
        DataUnit source = link.Source;
        DataUnit target = link.Target;
        if (link.Selected)
        {
            if (target.currentKey != source.committedKey)
            {
                if (target.currentKey == null)
                {
                    target.RecomputeCurrent();
                }
                else if (target.currentKey.IsBefore(source.committedKey))
                {
                    // A checked and selected link is the only holder, so only the key changes; a
                    // tied link takes over from the links it tied with.
                    if (link.Checked)
                    {
                        target.currentKey = source.committedKey;
                    }
                    else
                    {
                        target.DemoteCurrent();
                        target.currentKey = source.committedKey;
                        target.currentLink = link;
                        target.currentLink.Checked = true;
                    }
                }
                else
                {
                    target.RecomputeCurrent();
                }
            }
            else if (target.currentLink != link)
            {
                target.currentLink.Checked = false;
                link.Checked = false;
            }
        }
        else if (link.Checked)
        {
            if (target.currentKey == null)
            {
                target.RecomputeCurrent();
            }
            else if (!target.currentKey.IsAfter(source.committedKey))
            {
                target.RecomputeCurrent();
            }
        }
        return link;
    }

    private static InputLink PropagateStyle(InputLink link)
    {
        // Descends when the target's key is about to change or when it has a style that can be
        // applied. Returning the target's outputHead makes Propagate walk the target's outputs
        // next, and resumeLink brings the walk back to this link afterwards.
        DataUnit target = link.Target;
        if (target.committedKey != target.currentKey || (target.style != target.pendingStyle && !target.pendingStyle.IsOption1()))
        {
            target.ApplyStyle();
            target.resumeLink = link;
            return target.outputHead;
        }
        return link;
    }

    private static InputLink CommitLink(InputLink link)
    {
        DataUnit target = link.Target;
        // Acts only for an enabled target whose inputs are all resolved. Otherwise the target
        // keeps its state and the link is returned unchanged, so Propagate goes on along the same
        // ring.
        if (target.enabled && target.resolvedCount == target.inputCount)
        {
            if (target.pendingStyle.IsOption1())
            {
                target.pendingStyle = target.ComputeStyle();
            }
            // The current key differs from the committed one. The old key is given up first: an
            // inherited one is announced, an own one is returned with ReleaseKey. The current key
            // is then kept, replaced by a new own key, or dropped with the Secondary style; an
            // Option1 style drops it in every case.
            if (target.committedKey != target.currentKey)
            {
                // The inherited key is kept (refined, linked) when it accepts the target as a unit
                // of its own stage (IsCompatibleBefore: a constant or variable in a constant or
                // parameter component, a variable in an iterant one), and the target gets a key
                // of its own, a later stage, when it follows the key's stage (IsCompatibleAfter: a
                // parameter or iterant after a constant one, an iterant after a parameter one). So
                // a stock fed by a flow of a parameter lands in an iterant component, and not in
                // its input's.
                // Old key was inherited from an input.
                if (target.committedLink != null)
                {
                    if (target.currentLink != null)
                    {
                        if (target.pendingStyle.IsOption1())
                        {
                            target.OnKeyReleased();
                            target.DropCurrentLink();
                        }
                        else if (target.currentKey.IsCompatibleBefore(target))
                        {
                            target.OnKeyRefined();
                        }
                        else if (target.currentKey.IsCompatibleAfter(target))
                        {
                            target.OnKeyReleased();
                            target.DemoteCurrent();
                            target.currentKey = target.AcquireKey();
                            target.currentLink = null;
                        }
                        else
                        {
                            target.OnKeyReleased();
                            target.DropCurrentLink();
                            target.pendingStyle = Marker.Secondary;
                        }
                    }
                    else
                    {
                        // A differing key with no current link has no input to inherit from, so
                        // this throws.
                        throw new InvalidOperationException();
                    }
                }
                else if (target.committedKey != null)
                {
                    if (target.currentLink != null)
                    {
                        if (target.pendingStyle.IsOption1())
                        {
                            target.ReleaseKey(target.committedKey);
                            target.DropCurrentLink();
                        }
                        else if (target.currentKey.IsCompatibleBefore(target))
                        {
                            target.ReleaseKey(target.committedKey);
                            target.OnLinked();
                        }
                        else if (target.currentKey.IsCompatibleAfter(target))
                        {
                            target.ReleaseKey(target.committedKey);
                            target.DemoteCurrent();
                            target.currentKey = target.AcquireKey();
                            target.currentLink = null;
                        }
                        else
                        {
                            target.ReleaseKey(target.committedKey);
                            target.DropCurrentLink();
                            target.pendingStyle = Marker.Secondary;
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                else if (target.currentLink != null)
                {
                    if (target.pendingStyle.IsOption1())
                    {
                        target.DropCurrentLink();
                    }
                    else if (target.currentKey.IsCompatibleBefore(target))
                    {
                        target.OnLinked();
                    }
                    else if (target.currentKey.IsCompatibleAfter(target))
                    {
                        target.DemoteCurrent();
                        target.currentKey = target.AcquireKey();
                        target.currentLink = null;
                    }
                    else
                    {
                        target.DropCurrentLink();
                        target.pendingStyle = Marker.Secondary;
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
                link = PropagateStyle(link);
            }
            else
            {
                // The key is unchanged, so only an Option1 style can change anything, and it gives
                // up the key together with its link.
                if (target.pendingStyle.IsOption1())
                {
                    if (target.committedLink != null)
                    {
                        target.OnKeyReleased();
                        target.DropCurrentLink();
                    }
                    else if (target.committedKey != null)
                    {
                        target.ReleaseKey(target.committedKey);
                        target.DropCurrentLink();
                    }
                }
                // PropagateStyle runs before the commit below, so its comparison of committedKey
                // and currentKey still sees the old key.
                link = PropagateStyle(link);
            }
            target.committedLink = target.currentLink;
            target.committedKey = target.currentKey;
        }
        return link;
    }

    /// <summary>
    /// DetectCycle's step: it enters a keyed, fully resolved target that has no inputHead mark, and
    /// marks it so the target is entered once.
    /// </summary>
    private static InputLink MarkCycle(InputLink link)
    {
        DataUnit target = link.Target;
        if (target.resolvedCount == target.inputCount && target.committedKey != null && target.inputHead.NextOutput == null)
        {
            target.inputHead.NextOutput = target.inputHead;
            target.resumeLink = link;
            link = target.outputHead;
        }
        return link;
    }

    /// <summary>
    /// ClearCycle's step: it enters a keyed, fully resolved target that has the mark and removes
    /// the mark.
    /// </summary>
    private static InputLink UnmarkCycle(InputLink link)
    {
        DataUnit target = link.Target;
        if (target.resolvedCount == target.inputCount && target.committedKey != null && target.inputHead.NextOutput != null)
        {
            target.inputHead.NextOutput = null;
            target.resumeLink = link;
            link = target.outputHead;
        }
        return link;
    }

    /// <summary>
    /// An input whose source lost its key: the link is unmarked and uncounted, the target drops its
    /// current choice if it came from this link, and a target that held a committed key loses it.
    /// The walk then descends so the loss cascades downstream.
    /// </summary>
    private static InputLink DetachLink(InputLink link)
    {
        DataUnit target = link.Target;
        if (link.Selected || link.Checked)
        {
            link.Selected = false;
            link.Checked = false;
            target.resolvedCount--;
        }
        // A current key without a link is an own key; it does not survive the loss of an input.
        if (target.currentKey != null)
        {
            if (target.currentLink == null)
            {
                target.currentKey = null;
            }
            else if (target.currentLink == link)
            {
                target.currentLink = null;
                target.currentKey = null;
            }
        }
        if (target.committedKey != null)
        {
            if (target.committedLink != null)
            {
                target.OnKeyReleased();
            }
            else
            {
                target.ReleaseKey(target.committedKey);
            }
            target.committedLink = null;
            target.committedKey = null;
            target.resumeLink = link;
            link = target.outputHead;
        }
        return link;
    }

    /// <summary>
    /// Repairs a dirty target's tie marks and descends, so that units further downstream are
    /// repaired too.
    /// </summary>
    private static InputLink RestoreLink(InputLink link)
    {
        DataUnit target = link.Target;
        if (target.reachableDirty)
        {
            target.RestoreMarks();
            target.resumeLink = link;
            link = target.outputHead;
        }
        return link;
    }

    /// <summary>
    /// Walks downstream from this unit. It attaches, updates or detaches each output link and
    /// descends wherever a target's key or style changes. Example: for A→B→C, where A has a new key
    /// kA that fits B and C before them, A→B is attached and committed, the walk descends into B,
    /// then B→C does the same. After C's and B's rings end, the walk returns to A and stops.
    /// </summary>
    private void Propagate()
    {
        if (enabled && committedKey != null && resolvedCount == inputCount)
        {
            InputLink link = outputHead;
            DataUnit source = this;
            DataUnit target = this;
            // The loop never sees a null link; it ends only through the break when it comes back
            // to this unit's sentinel.
            while (link != null)
            {
                link = link.NextOutput;
                source = link.Source;
                target = link.Target;
                if (link == target.outputHead)
                {
                    if (target == this)
                    {
                        break;
                    }
                    // End of a descended target's ring: the walk continues the ring it came from.
                    link = target.resumeLink;
                    target.resumeLink = null;
                }
                else if (source.committedKey != null)
                {
                    if (link.Selected || link.Checked)
                    {
                        link = CommitLink(UpdateLink(link));
                    }
                    else if (target.value != null)
                    {
                        link = CommitLink(AttachLink(link));
                    }
                }
                else if (target != this)
                {
                    link = DetachLink(link);
                }
            }
        }
    }

    private bool HasCycle()
    {
        // ClearCycle always runs after DetectCycle, including after an early true, so the marks
        // DetectCycle placed are walked again and cleared.
        bool found = DetectCycle();
        ClearCycle();
        return found;
    }

    /// <summary>
    /// Walks downstream from this unit through keyed, fully resolved units, marking each with the
    /// inputHead mark so it is entered once. It returns true as soon as an output link leads back
    /// to this unit. A unit without a committed key reports no cycle.
    /// </summary>
    private bool DetectCycle()
    {
        if (committedKey != null)
        {
            InputLink link = outputHead;
            DataUnit target = this;
            while (link != null)
            {
                link = link.NextOutput;
                target = link.Target;
                if (link == target.outputHead)
                {
                    if (target == this)
                    {
                        return false;
                    }
                    link = target.resumeLink;
                    target.resumeLink = null;
                }
                else
                {
                    if (target == this)
                    {
                        return true;
                    }
                    link = MarkCycle(link);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Walks downstream in the same way, entering marked units and removing their mark. It stops
    /// where a link leads back to this unit, the point where DetectCycle returned true.
    /// </summary>
    private void ClearCycle()
    {
        if (committedKey != null)
        {
            InputLink link = outputHead;
            DataUnit target = this;
            while (link != null)
            {
                link = link.NextOutput;
                target = link.Target;
                if (link == target.outputHead)
                {
                    if (target == this)
                    {
                        break;
                    }
                    link = target.resumeLink;
                    target.resumeLink = null;
                }
                else
                {
                    if (target == this)
                    {
                        break;
                    }
                    link = UnmarkCycle(link);
                }
            }
        }
    }

    /// <summary>
    /// Cascades DetachLink over every output of this unit and further down, to every unit that
    /// loses its key as a result.
    /// </summary>
    private void Detach()
    {
        if (committedKey != null)
        {
            InputLink link = outputHead;
            DataUnit target = this;
            while (link != null)
            {
                link = link.NextOutput;
                target = link.Target;
                if (link == target.outputHead)
                {
                    if (target == this)
                    {
                        break;
                    }
                    link = target.resumeLink;
                    target.resumeLink = null;
                }
                else if (target != this)
                {
                    link = DetachLink(link);
                }
            }
        }
    }

    /// <summary>
    /// Skipped entirely unless this unit is dirty. Otherwise it restores this unit's marks and then
    /// those of each dirty unit downstream.
    /// </summary>
    private void RestoreAll()
    {
        if (reachableDirty)
        {
            RestoreMarks();
            InputLink link = outputHead;
            DataUnit target = this;
            while (link != null)
            {
                link = link.NextOutput;
                target = link.Target;
                if (link == target.outputHead)
                {
                    if (target == this)
                    {
                        break;
                    }
                    link = target.resumeLink;
                    target.resumeLink = null;
                }
                else if (target != this)
                {
                    link = RestoreLink(link);
                }
            }
        }
    }

    #endregion

    #region Inner Classes

    /// <summary>Represents a node of the circular list of child units.</summary>
    private class ChildLink
    {
        /// <summary>
        /// Parent and Child are the two ends; in a sentinel both are the owning parent.
        /// </summary>
        public DataUnit Parent;
        public DataUnit Child;
        public ChildLink Next;
        public ChildLink Previous;

        public ChildLink()
        {
        }
    }

    /// <summary>Represents the set of child units.</summary>
    private class ChildSet : IMutableSet, ITermSequence, IEnumerable, ICollection
    {
        /// <summary>
        /// Only the owner is stored; the ring and its count live in the owner's fields.
        /// </summary>
        private DataUnit owner;

        public ChildSet(DataUnit owner)
        {
            this.owner = owner;
        }

        public object SyncRoot
        {
            get
            {
                return owner;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return owner.childCount;
            }
        }

        /// <summary>
        /// A unit already under this owner is left as it is, and a unit under another parent
        /// throws. Moving a unit therefore goes through SetParent, which removes it first.
        /// </summary>
        public void Add(DataUnit unit)
        {
            if (owner.unlockCount == 0)
            {
                throw new InvalidOperationException("The child set of " + owner?.ToString() + " is locked");
            }
            if (unit.parentLink != null)
            {
                if (unit.parentLink.Parent != owner)
                {
                    throw new InvalidOperationException("The parent unit for " + unit?.ToString() + " is already defined as " + unit.parentLink.Parent?.ToString() + " instead of " + owner?.ToString());
                }
            }
            else
            {
                ChildLink head = owner.childHead;
                if (head == null)
                {
                    head = new ChildLink();
                    head.Parent = owner;
                    // The sentinel's Child is the owner, so when a child walk reaches the
                    // sentinel, child.Child resolves to the owner and the walk can recognise the
                    // end of the ring.
                    head.Child = owner;
                    head.Next = head;
                    head.Previous = head;
                    owner.childHead = head;
                }
                // The new node goes right after the sentinel, so the newest child comes first when
                // the ring is walked.
                ChildLink link = new ChildLink();
                link.Parent = owner;
                link.Child = unit;
                link.Previous = head;
                link.Next = head.Next;
                link.Previous.Next = link;
                link.Next.Previous = link;
                unit.parentLink = link;
                owner.childCount++;
                owner.NotifyInput(unit);
                unit.OnParentAdded(owner);
            }
        }

        public void Remove(DataUnit unit)
        {
            if (owner.unlockCount == 0)
            {
                throw new InvalidOperationException("The child set of " + owner?.ToString() + " is locked");
            }
            // Find uses the unit's own parentLink, so the lookup needs no walk.
            ChildLink link = this.Find(unit);
            if (link != null)
            {
                this.Detach(link);
            }
        }

        public void Clear()
        {
            if (owner.unlockCount == 0)
            {
                throw new InvalidOperationException("The child set of " + owner?.ToString() + " is locked");
            }
            if (owner.childHead != null)
            {
                ChildLink head = owner.childHead;
                // Nodes are detached from the front until only the sentinel remains; the sentinel
                // itself is kept.
                while (head.Next != head)
                {
                    this.Detach(head.Next);
                }
            }
        }

        /// <summary>
        /// The node is emptied completely, so an enumerator standing on it cannot move on; the
        /// current child must not be removed during enumeration.
        /// </summary>
        private void Detach(ChildLink link)
        {
            DataUnit unit = link.Child;
            link.Previous.Next = link.Next;
            link.Next.Previous = link.Previous;
            link.Previous = null;
            link.Next = null;
            link.Parent = null;
            link.Child = null;
            owner.childCount--;
            unit.parentLink = null;
            owner.NotifyOutput(unit);
            unit.OnParentRemoved(owner);
        }

        private ChildLink Find(DataUnit unit)
        {
            ChildLink link = unit != null ? unit.parentLink : null;
            if (link == null || link.Parent != owner)
            {
                return null;
            }
            return link;
        }

        public bool Contains(DataUnit unit)
        {
            return this.Find(unit) != null;
        }

        /// <summary>
        /// Writes children in ring order, newest first, starting at index.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (owner.childHead != null)
            {
                ChildLink head = owner.childHead;
                for (ChildLink link = head.Next; link != head; link = link.Next)
                {
                    array.SetValue(link.Child, index++);
                }
            }
        }

        public ITermEnumerator GetTermEnumerator()
        {
            return new ChildEnumerator(owner);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ChildEnumerator(owner);
        }
    }

    private class ChildEnumerator : ITermEnumerator, IEnumerator
    {
        private ChildLink head;
        private ChildLink current;

        public ChildEnumerator(DataUnit owner)
        {
            // The sentinel is read when the enumerator is created. If no child has been added yet,
            // it is null and the enumeration is empty.
            head = owner.childHead;
            current = null;
        }

        public void Reset()
        {
            current = null;
        }

        public bool MoveNext()
        {
            if (head == null)
            {
                return false;
            }
            if (current == null)
            {
                return !((current = head.Next) == head);
            }
            return !((current = current.Next) == head);
        }

        public DataUnit Current()
        {
            return current.Child;
        }

        object IEnumerator.Current
        {
            get
            {
                return current.Child;
            }
        }
    }

    /// <summary>Represents a connection from a source unit to a target unit.</summary>
    private class InputLink
    {
        /// <summary>
        /// Each link lies on two rings at once: the target's input ring and the source's output
        /// ring.
        /// </summary>
        public DataUnit Source;
        public DataUnit Target;
        public InputLink NextInput;
        public InputLink NextOutput;
        public InputLink PreviousInput;
        public InputLink PreviousOutput;
        /// <summary>
        /// Selected and Checked encode the link's standing among its target's resolved inputs, as
        /// RecomputeCurrent describes; both false means unresolved.
        /// </summary>
        public bool Selected;
        public bool Checked;

        public InputLink()
        {
        }
    }

    /// <summary>Represents the set of units connected to the input of the owner.</summary>
    private class InputSet : IMutableSet, ITermSequence, IEnumerable, ICollection
    {
        private DataUnit owner;

        public InputSet(DataUnit owner)
        {
            this.owner = owner;
        }

        public object SyncRoot
        {
            get
            {
                return owner;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return owner.inputCount;
            }
        }

        /// <summary>
        /// Null adds nothing; a disposable enumerator is disposed even if an Add throws.
        /// </summary>
        public void AddRange(ITermSequence units)
        {
            if (units != null)
            {
                ITermEnumerator enumerator = units.GetTermEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        DataUnit unit = enumerator.Current();
                        this.Add(unit);
                    }
                }
                finally
                {
                    IDisposable disposable = (object)enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }

        public void Add(DataUnit unit)
        {
            // Links are added from the side whose ring is shorter to search. When the owner has
            // more inputs than the source has outputs, the source's OutputSet adds the link and
            // scans the source's outputs for a duplicate. The two tests cannot send the call back
            // and forth.
            if (owner.inputCount > unit.outputCount)
            {
                unit.outputs.Add(owner);
                return;
            }
            // The lock checked is the target's, as in OutputSet.Add, so both routes apply the same
            // rule.
            if (owner.unlockCount == 0)
            {
                throw new InvalidOperationException("The input of " + owner?.ToString() + " is locked");
            }
            if (this.Find(unit) == null)
            {
                InputLink link = new InputLink();
                link.Source = unit;
                link.Target = owner;
                // The link is spliced in right after both sentinels, so it comes first when either
                // ring is walked.
                link.PreviousInput = owner.inputHead;
                link.NextInput = owner.inputHead.NextInput;
                link.PreviousInput.NextInput = link;
                link.NextInput.PreviousInput = link;
                link.PreviousOutput = unit.outputHead;
                link.NextOutput = unit.outputHead.NextOutput;
                link.PreviousOutput.NextOutput = link;
                link.NextOutput.PreviousOutput = link;
                owner.inputCount++;
                unit.outputCount++;
                owner.OnInputAdded(unit);
                unit.OnOutputAdded(owner);
            }
        }

        public void Remove(DataUnit unit)
        {
            // Same choice of the shorter search as Add, and again the target's lock is the one
            // checked.
            if (owner.inputCount > unit.outputCount)
            {
                unit.outputs.Remove(owner);
                return;
            }
            if (owner.unlockCount == 0)
            {
                throw new InvalidOperationException("The input of " + owner?.ToString() + " is locked");
            }
            InputLink link = this.Find(unit);
            if (link != null)
            {
                Trace.Assert(link.Source == unit, "slot.inputUnit == unit");
                Trace.Assert(link.Target == owner, "slot.outputUnit == parent");
                this.Detach(link);
            }
        }

        /// <summary>
        /// Both rings are closed over the link, then the link is emptied, so any walk still holding
        /// it cannot go on.
        /// </summary>
        private void Detach(InputLink link)
        {
            DataUnit unit = link.Source;
            link.PreviousInput.NextInput = link.NextInput;
            link.NextInput.PreviousInput = link.PreviousInput;
            link.PreviousOutput.NextOutput = link.NextOutput;
            link.NextOutput.PreviousOutput = link.PreviousOutput;
            link.PreviousInput = null;
            link.NextInput = null;
            link.PreviousOutput = null;
            link.NextOutput = null;
            link.Source = null;
            link.Target = null;
            owner.inputCount--;
            unit.outputCount--;
            owner.OnInputRemoved(unit);
            unit.OnOutputRemoved(owner);
        }

        public void Clear()
        {
            if (owner.unlockCount == 0)
            {
                throw new InvalidOperationException("The input of " + owner?.ToString() + " is locked");
            }
            InputLink head = owner.inputHead;
            while (head.NextInput != head)
            {
                this.Detach(head.NextInput);
            }
        }

        /// <summary>
        /// A linear scan of the input ring, comparing sources by reference.
        /// </summary>
        private InputLink Find(DataUnit unit)
        {
            InputLink head = owner.inputHead;
            for (InputLink link = head.NextInput; link != head; link = link.NextInput)
            {
                if (link.Source == unit)
                {
                    return link;
                }
            }
            return null;
        }

        public bool Contains(DataUnit unit)
        {
            return this.Find(unit) != null;
        }

        public void CopyTo(Array array, int index)
        {
            InputLink head = owner.inputHead;
            for (InputLink link = head.NextInput; link != head; link = link.NextInput)
            {
                array.SetValue(link.Source, index++);
            }
        }

        public ITermEnumerator GetTermEnumerator()
        {
            return new InputEnumerator(owner);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new InputEnumerator(owner);
        }
    }

    /// <summary>Represents the set of units connected to the output of the owner.</summary>
    private class OutputSet : IMutableSet, ITermSequence, IEnumerable, ICollection
    {
        private DataUnit owner;

        public OutputSet(DataUnit owner)
        {
            this.owner = owner;
        }

        public object SyncRoot
        {
            get
            {
                return owner;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return owner.outputCount;
            }
        }

        /// <summary>
        /// The reverse of InputSet.Add: the target's InputSet adds the link when it has fewer
        /// inputs than this owner has outputs.
        /// </summary>
        public void Add(DataUnit unit)
        {
            if (unit.inputCount < owner.outputCount)
            {
                unit.inputs.Add(owner);
                return;
            }
            // The lock checked is the target's, which is the one whose inputs change.
            if (unit.unlockCount == 0)
            {
                throw new InvalidOperationException("The input of " + unit?.ToString() + " is locked");
            }
            if (this.Find(unit) == null)
            {
                InputLink link = new InputLink();
                link.Source = owner;
                link.Target = unit;
                link.PreviousInput = unit.inputHead;
                link.NextInput = unit.inputHead.NextInput;
                link.PreviousInput.NextInput = link;
                link.NextInput.PreviousInput = link;
                link.PreviousOutput = owner.outputHead;
                link.NextOutput = owner.outputHead.NextOutput;
                link.PreviousOutput.NextOutput = link;
                link.NextOutput.PreviousOutput = link;
                owner.outputCount++;
                unit.inputCount++;
                owner.OnOutputAdded(unit);
                unit.OnInputAdded(owner);
            }
        }

        public void Remove(DataUnit unit)
        {
            if (unit.inputCount < owner.outputCount)
            {
                unit.inputs.Remove(owner);
                return;
            }
            if (unit.unlockCount == 0)
            {
                throw new InvalidOperationException("The input of " + unit?.ToString() + " is locked");
            }
            InputLink link = this.Find(unit);
            if (link != null)
            {
                this.Detach(link);
            }
        }

        private void Detach(InputLink link)
        {
            DataUnit unit = link.Target;
            link.PreviousInput.NextInput = link.NextInput;
            link.NextInput.PreviousInput = link.PreviousInput;
            link.PreviousOutput.NextOutput = link.NextOutput;
            link.NextOutput.PreviousOutput = link.PreviousOutput;
            link.PreviousInput = null;
            link.NextInput = null;
            link.PreviousOutput = null;
            link.NextOutput = null;
            link.Source = null;
            link.Target = null;
            owner.outputCount--;
            unit.inputCount--;
            owner.OnOutputRemoved(unit);
            unit.OnInputRemoved(owner);
        }

        public void Clear()
        {
            // Clear checks the owner's own lock and unlinks every output, each time taking the
            // first one after the sentinel.
            if (owner.unlockCount == 0)
            {
                throw new InvalidOperationException("The output of " + owner?.ToString() + " is locked");
            }
            InputLink head = owner.outputHead;
            while (head.NextOutput != head)
            {
                this.Detach(head.NextOutput);
            }
        }

        private InputLink Find(DataUnit unit)
        {
            InputLink head = owner.outputHead;
            for (InputLink link = head.NextOutput; link != head; link = link.NextOutput)
            {
                if (link.Target == unit)
                {
                    return link;
                }
            }
            return null;
        }

        public bool Contains(DataUnit unit)
        {
            return this.Find(unit) != null;
        }

        public void CopyTo(Array array, int index)
        {
            InputLink head = owner.outputHead;
            for (InputLink link = head.NextOutput; link != head; link = link.NextOutput)
            {
                array.SetValue(link.Target, index++);
            }
        }

        public ITermEnumerator GetTermEnumerator()
        {
            return new OutputEnumerator(owner);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new OutputEnumerator(owner);
        }
    }

    private class InputEnumerator : ITermEnumerator, IEnumerator
    {
        private InputLink head;
        private InputLink current;

        public InputEnumerator(DataUnit owner)
        {
            head = owner.inputHead;
            current = null;
        }

        public void Reset()
        {
            current = null;
        }

        /// <summary>
        /// The first call starts after the sentinel; reaching the sentinel again ends the
        /// enumeration.
        /// </summary>
        public bool MoveNext()
        {
            current = current == null ? head.NextInput : current.NextInput;
            return !(current == head);
        }

        public DataUnit Current()
        {
            return current.Source;
        }

        object IEnumerator.Current
        {
            get
            {
                return current.Source;
            }
        }
    }

    private class OutputEnumerator : ITermEnumerator, IEnumerator
    {
        private InputLink head;
        private InputLink current;

        public OutputEnumerator(DataUnit owner)
        {
            head = owner.outputHead;
            current = null;
        }

        public void Reset()
        {
            current = null;
        }

        public bool MoveNext()
        {
            current = current == null ? head.NextOutput : current.NextOutput;
            return !(current == head);
        }

        public DataUnit Current()
        {
            return current.Target;
        }

        object IEnumerator.Current
        {
            get
            {
                return current.Target;
            }
        }
    }

    /// <summary>Represents the units reachable from a start unit.</summary>
    private class ReachableUnits : ITermSequence, IEnumerable
    {
        private DataUnit start;

        /// <summary>
        /// Only the start unit is stored; each enumeration begins again from it.
        /// </summary>
        public ReachableUnits(DataUnit start)
        {
            this.start = start;
        }

        public ITermEnumerator GetTermEnumerator()
        {
            return new ReachableEnumerator(start);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ReachableEnumerator(start);
        }
    }

    private class ReachableEnumerator : ITermEnumerator, IEnumerator
    {
        private static string NullReferenceMessage = "Unexpected null reference has been found at ";
        private static string InvalidReferenceMessage = "Invalid reference has been found at ";

        private DataUnit start;
        private DataUnit current;

        public ReachableEnumerator(DataUnit start)
        {
            this.start = start;
            current = null;
        }

        public void Reset()
        {
            current = null;
        }

        /// <summary>
        /// The first call yields the start unit. Each later call continues from the last unit
        /// yielded: it walks that unit's outputs and yields the next fully resolved unit entered
        /// through its current link.
        /// </summary>
        public bool MoveNext()
        {
            if (current == null)
            {
                current = start;
                return true;
            }
            InputLink link = current.outputHead;
            DataUnit unit = current;
            while (link != null)
            {
                link = link.NextOutput;
                unit = link.Target;
                if (unit.outputHead == link)
                {
                    if (unit == start)
                    {
                        return false;
                    }
                    // At the end of a unit's output ring the walk climbs back through that unit's
                    // currentLink, the link it was entered by, and continues along the previous
                    // unit's ring. This keeps the walk without a stack.
                    link = unit.currentLink;
                }
                else if (unit.resolvedCount == unit.inputCount)
                {
                    if (link.Selected && !unit.reachableDirty)
                    {
                        unit.reachableDirty = true;
                    }
                    // A tied link is settled the first time the walk crosses it. The last tied
                    // link crossed becomes the unit's currentLink and leads into the unit; the
                    // earlier ones end up with the lost marking. So a unit with several tied
                    // inputs is yielded once.
                    if (link.Selected && !link.Checked)
                    {
                        bool only = IsOnlySelected(link);
                        if (only)
                        {
                            unit.currentLink = link;
                        }
                        link.Selected = only;
                        link.Checked = true;
                    }
                    // A link that leads into a unit must be its current link, because the walk
                    // climbs back through currentLink; anything else throws.
                    if (link.Selected && link.Checked)
                    {
                        if (unit.currentLink == null)
                        {
                            throw new InvalidOperationException(NullReferenceMessage + unit?.ToString());
                        }
                        if (unit.currentLink != link)
                        {
                            throw new InvalidOperationException(InvalidReferenceMessage + unit?.ToString());
                        }
                        current = unit;
                        return true;
                    }
                }
            }
            return false;
        }

        public DataUnit Current()
        {
            return current;
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Returns true when no other input of the same target is still selected.
        /// </summary>
        private static bool IsOnlySelected(InputLink link)
        {
            InputLink head = link.Target.inputHead;
            for (InputLink other = head.NextInput; other != head; other = other.NextInput)
            {
                if (other != link && other.Selected)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>Represents a node of the circular list of activations.</summary>
    private class ActivationLink
    {
        /// <summary>
        /// In the sentinel, Unit is null and Owner is the owning unit.
        /// </summary>
        public DataUnit Owner;
        public DataUnit Unit;
        public ActivationState State;
        public ActivationLink Next;
        public ActivationLink Previous;

        public ActivationLink()
        {
        }
    }

    /// <summary>Represents the activated units of the owner, keyed by their domains.</summary>
    private class ActivationSet : IKeyedCollection, ITermSequence, IEnumerable, ICollection
    {
        private DataUnit owner;

        public ActivationSet(DataUnit owner)
        {
            this.owner = owner;
        }

        public object SyncRoot
        {
            get
            {
                return owner;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return owner.activationCount;
            }
        }

        private ActivationLink Attach(DataUnit unit)
        {
            // A unit already in this set is returned as it is, and a unit in another owner's set
            // is refused, so a unit belongs to at most one activation set.
            ActivationLink link = unit.ownActivation;
            if (link == null)
            {
                link = new ActivationLink();
                link.Owner = owner;
                link.Unit = unit;
                // A new unit starts Idle: it is not a child of the owner and its value is not
                // changed.
                link.State = ActivationState.Idle;
                ActivationLink head = owner.activationHead;
                if (head == null)
                {
                    head = new ActivationLink();
                    head.Owner = owner;
                    head.Unit = null;
                    head.State = ActivationState.Idle;
                    head.Next = head;
                    head.Previous = head;
                    owner.activationHead = head;
                }
                link.Previous = head;
                link.Next = head.Next;
                link.Previous.Next = link;
                link.Next.Previous = link;
                owner.activationCount++;
                unit.ownActivation = link;
                owner.OnActivationAdded(unit);
                unit.OnOwnerAdded(owner);
            }
            else if (link.Owner != owner)
            {
                throw new InvalidOperationException();
            }
            return link;
        }

        public void RemoveByKey(Domain key)
        {
            ActivationLink link = this.Find(key);
            if (link != null)
            {
                // Removal only unlinks the node; it does not change the unit's state, parent or
                // value.
                this.Detach(link);
            }
        }

        public void RemoveUnit(DataUnit unit)
        {
            ActivationLink link = this.FindUnit(unit);
            if (link != null)
            {
                this.Detach(link);
            }
        }

        private void Detach(ActivationLink link)
        {
            DataUnit unit = link.Unit;
            link.Previous.Next = link.Next;
            link.Next.Previous = link.Previous;
            link.Previous = null;
            link.Next = null;
            link.Owner = null;
            link.Unit = null;
            owner.activationCount--;
            unit.ownActivation = null;
            owner.OnActivationRemoved(unit);
            unit.OnOwnerRemoved(owner);
        }

        /// <summary>
        /// A linear scan that returns the first unit whose key equals the given one under ==;
        /// newest units come first.
        /// </summary>
        private ActivationLink Find(Domain key)
        {
            if (owner.activationHead != null)
            {
                ActivationLink head = owner.activationHead;
                for (ActivationLink link = head.Next; link != head; link = link.Next)
                {
                    if (link.Unit.GetUnitKey() == key)
                    {
                        return link;
                    }
                }
            }
            return null;
        }

        private ActivationLink FindUnit(DataUnit unit)
        {
            ActivationLink link = unit != null ? unit.ownActivation : null;
            if (link == null || link.Owner != owner)
            {
                return null;
            }
            return link;
        }

        /// <summary>
        /// Used by Insert and Append. Unlike Lookup, it raises no activating or scheduling events
        /// for a new unit.
        /// </summary>
        private ActivationLink FindOrCreate(Domain key)
        {
            ActivationLink link = this.Find(key);
            if (link == null)
            {
                link = this.Attach(owner.CreateInitUnit(key));
            }
            return link;
        }

        /// <summary>
        /// A unit created here stays Idle and announces OnActivating, OnScheduled with a
        /// DeactivationHandler, and OnActivated, in that order. An existing unit is returned
        /// without events.
        /// </summary>
        public DataUnit Lookup(Domain key)
        {
            ActivationLink link = this.Find(key);
            if (link == null)
            {
                link = this.Attach(owner.CreateInitUnit(key));
                link.Unit.OnActivating();
                link.Unit.OnScheduled(new DeactivationHandler(this, link));
                link.Unit.OnActivated();
            }
            return link.Unit;
        }

        /// <summary>
        /// Indexer lookup that never creates a unit; a missing key gives null.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public DataUnit Item(Domain key)
        {
            ActivationLink link = this.Find(key);
            if (link == null)
            {
                return null;
            }
            return link.Unit;
        }

        public bool ContainsKey(Domain key)
        {
            return this.Find(key) != null;
        }

        public bool Contains(DataUnit unit)
        {
            return this.FindUnit(unit) != null;
        }

        /// <summary>
        /// Reports whether the key's unit is Active. The other probes likewise test Idle, Deferred or
        /// Pending, and all give false for a missing key.
        /// </summary>
        public bool IsKeyActive(Domain key)
        {
            return this.IsActive(this.Find(key));
        }

        /// <summary>
        /// True only when the key's unit is attached and Idle.
        /// </summary>
        public bool HasKey(Domain key)
        {
            return this.IsIdle(this.Find(key));
        }

        /// <summary>
        /// True only when the key's unit is attached and Deferred.
        /// </summary>
        public bool IsPresent(Domain key)
        {
            return this.IsDeferred(this.Find(key));
        }

        /// <summary>
        /// True only when the key's unit is attached and Pending.
        /// </summary>
        public bool Has(Domain key)
        {
            return this.IsPending(this.Find(key));
        }

        /// <summary>
        /// True only when this unit is in the set and Active.
        /// </summary>
        public bool Remove2(DataUnit unit)
        {
            return this.IsActive(this.FindUnit(unit));
        }

        /// <summary>
        /// True only when this unit is in the set and Idle.
        /// </summary>
        public bool Contains2(DataUnit unit)
        {
            return this.IsIdle(this.FindUnit(unit));
        }

        public bool IsPresent(DataUnit unit)
        {
            return this.IsDeferred(this.FindUnit(unit));
        }

        public bool Has(DataUnit unit)
        {
            return this.IsPending(this.FindUnit(unit));
        }

        private bool IsActive(ActivationLink link)
        {
            return link != null && link.State == ActivationState.Active;
        }

        private bool IsIdle(ActivationLink link)
        {
            return link != null && link.State == ActivationState.Idle;
        }

        private bool IsDeferred(ActivationLink link)
        {
            return link != null && link.State == ActivationState.Deferred;
        }

        private bool IsPending(ActivationLink link)
        {
            return link != null && link.State == ActivationState.Pending;
        }

        /// <summary>
        /// Key variants: Insert activates and Append defers, both creating the unit when it is
        /// missing. RemoveAt deactivates and Clear makes pending, both ignoring a missing key. The
        /// unit variants below never create anything.
        /// </summary>
        public void Insert(Domain key)
        {
            this.ActivateIfAny(this.FindOrCreate(key));
        }

        public void RemoveAt(Domain key)
        {
            this.DeactivateIfAny(this.Find(key));
        }

        public void Append(Domain key)
        {
            this.DeferIfAny(this.FindOrCreate(key));
        }

        public void Clear(Domain key)
        {
            this.MakePendingIfAny(this.Find(key));
        }

        public void Insert(DataUnit unit)
        {
            this.ActivateIfAny(this.FindUnit(unit));
        }

        public void Remove(DataUnit unit)
        {
            this.DeactivateIfAny(this.FindUnit(unit));
        }

        public void Append(DataUnit unit)
        {
            this.DeferIfAny(this.FindUnit(unit));
        }

        public void Clear(DataUnit unit)
        {
            this.MakePendingIfAny(this.FindUnit(unit));
        }

        private void ActivateIfAny(ActivationLink link)
        {
            if (link != null)
            {
                this.Activate(link);
            }
        }

        private void DeactivateIfAny(ActivationLink link)
        {
            if (link != null)
            {
                this.Deactivate(link);
            }
        }

        private void DeferIfAny(ActivationLink link)
        {
            if (link != null)
            {
                this.Defer(link);
            }
        }

        private void MakePendingIfAny(ActivationLink link)
        {
            if (link != null)
            {
                this.MakePending(link);
            }
        }

        /// <summary>
        /// Moves to Idle. A Pending unit loses its value, an Active one leaves the owner's
        /// children, and a Deferred one loses both.
        /// </summary>
        private void Deactivate(ActivationLink link)
        {
            if (link.State != ActivationState.Idle)
            {
                owner.scope.DecrementDepth();
                switch (link.State)
                {
                    case ActivationState.Pending:
                        link.State = ActivationState.Idle;
                        link.Unit.ApplyValue(null);
                        break;
                    case ActivationState.Active:
                        link.State = ActivationState.Idle;
                        owner.unlockCount += 1;
                        owner.GetChildren().Remove(link.Unit);
                        owner.unlockCount -= 1;
                        break;
                    case ActivationState.Deferred:
                        link.State = ActivationState.Idle;
                        link.Unit.ApplyValue(null);
                        owner.unlockCount += 1;
                        owner.GetChildren().Remove(link.Unit);
                        owner.unlockCount -= 1;
                        break;
                }
                owner.OnActivationDeactivated(link.Unit);
                owner.scope.MarkClosed();
            }
        }

        /// <summary>
        /// Moves to Pending: the unit gets the owner's partial value and, if it was a child, stops
        /// being one.
        /// </summary>
        private void MakePending(ActivationLink link)
        {
            if (link.State != ActivationState.Pending)
            {
                owner.scope.DecrementDepth();
                switch (link.State)
                {
                    case ActivationState.Idle:
                        link.State = ActivationState.Pending;
                        link.Unit.ApplyValue(owner.ComputeValue(false));
                        break;
                    case ActivationState.Active:
                    case ActivationState.Deferred:
                        link.State = ActivationState.Pending;
                        link.Unit.ApplyValue(owner.ComputeValue(false));
                        owner.unlockCount++;
                        owner.GetChildren().Remove(link.Unit);
                        owner.unlockCount--;
                        break;
                }
                owner.OnActivationPending(link.Unit);
                owner.scope.MarkClosed();
            }
        }

        /// <summary>
        /// Moves to Active: the unit becomes a child of the owner. A Pending or Deferred unit loses
        /// its computed value.
        /// </summary>
        private void Activate(ActivationLink link)
        {
            if (link.State != ActivationState.Active)
            {
                owner.scope.DecrementDepth();
                switch (link.State)
                {
                    case ActivationState.Idle:
                        link.State = ActivationState.Active;
                        owner.unlockCount++;
                        owner.GetChildren().Add(link.Unit);
                        owner.unlockCount--;
                        break;
                    case ActivationState.Pending:
                        link.State = ActivationState.Active;
                        owner.unlockCount++;
                        owner.GetChildren().Add(link.Unit);
                        owner.unlockCount--;
                        link.Unit.ApplyValue(null);
                        break;
                    case ActivationState.Deferred:
                        link.State = ActivationState.Active;
                        link.Unit.ApplyValue(null);
                        break;
                }
                owner.OnActivationActivated(link.Unit);
                owner.scope.MarkClosed();
            }
        }

        /// <summary>
        /// Moves to Deferred: the unit gets the owner's full value and becomes a child if it was
        /// not one.
        /// </summary>
        private void Defer(ActivationLink link)
        {
            if (link.State != ActivationState.Deferred)
            {
                owner.scope.DecrementDepth();
                switch (link.State)
                {
                    case ActivationState.Idle:
                    case ActivationState.Pending:
                        link.State = ActivationState.Deferred;
                        owner.unlockCount++;
                        owner.GetChildren().Add(link.Unit);
                        owner.unlockCount--;
                        link.Unit.ApplyValue(owner.ComputeValue(true));
                        break;
                    case ActivationState.Active:
                        link.State = ActivationState.Deferred;
                        link.Unit.ApplyValue(owner.ComputeValue(true));
                        break;
                }
                owner.OnActivationDeferred(link.Unit);
                owner.scope.MarkClosed();
            }
        }

        public void CopyTo(Array array, int index)
        {
            if (owner.activationHead != null)
            {
                ActivationLink head = owner.activationHead;
                for (ActivationLink link = head.Next; link != head; link = link.Next)
                {
                    array.SetValue(link.Unit, index++);
                }
            }
        }

        /// <summary>Recompute the values of the deferred and pending activations.</summary>
        public void RefreshValues()
        {
            // Active and Idle units are left as they are. Each deferred or pending unit gets a
            // fresh value from the owner's current state.
            if (owner.activationHead != null)
            {
                ActivationLink head = owner.activationHead;
                for (ActivationLink link = head.Next; link != head; link = link.Next)
                {
                    if (link.State == ActivationState.Deferred)
                    {
                        link.Unit.ApplyValue(owner.ComputeValue(true));
                    }
                    else if (link.State == ActivationState.Pending)
                    {
                        link.Unit.ApplyValue(owner.ComputeValue(false));
                    }
                }
            }
        }

        public ITermEnumerator GetTermEnumerator()
        {
            return new ActivationEnumerator(owner);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ActivationEnumerator(owner);
        }

        /// <summary>
        /// Runnable passed with OnScheduled when Lookup creates a unit. When run, it moves that
        /// unit to Pending only if the unit has been started and is still Idle.
        /// </summary>
        private class DeactivationHandler : IRunnable
        {
            private ActivationSet set;
            private ActivationLink link;

            public DeactivationHandler(ActivationSet set, ActivationLink link)
            {
                this.set = set;
                this.link = link;
            }

            public void Run()
            {
                if (DataUnit.IsFlagged(link.Unit) && link.State == ActivationState.Idle)
                {
                    // The unit's priority is one higher while it takes its value, and it is
                    // changed without events.
                    link.Unit.priority++;
                    set.MakePendingIfAny(link);
                    link.Unit.priority--;
                }
            }

            public override string ToString()
            {
                return "Deactivation";
            }
        }
    }

    private class ActivationEnumerator : ITermEnumerator, IEnumerator
    {
        private ActivationLink head;
        private ActivationLink current;

        public ActivationEnumerator(DataUnit owner)
        {
            // As with ChildEnumerator, a set with no sentinel yet enumerates as empty.
            head = owner.activationHead;
            current = null;
        }

        public void Reset()
        {
            current = null;
        }

        public bool MoveNext()
        {
            if (head == null)
            {
                return false;
            }
            if (current == null)
            {
                return !((current = head.Next) == head);
            }
            return !((current = current.Next) == head);
        }

        public DataUnit Current()
        {
            return current.Unit;
        }

        object IEnumerator.Current
        {
            get
            {
                return current.Unit;
            }
        }
    }

    /// <summary>
    /// These states fix where a unit stands. Active and Deferred units are children of the owner;
    /// Idle and Pending units are not. A Deferred unit holds ComputeValue(true) and a Pending unit
    /// ComputeValue(false). Moves into Idle or Active clear the value, except Idle to Active and
    /// Active to Idle, which leave it.
    /// </summary>
    private enum ActivationState : int
    {
        Idle = 0,
        Pending = 1,
        Active = 2,
        Deferred = 3,
    }

    #endregion
}
