/*
 * Exposes a ranged value held in a range object: start, position, length and value can be read and
 * set, while minimum and maximum can only be read. Each setter compares the new number with the
 * current one. Only when they differ does it raise Changing, write to the range and then raise
 * Changed, and the base class change bracket opens and closes inside those two events. IsLocked
 * and CreateContext are hooks for subclasses and the base class.
 */
using App.Diagrams.Links;
using Collections;
using Diagrams.Parameters;

namespace Adapters;

/// <summary>
/// A source of a ranged value that notifies about its changes.
/// </summary>
public abstract partial class ValueSource : ParameterModel
{
    #region Events

    /// <summary>
    /// Raised before a change.
    /// </summary>
    public event RectangleChangedHandler Changing;

    /// <summary>
    /// Raised after a change.
    /// </summary>
    public event RectangleChangedHandler Changed;

    /// <summary>
    /// Raise the <see cref="Changing"/> event.
    /// </summary>
    protected virtual void OnChanging(BorderFlags flags)
    {
        if (Changing != null)
        {
            Changing(this, flags);
        }
    }

    /// <summary>
    /// Raise the <see cref="Changed"/> event.
    /// </summary>
    protected virtual void OnChanged(BorderFlags flags)
    {
        if (Changed != null)
        {
            Changed(this, flags);
        }
    }

    /// <summary>
    /// Listeners are told first and the base change bracket opens afterwards, so Changing handlers
    /// run before BeginChange and still see the old value.
    /// </summary>
    private void RaiseChanging(BorderFlags flags)
    {
        OnChanging(flags);
        BeginChange(flags);
    }

    /// <summary>
    /// Mirrors RaiseChanging in reverse: the change bracket closes before Changed fires, so
    /// handlers run after the change has ended.
    /// </summary>
    private void RaiseChanged(BorderFlags flags)
    {
        EndChange(flags);
        OnChanged(flags);
    }

    #endregion Events

    #region Properties

    public double GetStart()
    {
        return range.GetStart();
    }

    public void SetStart(double value)
    {
        // Because the test uses !=, setting NaN always counts as a change and raises both events,
        // even when the start is already NaN.
        if (range.GetStart() != value)
        {
            RaiseChanging(BorderFlags.Start);
            range.SetStart(value);
            RaiseChanged(BorderFlags.Start);
        }
    }

    public double GetMinimum()
    {
        return range.GetMinimum();
    }

    public double GetPosition()
    {
        return range.GetPosition();
    }

    public void SetPosition(double value)
    {
        if (range.GetPosition() != value)
        {
            RaiseChanging(BorderFlags.Position);
            range.SetPosition(value);
            RaiseChanged(BorderFlags.Position);
        }
    }

    public double GetMaximum()
    {
        return range.GetMaximum();
    }

    public double GetLength()
    {
        return range.GetLength();
    }

    public void SetLength(double value)
    {
        if (range.GetLength() != value)
        {
            RaiseChanging(BorderFlags.Length);
            range.SetLength(value);
            RaiseChanged(BorderFlags.Length);
        }
    }

    public double GetValue()
    {
        return range.GetValue();
    }

    public void SetValue(double value)
    {
        if (range.GetValue() != value)
        {
            RaiseChanging(BorderFlags.Value);
            range.SetValue(value);
            RaiseChanged(BorderFlags.Value);
        }
    }

    /// <summary>
    /// Whether the source is locked.
    /// </summary>
    protected virtual bool IsLocked()
    {
        return false;
    }

    #endregion Properties

    #region Inheritance Members

    /// <inheritdoc/>
    protected override ViewHandle CreateContext()
    {
        return new ValueContext(this);
    }

    #endregion Inheritance Members
}
