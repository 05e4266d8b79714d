using System;
using b;
using b.f;
using e;
using h;

namespace Shapes;

/// <summary>
/// Represents an abstract rectangle whose position and size changes are recorded.
/// </summary>
public abstract partial class RectangleBase : LayoutElementBase
{
    #region Events

    /// <summary>
    /// Raised when a member of the rectangle is a subject to change.
    /// </summary>
    public event RectangleChangedHandler? PropertyChanging;

    /// <summary>
    /// Raised when a member of the rectangle has changed.
    /// </summary>
    public event RectangleChangedHandler? PropertyChanged;

    /// <summary>
    /// Raises the <see cref="PropertyChanging"/> event.
    /// </summary>
    protected virtual void OnPropertyChanging(RectangleMember member)
    {
        if (PropertyChanging != null)
            PropertyChanging(this, member);
    }

    /// <summary>
    /// Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    protected virtual void OnPropertyChanged(RectangleMember member)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, member);
    }

    /// <summary>
    /// The changing event fires before the old value is captured, so a handler that alters the
    /// bounds changes what gets recorded as the old value.
    /// </summary>
    private void NotifyChanging(RectangleMember member)
    {
        OnPropertyChanging(member);
        RecordOldValue(member);
    }

    /// <summary>
    /// The new value is recorded before PropertyChanged fires, so the change is already in the
    /// record when handlers run.
    /// </summary>
    private void NotifyChanged(RectangleMember member)
    {
        RecordNewValue(member);
        OnPropertyChanged(member);
    }

    #endregion

    #region Changes

    private void RecordOldValue(RectangleMember member)
    {
        // Nothing is recorded while not recording, but the events in NotifyChanging and
        // NotifyChanged still fire.
        if (IsRecording())
        {
            switch (member)
            {
                case RectangleMember.Left:
                    // The old-value constructors take the value first and the rectangle second;
                    // the new-value ones reverse that order, which is how each change tells which
                    // side it holds.
                    RecordChange(new LeftChange(mBounds.LeftValue(), this));
                    return;
                case RectangleMember.Top:
                    RecordChange(new TopChange(mBounds.TopValue(), this));
                    return;
                case RectangleMember.Width:
                    RecordChange(new WidthChange(mBounds.GetWidth(), this));
                    return;
                case RectangleMember.Height:
                    RecordChange(new HeightChange(mBounds.GetHeight(), this));
                    return;
                case RectangleMember.Right:
                    RecordChange(new RightChange(mBounds.RightValue(), this));
                    return;
                case RectangleMember.Bottom:
                    RecordChange(new BottomChange(mBounds.BottomValue(), this));
                    return;
                case RectangleMember.Geometry:
                    // The whole bounds value is captured here, not a single side.
                    RecordChange(new GeometryChange(mBounds, this));
                    return;
                default:
                    // Every member needs a case here and in RecordNewValue; an unhandled member
                    // throws only while recording.
                    throw new InvalidOperationException("Invalid rectangle member: " + member.ToString());
            }
        }
    }

    private void RecordNewValue(RectangleMember member)
    {
        if (IsRecording())
        {
            switch (member)
            {
                case RectangleMember.Left:
                    RecordChange(new LeftChange(this, mBounds.LeftValue()));
                    return;
                case RectangleMember.Top:
                    RecordChange(new TopChange(this, mBounds.TopValue()));
                    return;
                case RectangleMember.Width:
                    RecordChange(new WidthChange(this, mBounds.GetWidth()));
                    return;
                case RectangleMember.Height:
                    RecordChange(new HeightChange(this, mBounds.GetHeight()));
                    return;
                case RectangleMember.Right:
                    RecordChange(new RightChange(this, mBounds.RightValue()));
                    return;
                case RectangleMember.Bottom:
                    RecordChange(new BottomChange(this, mBounds.BottomValue()));
                    return;
                case RectangleMember.Geometry:
                    RecordChange(new GeometryChange(this, mBounds));
                    return;
                default:
                    throw new InvalidOperationException("Invalid rectangle member: " + member.ToString());
            }
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the left side.
    /// </summary>
    public double GetLeft()
    {
        return mBounds.GetLeft();
    }

    /// <summary>
    /// Sets the left side.
    /// </summary>
    public void SetLeft(double value)
    {
        // A write of an equal value returns early, raising no events and recording no change.
        if (mBounds.GetLeft() != value)
        {
            NotifyChanging(RectangleMember.Left);
            mBounds.SetLeft(value);
            NotifyChanged(RectangleMember.Left);
        }
    }

    /// <summary>
    /// Gets the right side.
    /// </summary>
    public double GetRight()
    {
        return mBounds.GetRight();
    }

    /// <summary>
    /// Gets the top side.
    /// </summary>
    public double GetTop()
    {
        return mBounds.GetTop();
    }

    /// <summary>
    /// Sets the top side.
    /// </summary>
    public void SetTop(double value)
    {
        if (mBounds.GetTop() != value)
        {
            NotifyChanging(RectangleMember.Top);
            mBounds.SetTop(value);
            NotifyChanged(RectangleMember.Top);
        }
    }

    /// <summary>
    /// Gets the bottom side.
    /// </summary>
    public double GetBottom()
    {
        return mBounds.GetBottom();
    }

    /// <summary>
    /// Gets the width.
    /// </summary>
    public double GetWidth()
    {
        return mBounds.GetWidth();
    }

    /// <summary>
    /// Sets the width.
    /// </summary>
    public void SetWidth(double value)
    {
        if (mBounds.GetWidth() != value)
        {
            NotifyChanging(RectangleMember.Width);
            mBounds.SetWidth(value);
            NotifyChanged(RectangleMember.Width);
        }
    }

    /// <summary>
    /// Gets the height.
    /// </summary>
    public double GetHeight()
    {
        return mBounds.GetHeight();
    }

    /// <summary>
    /// Sets the height.
    /// </summary>
    public void SetHeight(double value)
    {
        if (mBounds.GetHeight() != value)
        {
            NotifyChanging(RectangleMember.Height);
            mBounds.SetHeight(value);
            NotifyChanged(RectangleMember.Height);
        }
    }

    /// <summary>
    /// Gets a value indicating whether the rectangle is locked.
    /// </summary>
    protected virtual bool IsLocked()
    {
        return false;
    }

    private RectangleBounds mBounds;

    #endregion

    #region Appearance

    /// <summary>
    /// Creates an adapter of the rectangle.
    /// </summary>
    protected override ViewAdapter CreateAdapter()
    {
        return new RectangleAdapter(this);
    }

    #endregion
}
