namespace RenreNex.UI.Domains;

using System;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using App.Layout;
using App.Tree;
using Contracts;
using RenreNex.UI.Names;
using RenreNex.UI.Projects;

/// <summary>
/// Represents the visual editor of a simulation sub-model.
/// </summary>
public partial class SubdomainEditor: UserControl
{
    // the localized texts
    private static readonly string? subdomainText;
    private static readonly string? partitionText;
    private static readonly string? nameText;
    private static readonly string? titleText;
    private static readonly string? parameterText;
    private static readonly string? okText;
    private static readonly string? cancelText;
    private static readonly string? applyText;
    private static readonly string? messageText;
    private static readonly string? basisText;
    private static readonly string? emptyNameText;
    private static readonly string? usedNameText;

    private const int Spacing = 8;

    // the registry of the subdomains
    private readonly SubdomainRegistry registry;
    // a list of names
    private readonly SubdomainNameEditor nameEditor;
    // the tree of the names
    private readonly IDomainTree domainTree;
    // a holder for the partitions
    private readonly ContentHolder partitionHolder;
    // a text block header
    private readonly TextBlock partitionHeader;
    // a panel for the partitions
    private readonly Panel partitionPanel;
    // a text block header for title
    private readonly TextBlock titleHeader;
    // a text block header for name
    private readonly TextBlock nameHeader;
    // a text box for name
    private readonly TextBox nameBox;
    // a panel for the name
    private readonly Panel namePanel;
    // the last entered name
    private string currentName;
    // the buttons
    private readonly Button okButton;
    private readonly Button cancelButton;
    private readonly Button applyButton;
    // the message of the editor
    private readonly TextBlock messageBlock;
    // the project form
    private ProjectForm? projectForm;

    // the events

    private EventHandler? projectChanging;
    private EventHandler? projectChanged;

    private bool isActive;

    private EventHandler? activeChanging;
    private EventHandler? activeChanged;

    private EventHandler? acceptRequested;
    private EventHandler? cancelRequested;
    private EventHandler? applyRequested;

    private int updateCount;

    private bool canApply;
    private EventHandler? canApplyChanged;

