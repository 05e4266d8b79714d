namespace StockFlow.Labels;

/// <summary>
/// This is a base class for all shapes whose location and dimensions can be manipulated.
/// </summary>
public abstract partial class ShapeBase : global::App.Containers.ConnectableElementBase
{
    #region Private events

    /// <summary>
    /// This event is raised when one of the shape parameters is about to change.
    /// </summary>
    private event global::ShapeParameters.ShapeEventHandler RectangleChanging;

    /// <summary>
    /// This event is raised after the shape parameters have changed.
    /// </summary>
    private event global::ShapeParameters.ShapeEventHandler RectangleChanged;

    #endregion // Private events

    #region Declaration Section

    /// <summary>
    /// Add a handler to the "RectangleChanging" event handlers list.
    /// </summary>
    /// <param name="handler"> The handler to add. </param>
    public void AddChanging(global::ShapeParameters.ShapeEventHandler handler)
    {
        // Lock-free add: the combined delegate is swapped in only if the field still holds the
        // list this loop read, otherwise the loop retries with the newer list, so a concurrent add
        // or remove is never lost.
        global::ShapeParameters.ShapeEventHandler previous;
        global::ShapeParameters.ShapeEventHandler current = RectangleChanging;

        do
        {
            previous = current;
            global::ShapeParameters.ShapeEventHandler updated
                = (global::ShapeParameters.ShapeEventHandler)System.Delegate.Combine(
                    previous, handler);
            // CompareExchange returns the value the field held before the call; matching the
            // snapshot means this update went in and the loop ends.
            current = System.Threading.Interlocked.
                CompareExchange<global::ShapeParameters.ShapeEventHandler>(
                    ref RectangleChanging, updated, previous);
        }
        while (current != (object)previous);
    }

    /// <summary>
    /// Remove a handler from the "RectangleChanging" event handlers list.
    /// </summary>
    /// <param name="handler"> The handler to remove. </param>
    public void RemoveChanging(global::ShapeParameters.ShapeEventHandler handler)
    {
        // Same retry scheme as AddChanging; removing a handler that is not in the list leaves the
        // delegate unchanged, and the loop still ends after one pass.
        global::ShapeParameters.ShapeEventHandler previous;
        global::ShapeParameters.ShapeEventHandler current = RectangleChanging;

        do
        {
            previous = current;
            global::ShapeParameters.ShapeEventHandler updated
                = (global::ShapeParameters.ShapeEventHandler)System.Delegate.Remove(
                    previous, handler);
            current = System.Threading.Interlocked.
                CompareExchange<global::ShapeParameters.ShapeEventHandler>(
                    ref RectangleChanging, updated, previous);
        }
        while (current != (object)previous);
    }

    /// <summary>
    /// Add a handler to the "RectangleChanged" event handlers list.
    /// </summary>
    /// <param name="handler"> The handler to add. </param>
    public void AddChanged(global::ShapeParameters.ShapeEventHandler handler)
    {
        global::ShapeParameters.ShapeEventHandler previous;
        global::ShapeParameters.ShapeEventHandler current = RectangleChanged;

        do
        {
            previous = current;
            global::ShapeParameters.ShapeEventHandler updated
                = (global::ShapeParameters.ShapeEventHandler)System.Delegate.Combine(
                    previous, handler);
            current = System.Threading.Interlocked.
                CompareExchange<global::ShapeParameters.ShapeEventHandler>(
                    ref RectangleChanged, updated, previous);
        }
        while (current != (object)previous);
    }

    /// <summary>
    /// Remove a handler from the "RectangleChanged" event handlers list.
    /// </summary>
    /// <param name="handler"> The handler to remove. </param>
    public void RemoveChanged(global::ShapeParameters.ShapeEventHandler handler)
    {
        // Same retry scheme as RemoveChanging, applied to the RectangleChanged list.
        global::ShapeParameters.ShapeEventHandler previous;
        global::ShapeParameters.ShapeEventHandler current = RectangleChanged;

        do
        {
            previous = current;
            global::ShapeParameters.ShapeEventHandler updated
                = (global::ShapeParameters.ShapeEventHandler)System.Delegate.Remove(
                    previous, handler);
            current = System.Threading.Interlocked.
                CompareExchange<global::ShapeParameters.ShapeEventHandler>(
                    ref RectangleChanged, updated, previous);
        }
        while (current != (object)previous);
    }

