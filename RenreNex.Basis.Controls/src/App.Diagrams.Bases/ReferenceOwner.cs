using System;

using App.Diagrams.Links;
using ShapeRendering;

namespace App.Diagrams.Bases;

/// <summary>
/// A shape element that owns a reference binding.
/// </summary>
public abstract class ReferenceOwner : ShapeElement
{
    #region Fields

    private ReferenceBinding binding;
    private bool isReady;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Create a new reference owner.
    /// </summary>
    /// <param name="name">The element name.</param>
    public ReferenceOwner(string name) : base(name)
    {
    }

    #endregion Constructors

    #region Events

    /// <summary>
    /// Raised when the state changes.
    /// </summary>
    public event EventHandler StateChanged;

    /// <summary>
    /// Raised when the element is renamed.
    /// </summary>
    public event EventHandler Renamed;

    #endregion Events

    #region Public Functions

    /// <summary>
    /// Return the reference binding.
    /// </summary>
    public ReferenceBinding GetBinding()
    {
        return binding;
    }

    /// <summary>
    /// Whether the element is enabled.
    /// </summary>
    public virtual bool IsEnabled()
    {
        return false;
    }

    #endregion Public Functions

    #region Private and Protected Functions

    /// <summary>
    /// Raise the <see cref="StateChanged"/> event.
    /// </summary>
    protected virtual void OnStateChanged(EventArgs e)
    {
        // StateChanged is raised only when it has subscribers.
        if (StateChanged != null)
        {
            StateChanged(this, e);
        }
    }

    /// <summary>
    /// Raise the <see cref="Renamed"/> event.
    /// </summary>
    protected virtual void OnRenamed(EventArgs e)
    {
        // Renamed is raised only when it has subscribers.
        if (Renamed != null)
        {
            Renamed(this, e);
        }
    }

    /// <summary>
    /// Whether the element is ready.
    /// </summary>
    protected bool IsReady()
    {
        return isReady;
    }

    /// <summary>
    /// Called on initialization.
    /// </summary>
    protected virtual void OnInitialize(EventArgs e)
    {
    }

    #endregion Private and Protected Functions
}