    static SubdomainEditor()
    {
        // ResourceManager.GetString returns null for a missing key, hence the nullable text
        // fields.
        var resources = new ResourceManager(typeof(SubdomainEditor));
        subdomainText = resources.GetString("subdomainText");
        partitionText = resources.GetString("partitionText");
        nameText = resources.GetString("nameText");
        titleText = resources.GetString("titleText");
        parameterText = resources.GetString("parameterText");
        okText = resources.GetString("okText");
        cancelText = resources.GetString("cancelText");
        applyText = resources.GetString("applyText");
        messageText = resources.GetString("messageText");
        basisText = resources.GetString("basisText");
        emptyNameText = resources.GetString("emptyNameText");
        usedNameText = resources.GetString("usedNameText");
    }
    
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public SubdomainEditor()
    {
        // create the registry of the subdomains
        registry = new SubdomainRegistry();
        // Lets registry changes update canApply. Changes made inside update scopes are ignored by
        // the handler.
        registry.AddChanged(OnRegistryChanged);

        // create a list of names
        nameEditor = new SubdomainNameEditor(this);
        domainTree = nameEditor.Tree;
        domainTree.ItemSource = registry;
        // Subscribed to SelectionChanging rather than SelectionChanged so the pending name is
        // committed while its entry is still selected.
        domainTree.SelectionChanging += OnEditing;
        domainTree.SelectionChanged += OnSelectionChanged;
        domainTree.ItemsChanged += OnItemsChanged;
        // set view settings
        ((FrameworkElement)domainTree).MinWidth = 200;
        ((FrameworkElement)domainTree).MinHeight = 400;

        // create a header
        var header1 = new TextBlock();
        header1.Text = subdomainText;
        header1.TextAlignment = TextAlignment.Left;

        // create a holder for the partitions
        partitionHolder = new ContentHolder();
        partitionHolder.View.HorizontalAlignment = HorizontalAlignment.Stretch;
        partitionHolder.View.VerticalAlignment = VerticalAlignment.Stretch;
        // create a scroller for the partitions
        var scroller = new ScrollViewer();
        scroller.HorizontalAlignment = HorizontalAlignment.Left;
        scroller.VerticalAlignment = VerticalAlignment.Stretch;
        scroller.Content = partitionHolder.View;
        // The view's minimum size equals the scroller's maximum, 400 by 300. The scroller never
        // shrinks the content below that and scrolls when the partitions need more.
        partitionHolder.View.MinWidth = 400;
        partitionHolder.View.MinHeight = 300;
        scroller.MaxWidth = 400;
        scroller.MaxHeight = 300;

        // create a header
        partitionHeader = new TextBlock();
        partitionHeader.Text = partitionText;
        partitionHeader.TextAlignment = TextAlignment.Left;

        // create a panel for the partitions
        partitionPanel = new StackPanel();
        partitionPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
        partitionPanel.VerticalAlignment = VerticalAlignment.Stretch;
        partitionPanel.Children.Add(partitionHeader);
        partitionPanel.Children.Add(scroller);

        // create a header for title
        titleHeader = new TextBlock();
        titleHeader.HorizontalAlignment = HorizontalAlignment.Stretch;
        titleHeader.VerticalAlignment = VerticalAlignment.Top;
        titleHeader.Text = titleText;
        titleHeader.Margin = new System.Windows.Thickness(0, 0, 0, 8);

        // create a header for name
        nameHeader = new TextBlock();
        nameHeader.HorizontalAlignment = HorizontalAlignment.Left;
        nameHeader.VerticalAlignment = VerticalAlignment.Stretch;
        nameHeader.Text = nameText;
        nameHeader.TextAlignment = TextAlignment.Left;

        currentName = "";
        // create the name box
        nameBox = new TextBox();
        nameBox.Text = "";
        // Disabled until an entry is selected; UpdateEnabled toggles it.
        nameBox.IsEnabled = false;
        nameBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        nameBox.VerticalAlignment = VerticalAlignment.Stretch;
        // Registered before OnNameTextChanged, so on each change OnEditing runs first and still
        // sees currentName holding the previous text.
        nameBox.TextChanged += OnEditing;
        nameBox.TextChanged += OnNameTextChanged;
        nameBox.PreviewKeyDown += OnNameKeyDown;
        nameBox.MaxWidth = 400;

        // create a panel for the name
        namePanel = new StackPanel();
        namePanel.HorizontalAlignment = HorizontalAlignment.Stretch;
        namePanel.VerticalAlignment = VerticalAlignment.Top;
        namePanel.Children.Add(nameHeader);
        namePanel.Children.Add(nameBox);

        // create the title for the message
        messageBlock = new TextBlock();
        messageBlock.Foreground = System.Windows.Media.Brushes.Red;

        // create an aggregated panel
        var tabPanel = new StackPanel();
        tabPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
        tabPanel.VerticalAlignment = VerticalAlignment.Stretch;
        tabPanel.Margin = new System.Windows.Thickness(8, 8, 8, 0);
        tabPanel.Children.Add(titleHeader);
        tabPanel.Children.Add(namePanel);
        tabPanel.Children.Add(messageBlock);
        tabPanel.Children.Add(partitionPanel);

        // create the panel for the name list
        var listP = new StackPanel();
        listP.HorizontalAlignment = HorizontalAlignment.Stretch;
        listP.VerticalAlignment = VerticalAlignment.Stretch;
        listP.Margin = new System.Windows.Thickness(8, 8, 8, 0);
        listP.Children.Add(header1);
        listP.Children.Add(nameEditor);

        // create an aggregated panel
        var aggregationP = new StackPanel();
        aggregationP.Orientation = System.Windows.Controls.Orientation.Horizontal;
        aggregationP.HorizontalAlignment = HorizontalAlignment.Stretch;
        aggregationP.VerticalAlignment = VerticalAlignment.Stretch;
        aggregationP.Children.Add(listP);
        aggregationP.Children.Add(tabPanel);

        // create the buttons
        okButton = new Button();
        okButton.Content = okText;
        okButton.HorizontalAlignment = HorizontalAlignment.Center;
        okButton.Margin = new System.Windows.Thickness(2);
        okButton.Click += OnOkClick;
        
        cancelButton = new Button();
        cancelButton.Content = cancelText;
        cancelButton.HorizontalAlignment = HorizontalAlignment.Center;
        cancelButton.Margin = new System.Windows.Thickness(2);
        cancelButton.Click += OnCancelClick;
        
        applyButton = new Button();
        applyButton.Content = applyText;
        applyButton.HorizontalAlignment = HorizontalAlignment.Center;
        applyButton.Margin = new System.Windows.Thickness(2);
        // Starts disabled to match canApply being false.
        applyButton.IsEnabled = false;
        applyButton.Click += OnApplyClick;

        // create a panel of buttons
        var buttonP = new StackPanel();
        buttonP.Orientation = System.Windows.Controls.Orientation.Horizontal;
        buttonP.HorizontalAlignment = HorizontalAlignment.Stretch;
        buttonP.VerticalAlignment = VerticalAlignment.Bottom;
        buttonP.Margin = new System.Windows.Thickness(8);
        buttonP.Children.Add(okButton);
        buttonP.Children.Add(cancelButton);
        buttonP.Children.Add(applyButton);
        
        // create the root panel
        var rootP = new StackPanel();
        rootP.HorizontalAlignment = HorizontalAlignment.Stretch;
        rootP.VerticalAlignment = VerticalAlignment.Stretch;
        rootP.Children.Add(aggregationP);
        rootP.Children.Add(buttonP);
        
        // add to the control
        Content = rootP;
    }