    /// <summary>
    /// This method fires the "RectangleChanging" event.
    /// </summary>
    /// <param name="property"> The shape parameter that is about to change. </param>
    protected virtual void OnChanging(global::ShapeParameters.ShapeProperty property)
    {
        // The field is read twice, so a handler removed on another thread between the check and
        // the call could leave it null at the call.
        if (this.RectangleChanging != null)
        {
            this.RectangleChanging(this, property);
        }
    }

    /// <summary>
    /// This method fires the "RectangleChanged" event.
    /// </summary>
    /// <param name="property"> The shape parameter that has changed. </param>
    protected virtual void OnChanged(global::ShapeParameters.ShapeProperty property)
    {
        if (this.RectangleChanged != null)
        {
            this.RectangleChanged(this, property);
        }
    }

    /// <summary>
    /// Order matters: outside listeners hear of the change before the undo command with the old
    /// value is pushed.
    /// </summary>
    private void OnBeforeMemberChanged(global::ShapeParameters.ShapeProperty property)
    {
        this.OnChanging(property);
        this.OnViewChanging(property);
    }

    /// <summary>
    /// Mirror order of OnBeforeMemberChanged: the command with the new value is pushed first, then
    /// outside listeners hear of it, so they see the command stack already updated.
    /// </summary>
    private void OnAfterMemberChanged(global::ShapeParameters.ShapeProperty property)
    {
        this.OnViewChanged(property);
        this.OnChanged(property);
    }

