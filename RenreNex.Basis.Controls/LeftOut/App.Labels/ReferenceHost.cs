using System;
using Diagram;

namespace App.Labels;

/// <summary>
/// Represents an abstract host of a reference node.
/// </summary>
public abstract class ReferenceHost : ReferenceHostBase
{
    /// <summary>
    /// Instantiates the host by the specified text of label.
    /// </summary>
    public ReferenceHost(string labelText) : base(labelText)
    {
    }

    /// <summary>
    /// Gets the hosted reference.
    /// </summary>
    public ReferenceNode? GetReference()
    {
        return mReference;
    }

    #region Events

    /// <summary>
    /// Raised when the node has changed.
    /// </summary>
    public event EventHandler? NodeChanged;

    /// <summary>
    /// Raised when the node has been removed.
    /// </summary>
    public event EventHandler? NodeRemoved;

    /// <summary>
    /// Raises the <see cref="NodeChanged"/> event.
    /// </summary>
    protected virtual void RaiseNodeChanged(EventArgs e)
    {
        // Handlers run synchronously on the raising thread.
        if (NodeChanged != null)
            NodeChanged(this, e);
    }

    /// <summary>
    /// Raises the <see cref="NodeRemoved"/> event.
    /// </summary>
    protected virtual void RaiseNodeRemoved(EventArgs e)
    {
        if (NodeRemoved != null)
            NodeRemoved(this, e);
    }

    #endregion

    /// <summary>
    /// Gets a value indicating whether the host is suspended.
    /// </summary>
    protected bool IsSuspended()
    {
        return mSuspended;
    }

    /// <summary>
    /// Called when the host is reset.
    /// </summary>
    protected virtual void OnReset(EventArgs e)
    {
    }

    /// <summary>
    /// Gets a value indicating whether the host can be linked.
    /// </summary>
    public virtual bool IsLinkable()
    {
        // Hosts are not linkable unless a derived class overrides this.
        return false;
    }

    private ReferenceNode? mReference;
    private bool mSuspended;
}
