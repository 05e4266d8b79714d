namespace RenreNex.UI.Equations
{
  // The equation editor interface to edit a simulation model variable equation
  public class EquationEditor : System.Windows.Controls.UserControl, global::App.Tree.IPlotControl
  {
    // The static string resources
    private static readonly string equationPaneText;
    private static readonly string equationPaneStubText;
    private static readonly string inflowPaneText;
    private static readonly string inflowPaneStubText;
    private static readonly string outflowPaneText;
    private static readonly string outflowPaneStubText;
    private static readonly string equationGraphPaneText;
    private static readonly string equationGraphPaneStubText;
    private static readonly string refGraphPaneText;
    private static readonly string refGraphPaneStubText;
    private static readonly string descrPaneText;
    private static readonly string descrPaneStubText;
    private static readonly string messageText;
    private static readonly string okText;
    private static readonly string cancelText;
    private static readonly string applyText;

    // The project form
    private RenreNex.UI.Projects.ProjectForm _project;

    // The event handlers for the project changes
    private System.EventHandler _projectChanging;
    private System.EventHandler _projectChanged;

    // The margin of the buttons panel
    private const int Interval = 8;

    // The variable model
    private global::Factories.VariableModel _model;

    // The tab control and its items
    private System.Windows.Controls.TabControl _tabControl;
    private System.Windows.Controls.TabItem _equationTabItem;
    private System.Windows.Controls.TabItem _refValuesTabItem;
    private System.Windows.Controls.TabItem _refGraphTabItem;
    private System.Windows.Controls.TabItem _descriptionTabItem;

    // The editors and their stubs
    private global::Factories.VariableEditor _variableEditor;
    private global::App.Tree.ItemEditor _descriptionPanel;
    private EquationPanelStub _equationPanelStub;
    private DescriptionPanelStub _descriptionPanelStub;

    // The buttons
    private System.Windows.Controls.StackPanel _buttonsGroup;
    private System.Windows.Controls.Button _okButton;
    private System.Windows.Controls.Button _cancelButton;
    private System.Windows.Controls.Button _applyButton;

    // The controls attached to the tab items
    private System.Windows.Controls.Control _equationTabItemControl;
    private System.Windows.Controls.Control _descriptionTabItemControl;

    // Whether the changes can be applied
    private bool _canApply;

    // The number which controlls the application of changes
    private int _applyNeedCount;

    // The event handlers
    private System.EventHandler _started;
    private System.EventHandler _stopped;
    private System.EventHandler _paused;
    private System.EventHandler _resumed;
    private System.EventHandler _closed;
    private System.EventHandler _modelChanged;
    private System.EventHandler _modelRefreshed;
    private System.EventHandler _textChanged;

    // The static constructor
    static EquationEditor ()
    {
      var resourceManager = (new System.Resources.ResourceManager (typeof (EquationEditor)));

      // get the static string resources
      equationPaneText        = resourceManager.GetString ("equationPaneText");
      equationPaneStubText    = resourceManager.GetString ("equationPaneStubText");
      inflowPaneText          = resourceManager.GetString ("inflowPaneText");
      inflowPaneStubText      = resourceManager.GetString ("inflowPaneStubText");
      outflowPaneText         = resourceManager.GetString ("outflowPaneText");
      outflowPaneStubText     = resourceManager.GetString ("outflowPaneStubText");
      equationGraphPaneText   = resourceManager.GetString ("equationGraphPaneText");
      equationGraphPaneStubText = resourceManager.GetString ("equationGraphPaneStubText");
      refGraphPaneText        = resourceManager.GetString ("refGraphPaneText");
      refGraphPaneStubText    = resourceManager.GetString ("refGraphPaneStubText");
      descrPaneText           = resourceManager.GetString ("descrPaneText");
      descrPaneStubText       = resourceManager.GetString ("descrPaneStubText");
      messageText             = resourceManager.GetString ("messageText");
      okText                  = resourceManager.GetString ("okText");
      cancelText              = resourceManager.GetString ("cancelText");
      applyText               = resourceManager.GetString ("applyText");
    }

    // Get the project form
    public RenreNex.UI.Projects.ProjectForm GetProject ()
    {
      return this._project;
    }

    // Set the project form
    public void SetProject (RenreNex.UI.Projects.ProjectForm value)
    {
      // Setting the same instance again raises neither event, so the diagram is not detached and
      // reattached.
      if (!object.ReferenceEquals (this._project, value))
	{
	  this.OnProjectChanging (System.EventArgs.Empty);
	  this._project = value;
	  this.OnProjectChanged (System.EventArgs.Empty);
	}
    }

    // Add a new handler for the event emitted when the project is about to change
    public void AddProjectChanging (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._projectChanging;
      
      // Lock-free add: the handler list is rebuilt from a snapshot and published with
      // CompareExchange; if another thread replaced the list meanwhile, the loop retries on the
      // newer list so neither change is lost.
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._projectChanging, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveProjectChanging (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._projectChanging;
      
      // Same retry loop as the add methods; Delegate.Remove removes the last occurrence of the
      // handler, and returns null once the list is empty.
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._projectChanging, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Add a new handler for the event emitted when the project has changed
    public void AddProjectChanged (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._projectChanged;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._projectChanged, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveProjectChanged (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._projectChanged;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._projectChanged, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Raised when the project is about to change
    protected virtual void OnProjectChanging (System.EventArgs e)
    {
      // The diagram is detached from the model before the field changes, while it still refers to
      // the old project, and before the changing handlers run.
      if (!(this._project == null)) 
	{
                _model.SetDiagram (null);
	}
      if (!(this._projectChanging == null)) 
	{
	  this._projectChanging (this, e);
	}
    }

    // Raised when the project has changed
    protected virtual void OnProjectChanged (System.EventArgs e)
    {
      // The new project's diagram is attached before the changed handlers run, so they see the
      // model already wired to it. A null project leaves the model with no diagram.
      if (!(this._project == null)) 
	{
                _model.SetDiagram (this._project.Diagram());
	}
      if (!(this._projectChanged == null)) 
	{
	  this._projectChanged (this, e);
	}
    }

    // The text
    private string _strippedExpr = "";

    // Initialize a new instance of the class
    public EquationEditor ()
      : base ()
    {
      // initialize the data fields
      this._model = new global::Factories.VariableModel ();
      // The model events drive all refreshing; each handler below only pushes model state into the
      // child editors.
      this._model.SubscribeVariableChanged (new System.EventHandler (this.OnModelVariableChanged));
      this._model.SubscribeValuesChanged (new System.EventHandler (this.OnModelValuesChanged));
      this._model.SubscribeTextChanged (new System.EventHandler (this.OnModelTextChanged));
            _model.AddModelChanged (new System.EventHandler (this.ForwardModelChanged));
            _model.AddModelRefreshed (new System.EventHandler (this.ForwardModelRefreshed));
      // A second handler on the values change keeps GetText in step with the model name, with null
      // turned into an empty string.
      this._model.SubscribeValuesChanged (new System.EventHandler (this.OnModelNameChanged));

      // prepare the buttons
      this._buttonsGroup = this.CreateButtonsPanel ();
      // The buttons panel is built before the editors because CreateButtonsPanel reads IsActive,
      // which is still false here, so Apply starts disabled.
      this._buttonsGroup.Margin = new System.Windows.Thickness (EquationEditor.Interval);

      // prepare the variable editor
      this._variableEditor = new global::Factories.VariableEditor ();
      this._variableEditor.AddIsEnabledChanged (new System.EventHandler (this.OnVariableEditorIsEnabledChanged));
      this._variableEditor.AddIsActiveChanged (new System.EventHandler (this.OnVariableEditorIsActiveChanged));
      this._variableEditor.Model.AddIsActiveChanged (new System.EventHandler (this.OnVariableModelEditorIsActiveChanged));
      this._variableEditor.AddFooterChanged (new System.EventHandler (this.OnVariableEditorFooterChanged));
      this._variableEditor.Model.AddFooterChanged (new System.EventHandler (this.OnVariableModelEditorFooterChanged));
      this._variableEditor.AddTagChanged (new System.EventHandler (this.OnVariableEditorTagChanged));
      this._variableEditor.Model.AddTagChanged (new System.EventHandler (this.OnVariableModelEditorTagChanged));

      // prepare the description panel
      this._descriptionPanel = new global::Factories.DescriptionPanel ();
      this._descriptionPanel.AddIsEnabledChanged (new System.EventHandler (this.OnDescriptionPanelIsEnabledChanged));
      this._descriptionPanel.AddIsActiveChanged (new System.EventHandler (this.OnDescriptionPanelIsActiveChanged));
      this._descriptionPanel.AddFooterChanged (new System.EventHandler (this.OnDescriptionPanelFooterChanged));
      this._descriptionPanel.AddTagChanged (new System.EventHandler (this.OnDescriptionPanelTagChanged));

      // prepare the stubs
      this._equationPanelStub = new EquationPanelStub ();
      // The stubs start disabled and are shown on both tabs until the real editors report they are
      // enabled.
      this._equationPanelStub.IsEnabled = false;
      this._descriptionPanelStub = new DescriptionPanelStub ();
      this._descriptionPanelStub.IsEnabled = false;

      // prepare the tab control
      this._tabControl = new System.Windows.Controls.TabControl ();
      this._equationTabItem = new System.Windows.Controls.TabItem ();
      this._refValuesTabItem = new System.Windows.Controls.TabItem ();
      this._refGraphTabItem = new System.Windows.Controls.TabItem ();
      this._descriptionTabItem = new System.Windows.Controls.TabItem ();
      // Only the equation and description tabs are added; the reference value and graph tab items
      // get content but are never placed in the tab control.
      this._tabControl.Items.Add (this._equationTabItem);
      this._tabControl.Items.Add (this._descriptionTabItem);

      var equationTab = new System.Windows.Controls.UserControl ();
      var refValuesTab = new System.Windows.Controls.UserControl ();
      var refGraphTab = new System.Windows.Controls.UserControl ();
      var descriptionTab = new System.Windows.Controls.UserControl ();
      equationTab.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
      equationTab.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
      refValuesTab.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
      refValuesTab.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
      refGraphTab.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
      refGraphTab.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
      descriptionTab.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
      descriptionTab.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
      this._equationTabItem.Content = equationTab;
      this._refValuesTabItem.Content = refValuesTab;
      this._refGraphTabItem.Content = refGraphTab;
      this._descriptionTabItem.Content = descriptionTab;
      // The stubs are attached first so each tab has content and a header before any variable is
      // shown. Each Attach call records the control so later calls with the same control are
      // skipped.
      this.AttachEquationControl (this._equationPanelStub, equationPaneStubText);
      this.AttachDescriptionControl (this._descriptionPanelStub, descrPaneStubText);

      var mainPanel = new System.Windows.Controls.StackPanel ();
      mainPanel.Children.Add (this._tabControl);
      mainPanel.Children.Add (this._buttonsGroup);

      // add the tab control and other controls
      this.Content = mainPanel;

      // handle the visibility changes
      this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler (this.OnIsVisibleChanged);
    }

    // Select the card with the equation
    public void SelectEquationTab ()
    {
      this._tabControl.SelectedIndex = 0;
    }

    // Update the selected card
    public void UpdateTabSelection ()
    {
      // With no variable the equation tab is forced, since it holds the stub that stands for the
      // empty state.
      if (this._model.Variable == null) 
	{
	  this._tabControl.SelectedItem = this._equationTabItem;
	  return;
	} 
      if (this._model.Variable.GetDefinition () == null) 
	{
	  this._tabControl.SelectedItem = this._equationTabItem;
	  // Only reads the title and drops the result.
	  _ = ((global::App.Tree.ItemEditor)this._variableEditor).Title;
	}	
    }

    // Create the buttons panel
    private System.Windows.Controls.StackPanel CreateButtonsPanel ()
    {
      this._okButton = new System.Windows.Controls.Button ();
      this._okButton.Content = okText;
      this._okButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
      this._okButton.Margin = new System.Windows.Thickness (2);
      this._okButton.Click += new System.Windows.RoutedEventHandler (this.OnOkClick);

      this._cancelButton = new System.Windows.Controls.Button ();
      this._cancelButton.Content = cancelText;
      this._cancelButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
      this._cancelButton.Margin = new System.Windows.Thickness (2);
      this._cancelButton.Click += new System.Windows.RoutedEventHandler (this.OnCancelClick);

      this._applyButton = new System.Windows.Controls.Button ();
      this._applyButton.Content = applyText;
      this._applyButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
      this._applyButton.Margin = new System.Windows.Thickness (2);
      this._applyButton.IsEnabled = this.IsActive;
      this._applyButton.Click += new System.Windows.RoutedEventHandler (this.OnApplyClick);

      var panel = new System.Windows.Controls.StackPanel ();
      panel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
      panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
      panel.Children.Add (this._okButton);
      panel.Children.Add (this._cancelButton);
      panel.Children.Add (this._applyButton);
      return panel;
    }

    // Update the text by the variable name
    private void OnModelNameChanged (object sender, System.EventArgs e)
    {
      // SetText raises the text event only when the value differs, so repeated names raise
      // nothing.
      this.SetText (EmptyIfNull (this._model.Name));
    }

    // Refresh the variable
    private void OnModelVariableChanged (object sender, System.EventArgs e)
    {
      this.DisplayVariable ();
    }

    // Refresh the titles
    private void OnModelValuesChanged (object sender, System.EventArgs e)
    {
      this.DisplayTitles ();
    }

    // Refresh the header
    private void OnModelTextChanged (object sender, System.EventArgs e)
    {
      this.DisplayHeader ();
    }

    // Refresh the control and its subcontrols
    private void RefreshAll ()
    {
      this.DisplayVariable ();
      this.DisplayTitles ();
      this.DisplayHeader ();
    }

    // The method to display the variable
    private void DisplayVariable ()
    {
      // Activate raises _applyNeedCount so the IsActive events fired by the SetModel calls below
      // do not toggle the Apply flag one editor at a time; the paired Deactivate recomputes it
      // once at the end.
      this.Activate ();
      // A hidden editor or a missing variable both clear all children to null, so a hidden control
      // holds no model.
      if (this.IsVisible && this._model.Variable != null)
        {
	  global::SfmElements.Equation variable = this._model.Variable;
	  this._equationPanelStub.IsEnabled = true;
	  this._descriptionPanelStub.IsEnabled = true;
	  this._variableEditor.SetModel (variable);
	  this._variableEditor.Model.SetModel (variable);
	  this._equationPanelStub.SetModel (variable);
	  this._descriptionPanel.SetModel (variable);
	  this._descriptionPanelStub.SetModel (variable);
	}
      else
	{
	  this._equationPanelStub.IsEnabled = false;
	  this._descriptionPanelStub.IsEnabled = false;
	  // The casts pick the Equation overload of SetModel for the null argument.
	  this._variableEditor.SetModel (null);
	  this._variableEditor.Model.SetModel (null);
	  this._equationPanelStub.SetModel (null);
	  this._descriptionPanel.SetModel (null);
	  this._descriptionPanelStub.SetModel (null);
	}
      // Must balance the Activate above on every path; if the count is left above zero,
      // RefreshCanApply stops updating the flag and the Apply button.
      this.Deactivate ();
    }

    // The method to attach the control to the equation tab item
    private void AttachEquationControl (System.Windows.Controls.Control control, string header)
    {
      // The field is updated inside the call only when the control changes, so switching back and
      // forth does not reattach the same control.
      if (!object.ReferenceEquals (this._equationTabItemControl, control))
	{
	  this.AttachControl (this._equationTabItem, this._equationTabItemControl = control, header);
	}
    }

    // The method to attach the control to the description tab item
    private void AttachDescriptionControl (System.Windows.Controls.Control control, string header)
    {
      if (!object.ReferenceEquals (this._descriptionTabItemControl, control))
	{
	  this.AttachControl (this._descriptionTabItem, this._descriptionTabItemControl = control, header);
	}
    }

    // The method to attach the control to the tab item
    private void AttachControl (
      System.Windows.Controls.TabItem tabItem, 
      System.Windows.Controls.Control control, 
      string header)
    {
      // Each tab item's content is the UserControl made in the constructor; casting anything else
      // here would throw.
      var userControl = (System.Windows.Controls.UserControl)tabItem.Content;
      tabItem.Header = header;

      // The header is always reset, but the content is replaced only when it is a different
      // control.
      if (!object.ReferenceEquals (userControl.Content, control))
	{
	  control.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
	  control.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
	  userControl.Content = control;
	}
    }

    // The method to display the titles
    private void DisplayTitles ()
    {
      // When hidden, the titles are cleared to null instead of keeping stale values.
      if (this.IsVisible)
        {
	  var caption = this._model.Caption;
	  var expression = this._model.Expression;
	  var value = this._model.Value;
	  this._variableEditor.SetTitles (caption, expression, value);
	  this._variableEditor.Model.SetTitles (caption, expression, value);
	  this._equationPanelStub.SetTitles (caption, expression, value);
	  this._descriptionPanel.SetTitles (caption, expression, value);
	  this._descriptionPanelStub.SetTitles (caption, expression, value);
	  return;
	}
      this._variableEditor.SetTitles (null, null, null);
      this._variableEditor.Model.SetTitles (null, null, null);
      this._equationPanelStub.SetTitles (null, null, null);
      this._descriptionPanel.SetTitles (null, null, null);
      this._descriptionPanelStub.SetTitles (null, null, null);
    }

    // The method to display the header
    private void DisplayHeader ()
    {
      // When hidden, the header is cleared to null, as with the titles.
      if (this.IsVisible)
        {
	  var text = this._model.Text;
	  this._variableEditor.SetHeader (text);
	  this._variableEditor.Model.SetHeader (text);
	  this._equationPanelStub.SetHeader (text);
	  this._descriptionPanel.SetHeader (text);
	  this._descriptionPanelStub.SetHeader (text);
	  return;
	}
      this._variableEditor.SetHeader (null);
      this._variableEditor.Model.SetHeader (null);
      this._equationPanelStub.SetHeader (null);
      this._descriptionPanel.SetHeader (null);
      this._descriptionPanelStub.SetHeader (null);
    }

    // Switch between the variable editor and its stub
    private void OnVariableEditorIsEnabledChanged (object sender, System.EventArgs e)
    {
      // The tab shows the real editor only while it is enabled and falls back to the stub with the
      // stub header otherwise.
      if (this._variableEditor.IsEnabled)
	{
	  this.AttachEquationControl (_variableEditor, equationPaneText);
	  return;
	}
      this.AttachEquationControl (this._equationPanelStub, equationPaneStubText);
    }

    // Switch between the description panel and its stub
    private void OnDescriptionPanelIsEnabledChanged (object sender, System.EventArgs e)
    {
      if (this._descriptionPanel.IsEnabled)
	{
	  this.AttachDescriptionControl (_descriptionPanel, descrPaneText);
	  return;
	}
      this.AttachDescriptionControl (this._descriptionPanelStub, descrPaneStubText);
    }

    // Pass the footer of the variable editor on
    private void OnVariableEditorFooterChanged (object sender, System.EventArgs e)
    {
      // The variable editor's footer is copied to its model editor and to the description panel so
      // all three show the same footer.
      this._variableEditor.Model.SetFooter (this._variableEditor.Footer);
      this._descriptionPanel.SetFooter (this._variableEditor.Footer);
    }

    // Handle the footer change of the model editor
    private void OnVariableModelEditorFooterChanged (object sender, System.EventArgs e)
    {
    }

    // Handle the footer change of the description panel
    private void OnDescriptionPanelFooterChanged (object sender, System.EventArgs e)
    {
    }

    // Handle the tag change of the variable editor
    private void OnVariableEditorTagChanged (object sender, System.EventArgs e)
    {
    }

    // Pass the tag of the model editor on
    private void OnVariableModelEditorTagChanged (object sender, System.EventArgs e)
    {
      // The model editor's tag is copied back to the variable editor and to the description panel.
      this._variableEditor.SetTag (this._variableEditor.Model.Tag);
      this._descriptionPanel.SetTag (this._variableEditor.Model.Tag);
    }

    // Handle the tag change of the description panel
    private void OnDescriptionPanelTagChanged (object sender, System.EventArgs e)
    {
    }

    // Refresh the applying flag
    private void OnVariableEditorIsActiveChanged (object sender, System.EventArgs e)
    {
      this.RefreshCanApply ();
    }

    // Refresh the applying flag
    private void OnVariableModelEditorIsActiveChanged (object sender, System.EventArgs e)
    {
      this.RefreshCanApply ();
    }

    // Refresh the applying flag
    private void OnDescriptionPanelIsActiveChanged (object sender, System.EventArgs e)
    {
      this.RefreshCanApply ();
    }

    // The method to change the applying flag
    private void RefreshCanApply ()
    {
      // While any Activate is outstanding the flag is frozen; the final Deactivate recomputes it
      // from the same three IsActive values, so no update is lost.
      if (this._applyNeedCount == 0)
	{
	  // Changes can be applied when any of the three editors has pending edits.
	  this.SetCanApply (
	    this._variableEditor.IsActive || 
	    this._variableEditor.Model.IsActive || 
	    this._descriptionPanel.IsActive);
	}
    }

    // Get whether the changes can be applied
    public bool IsActive
    {
      get { return this._canApply; }
    }

    // The control is active while its changes can be applied
    bool global::App.Tree.IPlotControl.IsActive ()
    {
      return this.IsActive;
    }

    // The method to change the applying flag
    protected void SetCanApply (bool value)
    {
      // Events fire and the button changes only on a real change of the flag.
      if (this._canApply != value)
	{
	  this._canApply = value;
	  this._applyButton.IsEnabled = value;
	  // The flag change is published through the _started handlers.
	  this.OnCanApplyChanged (System.EventArgs.Empty);
	}
    }

    // Suspend the refreshing of the applying flag
    public void Activate ()
    {
      this._applyNeedCount++;
    }

    // Resume the refreshing of the applying flag
    public void Deactivate ()
    {
      // Only the call that brings the count back to zero recomputes the flag. With nested Activate
      // calls, as ApplyChanges wrapping editor Deactivate calls, the count goes 1, 2, back to 1,
      // then 0, and the flag is set once.
      if (-- this._applyNeedCount == 0)
	{
	  this.SetCanApply (
	    this._variableEditor.IsActive || 
	    this._variableEditor.Model.IsActive || 
	    this._descriptionPanel.IsActive);
	}
    }

    // Add a new handler for the event emitted when the applying flag has changed
    public void AddStarted (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._started;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._started, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveStarted (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._started;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._started, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Add a new handler for the event emitted when the changes were applied by the OK button
    public void AddStopped (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._stopped;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._stopped, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveStopped (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._stopped;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._stopped, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Add a new handler for the event emitted when the changes were reverted by the Cancel button
    public void AddPaused (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._paused;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._paused, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemovePaused (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._paused;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._paused, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Add a new handler for the event emitted when the changes were applied by the Apply button
    public void AddResumed (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._resumed;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._resumed, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveResumed (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._resumed;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._resumed, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Add a new handler for the event emitted when the editing was cancelled
    public void AddClosed (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._closed;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._closed, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveClosed (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._closed;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._closed, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Get the OK button
    protected System.Windows.Controls.Button GetOkButton ()
    {
      return this._okButton;
    }

    // Get the Cancel button
    protected System.Windows.Controls.Button GetCancelButton ()
    {
      return this._cancelButton;
    }

    // Get the Apply button
    protected System.Windows.Controls.Button GetApplyButton ()
    {
      return this._applyButton;
    }

    // Raised when the applying flag has changed
    protected virtual void OnCanApplyChanged (System.EventArgs e)
    {
      if (this._started != null) 
	{
	  this._started (this, e);
	}
    }

    // Raised when the changes were applied by the OK button
    protected virtual void OnApplied (System.EventArgs e)
    {
      if (this._stopped != null) 
	{
	  this._stopped (this, e);
	}
    }

    // Raised when the changes were reverted by the Cancel button
    protected virtual void OnReverted (System.EventArgs e)
    {
      if (this._paused != null) 
	{
	  this._paused (this, e);
	}
    }

    // Raised when the changes were applied by the Apply button
    protected virtual void OnAccepted (System.EventArgs e)
    {
      if (this._resumed != null) 
	{
	  this._resumed (this, e);
	}
    }

    // Raised when the editing was cancelled
    protected virtual void OnCancelled (System.EventArgs e)
    {
      if (this._closed != null) 
	{
	  this._closed (this, e);
	}
    }

    // Apply the changes and notify as by the OK button
    public void RaiseStarted (System.EventArgs e)
    {
      // OK applies first, then notifies through the _stopped handlers.
      this.ApplyChanges ();
      this.OnApplied (e);
    }

    // Revert the changes and notify as by the Cancel button
    public void RaiseStopped (System.EventArgs e)
    {
      // Cancel reverts first, then notifies through the _paused handlers.
      this.RevertChanges ();
      this.OnReverted (e);
    }

    // Apply the changes and notify as by the Apply button
    public void RaisePaused (System.EventArgs e)
    {
      // Apply commits like OK but notifies through the _resumed handlers, keeping the editor open
      // for more edits.
      this.ApplyChanges ();
      this.OnAccepted (e);
    }

    // Revert the changes and notify about the cancellation
    public void RaiseResumed (System.EventArgs e)
    {
      // Reverts and notifies through the _closed handlers; none of the buttons call this.
      this.RevertChanges ();
      this.OnCancelled (e);
    }

    // Apply the changes of all editors
    private void ApplyChanges ()
    {
      // Nothing happens unless some editor has pending edits, so OK or Apply with no changes
      // records no empty undo group.
      if (this.IsActive)
	{
	  this.Activate ();

	  // The recording check is made again after the editors are deactivated, so BeginChanges and
	  // EndChanges are only paired if recording stays on between the two checks.
	  if (((global::App.Layout.IProjectSession)this._project.Content).IsRecordingChanges ())
	    {
	      this._project.Content.BeginChanges (messageText);
	      ((global::App.Layout.IProjectSession)this._project.Content).AddChange (new global::App.Tree.SuspendEditCommand (this));
	    }

	  // Each editor is checked separately, because Deactivate on an inactive editor is not called
	  // and only editors with pending edits commit them.
	  if (this._variableEditor.IsActive)
	    {
	      this._variableEditor.Deactivate ();
	    }
	  if (this._variableEditor.Model.IsActive)
	    {
	      this._variableEditor.Model.Deactivate ();
	    }
	  if (this._descriptionPanel.IsActive)
	    {
	      this._descriptionPanel.Deactivate ();
	    }

	  if (((global::App.Layout.IProjectSession)this._project.Content).IsRecordingChanges ())
	    {
	      ((global::App.Layout.IProjectSession)this._project.Content).AddChange (new global::App.Tree.ResumeEditCommand (this));
	      this._project.Content.EndChanges (messageText);
	    }

	  // Balances the Activate at the top; here the Apply flag is recomputed from the now inactive
	  // editors, which normally clears it.
	  this.Deactivate ();
	}
    }

    // Revert the changes of all editors
    private void RevertChanges ()
    {
      // Cancel with no pending edits does nothing, matching ApplyChanges.
      if (this.IsActive)
	{
	  this.Activate ();

	  // Disable is used here instead of Deactivate, so the pending edits of each active editor are
	  // dropped rather than committed.
	  if (this._variableEditor.IsActive)
	    {
	      this._variableEditor.Disable ();
	    }
	  if (this._variableEditor.Model.IsActive)
	    {
	      this._variableEditor.Model.Disable ();
	    }
	  if (this._descriptionPanel.IsActive)
	    {
	      this._descriptionPanel.Disable ();
	    }

	  this.Deactivate ();
	}
    }

    // Apply the changes
    private void OnApplyClick (object sender, System.EventArgs e)
    {
      // The Apply button maps to RaisePaused, which applies and raises the accepted notification.
      this.RaisePaused (e);
    }

    // Revert the changes
    private void OnCancelClick (object sender, System.EventArgs e)
    {
      // The Cancel button maps to RaiseStopped, which reverts and raises the reverted
      // notification.
      this.RaiseStopped (e);
    }

    // Apply the changes and close
    private void OnOkClick (object sender, System.EventArgs e)
    {
      // The OK button maps to RaiseStarted, which applies and raises the applied notification.
      this.RaiseStarted (e);
    }

    // Get whether the model is dirty
    public bool GetModelDirty ()
    {
      return _model.GetDirty ();
    }

    // Set whether the model is dirty
    public void SetModelDirty (bool value)
    {
            _model.SetDirty (value);
    }

    // Add a new handler for the event emitted when the model has changed
    public void AddModelChanged (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._modelChanged;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._modelChanged, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveModelChanged (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._modelChanged;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._modelChanged, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Add a new handler for the event emitted when the model has been refreshed
    public void AddModelRefreshed (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._modelRefreshed;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._modelRefreshed, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveModelRefreshed (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._modelRefreshed;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._modelRefreshed, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Forward the model change notification
    private void ForwardModelChanged (object sender, System.EventArgs e)
    {
      // Model notifications are re-raised with this editor as the sender, not the model.
      this.OnModelChanged (e);
    }

    // Forward the model refresh notification
    private void ForwardModelRefreshed (object sender, System.EventArgs e)
    {
      this.OnModelRefreshed (e);
    }

    // Raised when the model has changed
    protected virtual void OnModelChanged (System.EventArgs e)
    {
      if (this._modelChanged != null) 
	{
	  this._modelChanged (this, e);
	}
    }

    // Raised when the model has been refreshed
    protected virtual void OnModelRefreshed (System.EventArgs e)
    {
      if (this._modelRefreshed != null) 
	{
	  this._modelRefreshed (this, e);
	}
    }

    // Return an empty string instead of null
    private static string EmptyIfNull (string value)
    {
      // Null becomes an empty string so SetText compares against "" and the text never holds null.
      if (value != null)
	{
	  return value;
	}
      return "";
    }

    // Add a new handler for the event emitted when the text has changed
    public void AddTextChanged (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._textChanged;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Combine (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._textChanged, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Remove the specified handler
    public void RemoveTextChanged (System.EventHandler handler)
    {
      System.EventHandler comparand;
      System.EventHandler oldHandler = this._textChanged;
      
      do 
	{
	  comparand = oldHandler;
	  System.EventHandler newHandler = (System.EventHandler)System.Delegate.Remove (comparand, handler);
	  oldHandler = System.Threading.Interlocked.CompareExchange (ref this._textChanged, newHandler, comparand);
	}
      while (!object.ReferenceEquals (oldHandler, comparand));
    }

    // Get the text
    public string GetText ()
    {
      return this._strippedExpr;
    }

    // Set the text
    public void SetText (string value)
    {
      // Ordinal string comparison; an equal value raises no text event.
      if (this._strippedExpr != value)
	{
	  this._strippedExpr = value;
	  this.OnTextChanged (System.EventArgs.Empty);
	}
    }

    // Raised when the text has changed
    protected virtual void OnTextChanged (System.EventArgs e)
    {
      if (this._textChanged != null) 
	{
	  this._textChanged (this, e);
	}
    }

    // Refresh the editor when its visibility changes
    private void OnIsVisibleChanged (object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      this.RefreshAll ();
    }
  }
}
