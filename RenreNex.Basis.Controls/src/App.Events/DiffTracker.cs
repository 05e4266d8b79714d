/*
 * Captures, at creation, how a target selection differs from the adapter's current one, and later
 * applies, activates or reverts the change. Create builds the tracker and runs Initialize, which
 * compares five state flags and builds a ListSynchronizer. Sync switches the adapter's selection
 * to the target when needed, and Revert undoes the synchronizer and raises one adapter
 * notification for each flag that differed. ParameterKey provides named key objects.
 */
using App.Contexts;
using App.TreeNodes;
using Nodes;

namespace App.Events;

internal class DiffTracker
{
    private ModelAdapter adapter;

    /// <summary>
    /// The target selection; may be null, which stands for the adapter's source.
    /// </summary>
    private CacheBase selection;

    private CacheBase effectiveSource;

    private CacheBase effectiveTarget;

    /// <summary>
    /// The flags are computed once in Initialize, so they describe the state at creation even if
    /// the caches change later.
    /// </summary>
    private bool differsB;

    private bool differsC;

    private bool differsD;

    private bool differsE;

    private bool differsF;

    private ListSynchronizer synchronizer;

    public ModelAdapter Source
    {
        get
        {
            return this.adapter;
        }
    }

    public TrackedCollectionBase SourceState
    {
        get
        {
            return this.adapter.Source();
        }
    }

    public CacheBase Target
    {
        get
        {
            return this.selection;
        }
    }

    public CacheBase EffectiveSource
    {
        get
        {
            return this.effectiveSource;
        }
    }

    public CacheBase EffectiveTarget
    {
        get
        {
            return this.effectiveTarget;
        }
    }

    public bool DiffersB
    {
        get
        {
            return this.differsB;
        }
    }

    public bool DiffersC
    {
        get
        {
            return this.differsC;
        }
    }

    public bool DiffersD
    {
        get
        {
            return this.differsD;
        }
    }

    public bool DiffersE
    {
        get
        {
            return this.differsE;
        }
    }

    public bool DiffersF
    {
        get
        {
            return this.differsF;
        }
    }

    private DiffTracker(ModelAdapter adapter, CacheBase selection)
    {
        this.adapter = adapter;
        this.selection = selection;
    }

    public static DiffTracker Create(ModelAdapter adapter, CacheBase selection)
    {
        var tracker = new DiffTracker(adapter, selection);
        tracker.Initialize();
        return tracker;
    }

    /// <summary>
    /// A null selection on either side stands for the adapter's source. Example: with no current
    /// selection and a target that is locked while the source is not, effectiveSource is the source
    /// and only differsD becomes true.
    /// </summary>
    private void Initialize()
    {
        var source = this.adapter.Source();
        this.effectiveSource = this.adapter.CurrentSelection() is null ? source : this.adapter.CurrentSelection();
        this.effectiveTarget = this.selection is null ? source : this.selection;
        this.differsB = (this.effectiveSource.IsLoaded() != this.effectiveTarget.IsLoaded());
        this.differsC = (this.effectiveSource.IsEmpty() != this.effectiveTarget.IsEmpty());
        this.differsD = (this.effectiveSource.IsLocked != this.effectiveTarget.IsLocked);
        this.differsE = (this.effectiveSource.IsSuspended != this.effectiveTarget.IsSuspended);
        this.differsF = (this.effectiveSource.IsReferenced != this.effectiveTarget.IsReferenced);
        // selection is cast to StorageItem, so a non-null target must be one; a null target is
        // passed as null.
        this.synchronizer = ListSynchronizer.Create(this.adapter, (App.Contexts.StorageItem)this.selection);
    }

    public void Apply()
    {
        this.synchronizer.Apply();
    }

    /// <summary>
    /// Calls ChangeSelection and NotifySelectionChanged only when the target is a different object
    /// from the current selection; the synchronizer is activated either way.
    /// </summary>
    public void Sync()
    {
        var current = this.selection;
        var previous = this.adapter.CurrentSelection();
        if (!ReferenceEquals(current, previous))
        {
            this.adapter.ChangeSelection(this.selection);
            this.adapter.NotifySelectionChanged();
        }

        this.synchronizer.Activate();
    }

    /// <summary>
    /// Notifications are raised only for flags that differed at creation, in the order F, E, D, C,
    /// B, after the synchronizer has reverted.
    /// </summary>
    public void Revert()
    {
        this.synchronizer.Revert();
        if (this.differsF)
        {
            this.adapter.NotifyRefreshed();
        }

        if (this.differsE)
        {
            this.adapter.NotifyStatusChanged();
        }

        if (this.differsD)
        {
            this.adapter.NotifyComponentsChanged();
        }

        if (this.differsC)
        {
            this.adapter.NotifyFoldersChanged();
        }

        if (this.differsB)
        {
            this.adapter.NotifyItemsChanged();
        }
    }
}

/// <summary>
/// A named key whose ToString returns its name; with no Equals override, keys compare by reference,
/// so only the same instance matches.
/// </summary>
public class ParameterKey
{
    public static readonly ParameterKey ParameterName = new ParameterKey("ParameterName");

    public static readonly ParameterKey ParameterTarget = new ParameterKey("ParameterTarget");

    public static readonly ParameterKey ParameterState = new ParameterKey("ParameterState");

    private string name;

    public ParameterKey(string name)
    {
        this.name = name;
    }

    public override string ToString()
    {
        return this.name;
    }
}