    /// <summary>
    /// Gets the project form.
    /// </summary>
    public ProjectForm? GetProject()
    {
        return projectForm;
    }

    /// <summary>
    /// Sets the project form.
    /// </summary>
    public void SetProject(ProjectForm? value)
    {
        // Compares by reference, so setting the same form again neither raises events nor reloads.
        // The changing event runs while the old form is still set.
        if (!Object.ReferenceEquals(projectForm, value))
        {
            OnProjectChanging(EventArgs.Empty);
            projectForm = value;
            OnProjectChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Adds a handler called when the project form is changing.
    /// </summary>
    public void AddProjectChanging(EventHandler? value)
    {
        // Lock-free add: it retries when another thread replaced the field between the read and
        // CompareExchange, so no handler is lost. A null value leaves the list unchanged. The
        // other add methods use the same loop.
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = projectChanging;
            newValue = (EventHandler?) Delegate.Combine(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref projectChanging, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Removes a handler called when the project form is changing.
    /// </summary>
    public void RemoveProjectChanging(EventHandler? value)
    {
        // Same retry loop as the add methods. Removing a handler that is not in the list, or null,
        // leaves the list unchanged.
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = projectChanging;
            newValue = (EventHandler?) Delegate.Remove(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref projectChanging, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Adds a handler called when the project form is changed.
    /// </summary>
    public void AddProjectChanged(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = projectChanged;
            newValue = (EventHandler?) Delegate.Combine(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref projectChanged, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Removes a handler called when the project form is changed.
    /// </summary>
    public void RemoveProjectChanged(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = projectChanged;
            newValue = (EventHandler?) Delegate.Remove(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref projectChanged, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Raises the notification that the project form is changing.
    /// </summary>
    protected virtual void OnProjectChanging(EventArgs e)
    {
        if (projectChanging != null)
        {
            projectChanging(this, e);
        }
    }

    /// <summary>
    /// Raises the notification that the project form is changed.
    /// </summary>
    protected virtual void OnProjectChanged(EventArgs e)
    {
        // initialize
        Reload();
        UpdateName();
        // fire the event notification
        if (projectChanged != null)
        {
            projectChanged(this, e);
        }
    }

    /// <summary>
    /// Determines whether the editor is active.
    /// </summary>
    public bool GetIsActive()
    {
        return isActive;
    }

    /// <summary>
    /// Sets whether the editor is active.
    /// </summary>
    public void SetIsActive(bool value)
    {
        if (isActive != value)
        {
            OnActiveChanging(EventArgs.Empty);
            isActive = value;
            OnActiveChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Adds a handler called when the activity is changing.
    /// </summary>
    public void AddActiveChanging(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = activeChanging;
            newValue = (EventHandler?) Delegate.Combine(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref activeChanging, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Removes a handler called when the activity is changing.
    /// </summary>
    public void RemoveActiveChanging(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = activeChanging;
            newValue = (EventHandler?) Delegate.Remove(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref activeChanging, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Adds a handler called when the activity was changed.
    /// </summary>
    public void AddActiveChanged(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = activeChanged;
            newValue = (EventHandler?) Delegate.Combine(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref activeChanged, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Removes a handler called when the activity was changed.
    /// </summary>
    public void RemoveActiveChanged(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = activeChanged;
            newValue = (EventHandler?) Delegate.Remove(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref activeChanged, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Raises the notification that the activity is changing.
    /// </summary>
    protected virtual void OnActiveChanging(EventArgs e)
    {
        if (activeChanging != null)
        {
            activeChanging(this, e);
        }
    }

    /// <summary>
    /// Raises the notification that the activity was changed.
    /// </summary>
    protected virtual void OnActiveChanged(EventArgs e)
    {
        // initialize
        Reload();
        UpdateName();
        // fire the event notification
        if (activeChanged != null)
        {
            activeChanged(this, e);
        }
    }

    // update the current name of the subdomain 
    private void OnNameTextChanged(object? sender, RoutedEventArgs e)
    {
        // Text set by the editor itself inside an update scope, or text equal to the last one,
        // must not start registry work. Only a real edit records the new name and calls Start.
        if (IsIdle && currentName != nameBox.Text)
        {
            currentName = nameBox.Text;
            registry.Start();
        }
    }
    
    private void OnNameKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            CommitName();
            nameBox.SelectionStart = nameBox.Text.Length;
            nameBox.Focus();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Handles both the tree's SelectionChanging and every text change of the name box, so a typed
    /// name is committed and validated before the selection leaves its entry. It must only run once
    /// a project form is set, because projectForm is dereferenced unchecked. When the session
    /// cannot edit, nothing is committed.
    /// </summary>
    private void OnEditing(object? sender, EventArgs e)
    {
        if (IsIdle && ((IProjectSession)projectForm!.Content).CanEdit)
        {
            BeginUpdate();
            CommitName();
            ValidateName();
            EndUpdate();
        }
    }

    private void OnSelectionChanged(object? sender, EventArgs e)
    {
        // Ignores selection changes made by the editor itself. A user's selection refreshes the
        // editor in its own scope.
        if (IsIdle)
        {
            BeginUpdate();
            UpdateEditor();
            EndUpdate();
        }
    }

    private void OnItemsChanged(object? sender, EventArgs e)
    {
        // The title goes back to the default text before UpdateTitle sets it from the changed
        // items.
        if (IsIdle)
        {
            BeginUpdate();
            ResetTitle();
            UpdateTitle();
            EndUpdate();
        }
    }

    /// <summary>
    /// Order matters here. The registry must be rebound before the selection and editor are updated
    /// from it. Doing it all in one scope keeps OnEditing and OnSelectionChanged from reacting to
    /// the programmatic reselection, and canApply is recomputed once at the end.
    /// </summary>
    private void Reload()
    {
        // start updating
        BeginUpdate();
        // bind the subdomains
        BindSubdomains();
        // update the selection
        UpdateSelection();
        // update editor
        UpdateEditor();
        // clear message
        ClearMessage();
        // finish updating
        EndUpdate();
    }

    private void BindSubdomains()
    {
        // Binds the runtime's collection only while a project is set and the editor is active.
        // Otherwise the registry is bound to null, so an inactive or project-less editor holds no
        // entries. Refresh runs in both branches so the list follows the new binding.
        if (projectForm != null && isActive)
        {
            registry.SetSubdomainCollection(projectForm.Runtime.Subdomains);
            registry.Refresh();
            return;
        }
        registry.SetSubdomainCollection(null);
        registry.Refresh();
    }

    private void UpdateEditor()
    {
        UpdateList();
        ResetTitle();
        UpdateTitle();
        UpdateEnabled();
    }

    private void ResetTitle()
    {
        titleHeader.Text = titleText;
    }

    private void ClearMessage()
    {
        messageBlock.Text = "";
    }

    // updates the enabled state
    private void UpdateEnabled()
    {
        // A negative SelectedIndex means no entry is selected. The name and partition areas are
        // then disabled, and the partition view is drawn in gray.
        bool enabled = domainTree.SelectedIndex >= 0;
        titleHeader.IsEnabled = enabled;
        namePanel.IsEnabled = enabled;
        nameBox.IsEnabled = enabled;
        partitionPanel.IsEnabled = enabled;
        partitionHolder.View.IsEnabled = enabled;
        partitionHolder.View.Foreground = enabled ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.Gray;
    }

    /// <summary>
    /// Applies only when there are pending changes. The name still in the box is committed and
    /// validated before the registry is synchronized. The status text stays shown for the whole
    /// run, and canApply is recomputed when the scope closes.
    /// </summary>
    private void ApplyIfNeeded()
    {
        if (canApply)
        {
            BeginUpdate();
            ShowSavingMessage();
            CommitName();
            ValidateName();
            CommitRegistry();
            HideSavingMessage();
            EndUpdate();
        }
    }

    private void CommitRegistry()
    {
        // Synchronizes only while the registry reports work in progress. The list is then
        // refreshed from the synchronized registry.
        if (registry.IsBusy)
        {
            registry.Synchronize();
            UpdateList();
        }
    }

    private void ShowSavingMessage()
    {
        if (projectForm != null)
        {
            projectForm.Content.ShowStatus(messageText);
        }
    }

    private void HideSavingMessage()
    {
        if (projectForm != null)
        {
            projectForm.Content.HideStatus(messageText);
        }
    }

    private void ApplyChanges()
    {
        ApplyIfNeeded();
    }

    private void DiscardChanges()
    {
        Reload();
    }

    /// <summary>
    /// Gets the OK button.
    /// </summary>
    protected Button GetOkButton()
    {
        return okButton;
    }

    /// <summary>
    /// Gets the Cancel button.
    /// </summary>
    protected Button GetCancelButton()
    {
        return cancelButton;
    }

    /// <summary>
    /// Gets the Apply button.
    /// </summary>
    protected Button GetApplyButton()
    {
        return applyButton;
    }

    /// <summary>
    /// Adds a handler called when the changes are accepted.
    /// </summary>
    public void AddAcceptRequested(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = acceptRequested;
            newValue = (EventHandler?) Delegate.Combine(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref acceptRequested, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Removes a handler called when the changes are accepted.
    /// </summary>
    public void RemoveAcceptRequested(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = acceptRequested;
            newValue = (EventHandler?) Delegate.Remove(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref acceptRequested, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Adds a handler called when the changes are cancelled.
    /// </summary>
    public void AddCancelRequested(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = cancelRequested;
            newValue = (EventHandler?) Delegate.Combine(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref cancelRequested, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Removes a handler called when the changes are cancelled.
    /// </summary>
    public void RemoveCancelRequested(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = cancelRequested;
            newValue = (EventHandler?) Delegate.Remove(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref cancelRequested, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Adds a handler called when the changes are applied.
    /// </summary>
    public void AddApplyRequested(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = applyRequested;
            newValue = (EventHandler?) Delegate.Combine(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref applyRequested, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Removes a handler called when the changes are applied.
    /// </summary>
    public void RemoveApplyRequested(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = applyRequested;
            newValue = (EventHandler?) Delegate.Remove(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref applyRequested, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Applies the changes and raises the accept notification.
    /// </summary>
    protected virtual void OnAcceptRequested(EventArgs e)
    {
        // Changes are applied before listeners are told, so they see the applied state.
        ApplyChanges();
        if (acceptRequested != null)
        {
            acceptRequested(this, e);
        }
    }

    /// <summary>
    /// Discards the changes and raises the cancel notification.
    /// </summary>
    protected virtual void OnCancelRequested(EventArgs e)
    {
        // The editor is reloaded before listeners are told of the cancel.
        DiscardChanges();
        if (cancelRequested != null)
        {
            cancelRequested(this, e);
        }
    }

    /// <summary>
    /// Applies the changes and raises the apply notification.
    /// </summary>
    protected virtual void OnApplyRequested(EventArgs e)
    {
        // As with accept, changes are applied before the notification.
        ApplyChanges();
        if (applyRequested != null)
        {
            applyRequested(this, e);
        }
    }

    /// <summary>
    /// Accepts the changes.
    /// </summary>
    public void RequestAccept(EventArgs e)
    {
        OnAcceptRequested(e);
    }

    /// <summary>
    /// Cancels the changes.
    /// </summary>
    public void RequestCancel(EventArgs e)
    {
        OnCancelRequested(e);
    }

    /// <summary>
    /// Applies the changes.
    /// </summary>
    public void RequestApply(EventArgs e)
    {
        OnApplyRequested(e);
    }

    private void OnOkClick(object? sender, RoutedEventArgs e)
    {
        RequestAccept(e);
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        RequestCancel(e);
    }

    private void OnApplyClick(object? sender, RoutedEventArgs e)
    {
        RequestApply(e);
    }

    /// <summary>
    /// True only outside every update scope.
    /// </summary>
    private bool IsIdle
    {
        get
        {
            return updateCount == 0;
        }
    }

    /// <summary>
    /// Opens an update scope. Scopes nest, and while any scope is open IsIdle is false, so the
    /// change handlers ignore events raised by the editor's own programmatic edits. Every call must
    /// be paired with EndUpdate, or the handlers stay silent from then on.
    /// </summary>
    private void BeginUpdate()
    {
        updateCount++;
    }

    private void EndUpdate()
    {
        updateCount--;
        // Only the outermost scope recomputes canApply, so nested edits fire CanApplyChanged at
        // most once, at the end. For example, after BeginUpdate twice, the first EndUpdate takes
        // the count from 2 to 1 and does nothing. The second takes it from 1 to 0 and calls
        // UpdateCanApply.
        if (updateCount == 0)
        {
            UpdateCanApply();
        }
    }

    private void UpdateCanApply()
    {
        SetCanApply(HasRegistryChanges);
    }

    // changes whether the changes can be applied
    private void SetCanApply(bool value)
    {
        // Notifies only on a real change and keeps the Apply button's enabled state equal to
        // canApply. Both start as false.
        if (canApply != value)
        {
            canApply = value;
            applyButton.IsEnabled = value;
            OnCanApplyChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Determines whether the editor has any changes, which must be applied.
    /// </summary>
    public bool GetCanApply()
    {
        return canApply;
    }

    /// <summary>
    /// Adds a handler called when the ability to apply the changes is changed.
    /// </summary>
    public void AddCanApplyChanged(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = canApplyChanged;
            newValue = (EventHandler?) Delegate.Combine(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref canApplyChanged, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Removes a handler called when the ability to apply the changes is changed.
    /// </summary>
    public void RemoveCanApplyChanged(EventHandler? value)
    {
        EventHandler? snapshot, newValue;
        do
        {
            snapshot = canApplyChanged;
            newValue = (EventHandler?) Delegate.Remove(snapshot, value);
        }
        while (Interlocked.CompareExchange(ref canApplyChanged, newValue, snapshot) != snapshot);
    }

    /// <summary>
    /// Raises the notification that the ability to apply the changes is changed.
    /// </summary>
    protected virtual void OnCanApplyChanged(EventArgs e)
    {
        if (canApplyChanged != null)
        {
            canApplyChanged(this, e);
        }
    }

    private bool HasRegistryChanges
    {
        get
        {
            // Pending changes are defined solely by the registry's busy state.
            return registry != null && registry.IsBusy;
        }
    }

    private void OnRegistryChanged(object? sender, EventArgs e)
    {
        // Registry notifications raised during an update scope are ignored here. The outermost
        // EndUpdate recomputes canApply instead.
        if (updateCount == 0)
        {
            UpdateCanApply();
        }
    }

    private void OnContentChanged(object? sender, EventArgs e)
    {
        if (updateCount == 0)
        {
            UpdateCanApply();
        }
    }

    // the list of the subdomain names
    private partial class SubdomainNameEditor : NameListEditor
    {
        private readonly SubdomainEditor owner;

        public SubdomainNameEditor(SubdomainEditor owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Reordering is not offered for this list, while adding, removing and renaming are.
        /// </summary>
        protected override bool CanReorder
        {
            get
            {
                return false;
            }
        }

        protected override bool CanRemove
        {
            get
            {
                return true;
            }
        }

        protected override bool CanRename
        {
            get
            {
                return true;
            }
        }

        protected override bool CanAdd
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Commits the current name before the new entry takes the selection, so the edit stays
        /// with the old entry. With a selection, the new entry goes right after it: with index 2
        /// selected, it is inserted at 3, CreateSubdomain gets 3, and 3 is selected. With no
        /// selection the entry is appended. Math.Max makes CreateSubdomain get at least 1, e.g. 1
        /// for an empty registry and 4 for four entries.
        /// </summary>
        protected override void OnAddItem(EventArgs e)
        {
            owner.BeginUpdate();
            owner.CommitName();
            owner.ValidateName();
            var registry = (SubdomainRegistry?)Tree.ItemSource;
            if (registry != null)
            {
                int index = Tree.SelectedIndex;
                if (index >= 0)
                {
                    registry.Insert(1 + index, CreateSubdomain(1 + index, registry));
                    Tree.SelectedIndex = 1 + index;
                }
                else
                {
                    index = registry.Add(CreateSubdomain(Math.Max(1, registry.Count), registry));
                    Tree.SelectedIndex = index;
                }
            }
            owner.UpdateEditor();
            owner.EndUpdate();
        }

        protected override void OnRemoveItem(EventArgs e)
        {
            owner.BeginUpdate();
            // The base removal may change the selection. Inside this scope OnSelectionChanged
            // ignores that, so UpdateEditor here is what refreshes the list, title and enabled
            // state.
            base.OnRemoveItem(e);
            owner.UpdateEditor();
            owner.EndUpdate();
        }

        protected override void OnRenameItem(EventArgs e)
        {
            // Runs inside an update scope so the editor's handlers ignore tree events raised by
            // the rename. canApply is recomputed when the scope closes.
            owner.BeginUpdate();
            base.OnRenameItem(e);
            owner.EndUpdate();
        }

        protected override void OnMoveItem(EventArgs e)
        {
            owner.BeginUpdate();
            base.OnMoveItem(e);
            owner.EndUpdate();
        }
    }
}
