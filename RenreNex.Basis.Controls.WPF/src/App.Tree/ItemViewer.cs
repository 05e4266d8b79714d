using System;

namespace App.Tree;

/// <summary>
/// Represents a control for viewing a model item.
/// </summary>
public abstract class ItemViewer : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The model is compared by reference when set, so a distinct but equal instance still counts
    /// as a change.
    /// </summary>
    private SfmElements.Equation myModel;

    /// <summary>
    /// These three are written only together in SetTitles and share the title events.
    /// </summary>
    private string myTitle;
    private string mySubtitle;
    private string myCaption;

    private string myHeader;

    /// <summary>
    /// One delegate field per event. A field is null while the event has no handlers, and the
    /// raisers check for that.
    /// </summary>
    private EventHandler modelChangingHandlers;
    private EventHandler modelChangedHandlers;
    private EventHandler titleChangingHandlers;
    private EventHandler titleChangedHandlers;
    private EventHandler headerChangingHandlers;
    private EventHandler headerChangedHandlers;

    /// <summary>
    /// Gets the viewed model.
    /// </summary>
    public SfmElements.Equation Model => myModel;

    /// <summary>
    /// Gets the title.
    /// </summary>
    public string Title => myTitle;

    /// <summary>
    /// Gets the subtitle.
    /// </summary>
    public string Subtitle => mySubtitle;

    /// <summary>
    /// Gets the caption.
    /// </summary>
    public string Caption => myCaption;

    /// <summary>
    /// Gets the header.
    /// </summary>
    public string Header => myHeader;

    /// <summary>
    /// Occurs when the model is about to change.
    /// </summary>
    public event EventHandler ModelChanging
    {
        add => modelChangingHandlers += value;
        remove => modelChangingHandlers -= value;
    }

    /// <summary>
    /// Occurs when the model has been changed.
    /// </summary>
    public event EventHandler ModelChanged
    {
        add => modelChangedHandlers += value;
        remove => modelChangedHandlers -= value;
    }

    /// <summary>
    /// Occurs when the titles are about to change.
    /// </summary>
    public event EventHandler TitleChanging
    {
        add => titleChangingHandlers += value;
        remove => titleChangingHandlers -= value;
    }

    /// <summary>
    /// Occurs when the titles have been changed.
    /// </summary>
    public event EventHandler TitleChanged
    {
        add => titleChangedHandlers += value;
        remove => titleChangedHandlers -= value;
    }

    /// <summary>
    /// Occurs when the header is about to change.
    /// </summary>
    public event EventHandler HeaderChanging
    {
        add => headerChangingHandlers += value;
        remove => headerChangingHandlers -= value;
    }

    /// <summary>
    /// Occurs when the header has been changed.
    /// </summary>
    public event EventHandler HeaderChanged
    {
        add => headerChangedHandlers += value;
        remove => headerChangedHandlers -= value;
    }

    /// <summary>
    /// Sets the model.
    /// </summary>
    internal void SetModel(SfmElements.Equation value)
    {
        // Passing the model already held, or null when none is held, raises no events.
        if (!ReferenceEquals(myModel, value)) {
            // Listeners on ModelChanging can still read the outgoing model; ModelChanged follows
            // only after the field holds the new one.
            OnModelChanging(EventArgs.Empty);
            myModel = value;
            OnModelChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Sets the titles.
    /// </summary>
    internal void SetTitles(
        string title,
        string subtitle,
        string caption)
    {
        // Any single differing string replaces all three at once with one pair of events. Null and
        // empty strings are treated as different values.
        if (mySubtitle != subtitle || myTitle != title
            || myCaption != caption) {
            OnTitleChanging(EventArgs.Empty);
            myTitle = title;
            mySubtitle = subtitle;
            myCaption = caption;
            OnTitleChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Sets the header.
    /// </summary>
    internal void SetHeader(string value)
    {
        // Equal text by value, including null to null, is ignored without notification.
        if (myHeader != value) {
            OnHeaderChanging(EventArgs.Empty);
            myHeader = value;
            OnHeaderChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the <see cref="ModelChanging"/> event.
    /// </summary>
    protected virtual void OnModelChanging(EventArgs e)
    {
        // The ?. reads the field once, so a handler that unsubscribes during this raise is still
        // called this time.
        modelChangingHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="ModelChanged"/> event.
    /// </summary>
    protected virtual void OnModelChanged(EventArgs e)
    {
        // Derived viewers that override the On methods must call the base method to keep
        // subscribers notified.
        modelChangedHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="TitleChanging"/> event.
    /// </summary>
    protected virtual void OnTitleChanging(EventArgs e)
    {
        titleChangingHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="TitleChanged"/> event.
    /// </summary>
    protected virtual void OnTitleChanged(EventArgs e)
    {
        titleChangedHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="HeaderChanging"/> event.
    /// </summary>
    protected virtual void OnHeaderChanging(EventArgs e)
    {
        headerChangingHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="HeaderChanged"/> event.
    /// </summary>
    protected virtual void OnHeaderChanged(EventArgs e)
    {
        headerChangedHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Creates a viewer.
    /// </summary>
    protected ItemViewer()
    : base()
    {
    }
}
