namespace App.Arrows;

/// <summary>
/// This class represents an element that notifies when it is loaded or unloaded.
/// </summary>
public abstract partial class EventedElement : ModelElementView
{
    #region Declaration Section

    /// <summary>
    /// Creates a new element with a specified name.
    /// </summary>
    public EventedElement(string name)
        : base(name)
    {
    }

    /// <summary>
    /// The component which hosts this element.
    /// </summary>
    public global::App.Boundaries.ComponentBase GetHost()
    {
        return this.m_host;
    }

    /// <summary>
    /// Adds a handler that is called after the element is loaded.
    /// </summary>
    public void SubscribeLoaded(global::System.EventHandler handler)
    {
        // Lock-free add with the same compare-and-retry loop as the shape events; it retries until
        // no other thread has replaced m_loaded in between.
        global::System.EventHandler previous;
        global::System.EventHandler current = m_loaded;

        do
        {
            previous = current;
            global::System.EventHandler updated
                = (global::System.EventHandler)System.Delegate.Combine(
                    previous, handler);
            current = System.Threading.Interlocked.
                CompareExchange<global::System.EventHandler>(
                    ref m_loaded, updated, previous);
        }
        while ((object)current != (object)previous);
    }

    /// <summary>
    /// Removes a handler that is called after the element is loaded.
    /// </summary>
    public void UnsubscribeLoaded(global::System.EventHandler handler)
    {
        // Lock-free remove; removing a handler that was never added leaves the list as it was.
        global::System.EventHandler previous;
        global::System.EventHandler current = m_loaded;

        do
        {
            previous = current;
            global::System.EventHandler updated
                = (global::System.EventHandler)System.Delegate.Remove(
                    previous, handler);
            current = System.Threading.Interlocked.
                CompareExchange<global::System.EventHandler>(
                    ref m_loaded, updated, previous);
        }
        while ((object)current != (object)previous);
    }

    /// <summary>
    /// Adds a handler that is called after the element is unloaded.
    /// </summary>
    public void SubscribeUnloaded(global::System.EventHandler handler)
    {
        // Same compare-and-retry add, applied to the unloaded handler list.
        global::System.EventHandler previous;
        global::System.EventHandler current = m_unloaded;

        do
        {
            previous = current;
            global::System.EventHandler updated
                = (global::System.EventHandler)System.Delegate.Combine(
                    previous, handler);
            current = System.Threading.Interlocked.
                CompareExchange<global::System.EventHandler>(
                    ref m_unloaded, updated, previous);
        }
        while ((object)current != (object)previous);
    }

    /// <summary>
    /// Removes a handler that is called after the element is unloaded.
    /// </summary>
    public void UnsubscribeUnloaded(global::System.EventHandler handler)
    {
        // Same compare-and-retry remove, applied to the unloaded handler list.
        global::System.EventHandler previous;
        global::System.EventHandler current = m_unloaded;

        do
        {
            previous = current;
            global::System.EventHandler updated
                = (global::System.EventHandler)System.Delegate.Remove(
                    previous, handler);
            current = System.Threading.Interlocked.
                CompareExchange<global::System.EventHandler>(
                    ref m_unloaded, updated, previous);
        }
        while ((object)current != (object)previous);
    }

    /// <summary>
    /// This method notifies the handlers that the element is loaded.
    /// </summary>
    /// <param name="args"> The event arguments. </param>
    protected virtual void OnLoaded(global::System.EventArgs args)
    {
        // The null check and the call read the field separately, so a concurrent unsubscribe can
        // race between them.
        if (this.m_loaded != null)
        {
            this.m_loaded(this, args);
        }
    }

    /// <summary>
    /// This method notifies the handlers that the element is unloaded.
    /// </summary>
    /// <param name="args"> The event arguments. </param>
    protected virtual void OnUnloaded(global::System.EventArgs args)
    {
        if (this.m_unloaded != null)
        {
            this.m_unloaded(this, args);
        }
    }

    /// <summary>
    /// Returns whether the element is initialized.
    /// </summary>
    protected bool IsInitialized()
    {
        return m_isInitialized;
    }

    /// <summary>
    /// This method is called after the layout of the element is updated.
    /// </summary>
    /// <param name="args"> The event arguments. </param>
    protected virtual void OnLayoutUpdated(global::System.EventArgs args)
    {
    }

    /// <summary>
    /// Returns whether the element is read-only.
    /// </summary>
    public virtual bool IsReadOnly()
    {
        // Editable by default; subclasses override this to lock editing.
        return false;
    }

    #endregion // Declaration Section
}