    /// <summary>
    /// Shapes without a view push no undo command; only the events fire.
    /// </summary>
    private void OnViewChanging(global::ShapeParameters.ShapeProperty property)
    {
        if (base.HasView())
        {
            switch (property)
            {
            case global::ShapeParameters.ShapeProperty.X:
                // Before the change, the command is built as (old value, shape), which captures
                // the value that is about to be replaced.
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateXCommand(_rectangle.X, this));
                return;
            case global::ShapeParameters.ShapeProperty.Y:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateYCommand(_rectangle.Y, this));
                return;
            case global::ShapeParameters.ShapeProperty.Width:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateWidthCommand(_rectangle.Width, this));
                return;
            case global::ShapeParameters.ShapeProperty.Height:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateHeightCommand(_rectangle.Height, this));
                return;
            case global::ShapeParameters.ShapeProperty.RadiusX:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateRadiusXCommand(_rectangle.RadiusX, this));
                return;
            case global::ShapeParameters.ShapeProperty.RadiusY:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateRadiusYCommand(_rectangle.RadiusY, this));
                return;
            // All covers a change to the whole rectangle and captures every member in a single
            // command.
            case global::ShapeParameters.ShapeProperty.All:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateRectangleCommand(_rectangle, this));
                return;
            default:
                // Any ShapeProperty value not listed here throws, but only while a view exists.
                throw new System.InvalidOperationException(
                    "Invalid rectangle member: " + property.ToString());
            }
        }
    }

    private void OnViewChanged(global::ShapeParameters.ShapeProperty property)
    {
        if (base.HasView())
        {
            switch (property)
            {
            case global::ShapeParameters.ShapeProperty.X:
                // After the change, the argument order is reversed to (shape, new value), which
                // selects the overload that records the value just set.
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateXCommand(this, _rectangle.X));
                return;
            case global::ShapeParameters.ShapeProperty.Y:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateYCommand(this, _rectangle.Y));
                return;
            case global::ShapeParameters.ShapeProperty.Width:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateWidthCommand(this, _rectangle.Width));
                return;
            case global::ShapeParameters.ShapeProperty.Height:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateHeightCommand(this, _rectangle.Height));
                return;
            case global::ShapeParameters.ShapeProperty.RadiusX:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateRadiusXCommand(this, _rectangle.RadiusX));
                return;
            case global::ShapeParameters.ShapeProperty.RadiusY:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateRadiusYCommand(this, _rectangle.RadiusY));
                return;
            case global::ShapeParameters.ShapeProperty.All:
                base.PushUpdateCommand(new global::ShapeParameters.Commands.UpdateRectangleCommand(this, _rectangle));
                return;
            default:
                throw new System.InvalidOperationException(
                    "Invalid rectangle member: " + property.ToString());
            }
        }
    }

    /// <summary>
    /// Gets the bound of the left side of the shape.
    /// </summary>
    public double GetLeft()
    {
        return _rectangle.Left;
    }

    /// <summary>
    /// Sets the bound of the left side of the shape.
    /// </summary>
    public void SetLeft(double value)
    {
        // Setting an equal value raises no events and pushes no commands. Doubles are compared
        // exactly, so NaN never equals itself and always counts as a change.
        if (_rectangle.Left != value)
        {
            this.OnBeforeMemberChanged(global::ShapeParameters.ShapeProperty.X);
            // The field is written strictly between the before and after notifications, so the
            // commands capture the old and new values respectively.
            _rectangle.Left = value;
            this.OnAfterMemberChanged(global::ShapeParameters.ShapeProperty.X);
        }
    }

    /// <summary>
    /// Gets the horizontal center of the shape.
    /// </summary>
    public double GetCenterX()
    {
        return _rectangle.CenterX;
    }

    /// <summary>
    /// Gets the bound of the top side of the shape.
    /// </summary>
    public double GetTop()
    {
        return _rectangle.Top;
    }

    /// <summary>
    /// Sets the bound of the top side of the shape.
    /// </summary>
    public void SetTop(double value)
    {
        if (_rectangle.Top != value)
        {
            this.OnBeforeMemberChanged(global::ShapeParameters.ShapeProperty.Y);
            _rectangle.Top = value;
            this.OnAfterMemberChanged(global::ShapeParameters.ShapeProperty.Y);
        }
    }

    /// <summary>
    /// Gets the bound of the right side of the shape.
    /// </summary>
    public double GetRight()
    {
        return _rectangle.Right;
    }

    /// <summary>
    /// Gets the width of the shape.
    /// </summary>
    public double GetWidth()
    {
        return _rectangle.Width;
    }

    /// <summary>
    /// Sets the width of the shape.
    /// </summary>
    public void SetWidth(double value)
    {
        if (_rectangle.Width != value)
        {
            this.OnBeforeMemberChanged(global::ShapeParameters.ShapeProperty.Width);
            _rectangle.Width = value;
            this.OnAfterMemberChanged(global::ShapeParameters.ShapeProperty.Width);
        }
    }

    /// <summary>
    /// Gets the height of the shape.
    /// </summary>
    public double GetHeight()
    {
        return _rectangle.Height;
    }

    /// <summary>
    /// Sets the height of the shape.
    /// </summary>
    public void SetHeight(double value)
    {
        if (_rectangle.Height != value)
        {
            this.OnBeforeMemberChanged(global::ShapeParameters.ShapeProperty.Height);
            _rectangle.Height = value;
            this.OnAfterMemberChanged(global::ShapeParameters.ShapeProperty.Height);
        }
    }

    /// <summary>
    /// Returns whether the shape can be resized.
    /// </summary>
    protected virtual bool CanResize()
    {
        // Off by default; a subclass must override this to allow resizing.
        return false;
    }

    /// <summary>
    /// Create a view for this element.
    /// </summary>
    /// <returns> A new element view. </returns>
    protected override global::App.Arrows.ElementLayout CreateView()
    {
        return new ShapeBase.ShapeView(this);
    }

    #endregion // Declaration Section
}
