using System;


namespace App.Tree;

/// <summary>
/// Represents a control for editing a model item.
/// </summary>
public abstract partial class ItemEditor : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Compared by reference in SetModel, so assigning a different instance that is equal in
    /// content still raises both model events.
    /// </summary>
    private SfmElements.Equation myModel;

    /// <summary>
    /// Title, subtitle and caption change only together through SetTitles and share one pair of
    /// events.
    /// </summary>
    private string myTitle;

    private string mySubtitle;

    private string myCaption;

    private string myHeader;

    /// <summary>
    /// Footer, tag and the two flags have protected internal setters, so derived editors outside
    /// the assembly may change them; model, titles and header are set only from within the
    /// assembly.
    /// </summary>
    private string myFooter;
    private string myTag;

    private bool myIsActive;

    private bool myIsEnabled;

    /// <summary>
    /// Each event keeps its own delegate field. Adding to a null field creates the delegate, and
    /// removing the last handler sets it back to null, which the raisers tolerate.
    /// </summary>
    private EventHandler modelChangingHandlers;
    private EventHandler modelChangedHandlers;
    private EventHandler titleChangingHandlers;
    private EventHandler titleChangedHandlers;
    private EventHandler headerChangingHandlers;
    private EventHandler headerChangedHandlers;
    private EventHandler footerChangingHandlers;
    private EventHandler footerChangedHandlers;
    private EventHandler tagChangingHandlers;
    private EventHandler tagChangedHandlers;
    private EventHandler isActiveChangingHandlers;
    private EventHandler isActiveChangedHandlers;
    private EventHandler isEnabledChangingHandlers;
    private EventHandler isEnabledChangedHandlers;

    /// <summary>
    /// Gets the edited model.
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
    /// Gets the footer.
    /// </summary>
    public string Footer => myFooter;

    /// <summary>
    /// Gets the tag.
    /// </summary>
    public new string Tag => myTag;

    /// <summary>
    /// Determines whether the editor is active.
    /// </summary>
    public bool IsActive => myIsActive;

    /// <summary>
    /// Determines whether the editor is enabled.
    /// </summary>
    public new bool IsEnabled => myIsEnabled;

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
    /// Occurs when the footer is about to change.
    /// </summary>
    public event EventHandler FooterChanging
    {
        add => footerChangingHandlers += value;
        remove => footerChangingHandlers -= value;
    }

    /// <summary>
    /// Occurs when the footer has been changed.
    /// </summary>
    public event EventHandler FooterChanged
    {
        add => footerChangedHandlers += value;
        remove => footerChangedHandlers -= value;
    }

    /// <summary>
    /// Occurs when the tag is about to change.
    /// </summary>
    public event EventHandler TagChanging
    {
        add => tagChangingHandlers += value;
        remove => tagChangingHandlers -= value;
    }

    /// <summary>
    /// Occurs when the tag has been changed.
    /// </summary>
    public event EventHandler TagChanged
    {
        add => tagChangedHandlers += value;
        remove => tagChangedHandlers -= value;
    }

    /// <summary>
    /// Occurs when the active state is about to change.
    /// </summary>
    public event EventHandler IsActiveChanging
    {
        add => isActiveChangingHandlers += value;
        remove => isActiveChangingHandlers -= value;
    }

    /// <summary>
    /// Occurs when the active state has been changed.
    /// </summary>
    public event EventHandler IsActiveChanged
    {
        add => isActiveChangedHandlers += value;
        remove => isActiveChangedHandlers -= value;
    }

    /// <summary>
    /// Occurs when the enabled state is about to change.
    /// </summary>
    public event EventHandler IsEnabledChanging
    {
        add => isEnabledChangingHandlers += value;
        remove => isEnabledChangingHandlers -= value;
    }

    /// <summary>
    /// Occurs when the enabled state has been changed.
    /// </summary>
    public new event EventHandler IsEnabledChanged
    {
        add => isEnabledChangedHandlers += value;
        remove => isEnabledChangedHandlers -= value;
    }

    /// <summary>
    /// Sets the model.
    /// </summary>
    internal void SetModel(SfmElements.Equation value)
    {
        // Reference comparison means that passing null when the model is already null raises
        // nothing.
        if (!ReferenceEquals(myModel, value)) {
            // Changing runs while the old model is still readable through Model, and Changed runs
            // after the new one is stored. If a Changing handler throws, the field keeps its old
            // value; if a Changed handler throws, the new value is already stored.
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
        // A difference in any one of the three strings replaces all three and raises a single pair
        // of events. Strings compare by value, so null and an empty string count as different.
        if (mySubtitle != subtitle || myTitle != title
            || myCaption != caption) {
            // Handlers of TitleChanging still see all three old values, because no field is
            // written before this call.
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
        // Setting the same text again raises nothing; only a real change notifies listeners.
        if (myHeader != value) {
            OnHeaderChanging(EventArgs.Empty);
            myHeader = value;
            OnHeaderChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Sets the footer.
    /// </summary>
    protected internal void SetFooter(string value)
    {
        if (myFooter != value) {
            OnFooterChanging(EventArgs.Empty);
            myFooter = value;
            OnFooterChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Sets the tag.
    /// </summary>
    protected internal void SetTag(string value)
    {
        if (myTag != value) {
            OnTagChanging(EventArgs.Empty);
            myTag = value;
            OnTagChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Sets whether the editor is active.
    /// </summary>
    protected internal void SetIsActive(bool value)
    {
        // Only an actual flip of the flag notifies, so repeated calls with the same value are
        // silent.
        if (myIsActive != value) {
            OnIsActiveChanging(EventArgs.Empty);
            myIsActive = value;
            OnIsActiveChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Sets whether the editor is enabled.
    /// </summary>
    protected internal void SetIsEnabled(bool value)
    {
        if (myIsEnabled != value) {
            OnIsEnabledChanging(EventArgs.Empty);
            myIsEnabled = value;
            OnIsEnabledChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the <see cref="ModelChanging"/> event.
    /// </summary>
    protected virtual void OnModelChanging(EventArgs e)
    {
        // The ?. reads the field once. A handler removed during this call still runs in this
        // raise, and one added during it runs only from the next raise.
        modelChangingHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="ModelChanged"/> event.
    /// </summary>
    protected virtual void OnModelChanged(EventArgs e)
    {
        // Overrides of the On methods must call the base method, or subscribers to the matching
        // event are never notified.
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
    /// Raises the <see cref="FooterChanging"/> event.
    /// </summary>
    protected virtual void OnFooterChanging(EventArgs e)
    {
        footerChangingHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="FooterChanged"/> event.
    /// </summary>
    protected virtual void OnFooterChanged(EventArgs e)
    {
        footerChangedHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="TagChanging"/> event.
    /// </summary>
    protected virtual void OnTagChanging(EventArgs e)
    {
        tagChangingHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="TagChanged"/> event.
    /// </summary>
    protected virtual void OnTagChanged(EventArgs e)
    {
        tagChangedHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="IsActiveChanging"/> event.
    /// </summary>
    protected virtual void OnIsActiveChanging(EventArgs e)
    {
        isActiveChangingHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="IsActiveChanged"/> event.
    /// </summary>
    protected virtual void OnIsActiveChanged(EventArgs e)
    {
        isActiveChangedHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="IsEnabledChanging"/> event.
    /// </summary>
    protected virtual void OnIsEnabledChanging(EventArgs e)
    {
        isEnabledChangingHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="IsEnabledChanged"/> event.
    /// </summary>
    protected virtual void OnIsEnabledChanged(EventArgs e)
    {
        isEnabledChangedHandlers?.Invoke(this, e);
    }

    /// <summary>
    /// Deactivates the editor.
    /// </summary>
    public virtual void Deactivate()
    {
        // This goes through SetIsActive, so the active-state events fire only if the editor was
        // active.
        SetIsActive(false);
    }

    /// <summary>
    /// Makes the editor inactive.
    /// </summary>
    public virtual void Disable()
    {
        // This changes only the active flag, not the enabled flag, so IsEnabledChanging and
        // IsEnabledChanged are not raised here.
        SetIsActive(false);
    }

    /// <summary>
    /// Creates an editor.
    /// </summary>
    protected ItemEditor()
    : base()
    {
    }
}
