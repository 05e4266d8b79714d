/*
 * Builds a bordered WPF panel where the user types start time, stop time, time step, run count and
 * an optional seed as raw text, and picks an integration method and a random source from two
 * radio-button groups. The static constructor loads every caption from resources before any
 * instance exists, so the instance constructor can place them straight into labels and buttons.
 * Callers fill the fields with the Set methods, subscribe through AddAccepted/AddCancelled, and
 * read the values back with the Get methods once the Ok or Cancel click is passed on through the
 * private events. Text fields come back unparsed, and each enum getter returns its last option
 * when no earlier button is checked.
 */
using Model;

namespace RenreNex.UI.Utils;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Resources;

/// <summary>
/// A helper control to provide a simulation specs.
/// </summary>
public class SelectParameterControl: UserControl
{
    /// <summary>
    /// Filled once per type by the static constructor; if a key is absent from the resource set,
    /// GetString returns null and the matching label or button shows no text.
    /// </summary>
    private static readonly String initialConditionText;
    private static readonly String startTimeText;
    private static readonly String stopTimeText;
    private static readonly String dTimeText;
    private static readonly String integrationMethodText;
    private static readonly String eulerMethodText;
    private static readonly String rungeKutta2Text;
    private static readonly String rungeKutta4Text;
    private static readonly String randomText;
    private static readonly String strongRndText;
    private static readonly String simpleRndText;
    private static readonly String simpleRndWithSeedText;
    private static readonly String monteCarloText;
    private static readonly String runCountText;
    private static readonly String okText;
    private static readonly String cancelText;

    /// <summary>
    /// Only controls whose state the accessors read or write are kept as fields; the section
    /// headings, spacer labels and panels stay local to the constructor.
    /// </summary>
    private Label startTime;
    private Label stopTime;
    private Label dTime;
    private TextBox dTimeValue;
    private TextBox startTimeValue;
    private TextBox stopTimeValue;
    private RadioButton euler;
    private RadioButton rungeKutta2;
    private RadioButton rungeKutta4;
    private RadioButton strongRnd;
    private RadioButton simpleRnd;
    private RadioButton simpleRndWithSeed;
    private TextBox seed;
    private Label runCountLabel;
    private TextBox runCount;
    private Button okButton;
    private Button cancelButton;

    /// <summary>
    /// Runs once before the first instance is built; the resource base name is the full type name,
    /// so the embedded resources must carry that name, and GetString picks strings for the current
    /// UI culture.
    /// </summary>
    static SelectParameterControl()
    {
        var assembly = typeof(SelectParameterControl).Assembly;
        var manager = new ResourceManager(typeof(SelectParameterControl).FullName, assembly);

        initialConditionText = manager.GetString("initialConditionText");
        startTimeText = manager.GetString("startTimeText");
        stopTimeText = manager.GetString("stopTimeText");
        dTimeText = manager.GetString("dTimeText");
        integrationMethodText = manager.GetString("integrationMethodText");
        eulerMethodText = manager.GetString("eulerMethodText");
        rungeKutta2Text = manager.GetString("rungeKutta2Text");
        rungeKutta4Text = manager.GetString("rungeKutta4Text");
        randomText = manager.GetString("randomText");
        strongRndText = manager.GetString("strongRndText");
        simpleRndText = manager.GetString("simpleRndText");
        simpleRndWithSeedText = manager.GetString("simpleRndWithSeedText");
        monteCarloText = manager.GetString("monteCarloText");
        runCountText = manager.GetString("runCountText");
        okText = manager.GetString("okText");
        cancelText = manager.GetString("cancelText");
    }

    // Occurs when the Ok button has been pressed.
    private event EventHandler Accepted;

    // Occurs when the Cancel button has been pressed.
    private event EventHandler Cancelled;

    /// <summary>
    /// Adds a handler invoked when the Ok button has been pressed.
    /// </summary>
    public void AddAccepted(EventHandler handler)
    {
        // Adding the same handler twice makes it run twice per click; RemoveAccepted takes away
        // one occurrence at a time.
        Accepted += handler;
    }

    /// <summary>
    /// Removes a handler invoked when the Ok button has been pressed.
    /// </summary>
    public void RemoveAccepted(EventHandler handler)
    {
        Accepted -= handler;
    }

    /// <summary>
    /// Adds a handler invoked when the Cancel button has been pressed.
    /// </summary>
    public void AddCancelled(EventHandler handler)
    {
        Cancelled += handler;
    }

    /// <summary>
    /// Removes a handler invoked when the Cancel button has been pressed.
    /// </summary>
    public void RemoveCancelled(EventHandler handler)
    {
        Cancelled -= handler;
    }

    /// <summary>
    /// Gets a reference to the Ok button.
    /// </summary>
    public Button GetOkButton()
    {
        // Returns the same Button instance the constructor placed in the layout, so changes the
        // caller makes to it show on screen.
        return this.okButton;
    }

    /// <summary>
    /// Gets a reference to the Cancel button.
    /// </summary>
    public Button GetCancelButton()
    {
        return this.cancelButton;
    }

    /// <summary>
    /// Raises the Accepted event.
    /// </summary>
    protected virtual void OnAccepted(EventArgs e)
    {
        // With no subscribers the event field is null, and invoking it would throw a
        // NullReferenceException; handlers run synchronously in the order they were added.
        if (Accepted != null) {
            Accepted(this, e);
        }   
    }

    /// <summary>
    /// Raises the Cancelled event.
    /// </summary>
    protected virtual void OnCancelled(EventArgs e)
    {
        if (Cancelled != null) {
            Cancelled(this, e);
        }   
    }

    /// <summary>
    /// Create a new instance of the UI control.
    /// </summary>
    public SelectParameterControl()
    {
        // initialize components

        var initialCondition = new Label() { 
            Content = initialConditionText,
            Margin = new Thickness(15) };
        // Captions are right-aligned so they sit against the text boxes in column 1 of the grid
        // below.
        this.startTime = new Label() { 
            Content = startTimeText,
            HorizontalContentAlignment = HorizontalAlignment.Right };
        this.stopTime = new Label() { 
            Content = stopTimeText,
            HorizontalContentAlignment = HorizontalAlignment.Right };
        this.dTime = new Label() { 
            Content = dTimeText,
            HorizontalContentAlignment = HorizontalAlignment.Right };
        this.dTimeValue = new TextBox() {
            VerticalAlignment = VerticalAlignment.Center };
        this.startTimeValue = new TextBox() {
            VerticalAlignment = VerticalAlignment.Center };
        this.stopTimeValue = new TextBox() {
            VerticalAlignment = VerticalAlignment.Center };

        StackPanel initialConditionPanel = new StackPanel() {
            Margin = new Thickness(15)
        };
        // Five columns are defined, but children go only into columns 0 and 1; the four columns
        // other than column 1 share the remaining width equally. The three rows hold start, stop
        // and step, one label and one text box each.
        Grid initialConditionGrid = new Grid();
        initialConditionGrid.ColumnDefinitions.Add(new ColumnDefinition());
        initialConditionGrid.ColumnDefinitions.Add(new ColumnDefinition());
        initialConditionGrid.ColumnDefinitions.Add(new ColumnDefinition());
        initialConditionGrid.ColumnDefinitions.Add(new ColumnDefinition());
        initialConditionGrid.ColumnDefinitions.Add(new ColumnDefinition());
        // Fixes the text-box column at 100 device-independent units, so the edits keep their width
        // when the 500-wide scroll viewer resizes the other columns.
        initialConditionGrid.ColumnDefinitions[1].Width = new GridLength(100);
        initialConditionGrid.RowDefinitions.Add(new RowDefinition());
        initialConditionGrid.RowDefinitions.Add(new RowDefinition());
        initialConditionGrid.RowDefinitions.Add(new RowDefinition());
        Grid.SetRow(this.startTime, 0);
        Grid.SetColumn(this.startTime, 0);
        Grid.SetRow(this.startTimeValue, 0);
        Grid.SetColumn(this.startTimeValue, 1);
        initialConditionGrid.Children.Add(this.startTime);
        initialConditionGrid.Children.Add(this.startTimeValue);
        Grid.SetRow(this.stopTime, 1);
        Grid.SetColumn(this.stopTime, 0);
        Grid.SetRow(this.stopTimeValue, 1);
        Grid.SetColumn(this.stopTimeValue, 1);
        initialConditionGrid.Children.Add(this.stopTime);
        initialConditionGrid.Children.Add(this.stopTimeValue);
        Grid.SetRow(this.dTime, 2);
        Grid.SetColumn(this.dTime, 0);
        Grid.SetRow(this.dTimeValue, 2);
        Grid.SetColumn(this.dTimeValue, 1);
        initialConditionGrid.Children.Add(this.dTime);
        initialConditionGrid.Children.Add(this.dTimeValue);
        initialConditionPanel.Children.Add(initialCondition);
        initialConditionPanel.Children.Add(initialConditionGrid);

        var integrationMethod = new Label() {
            Content = integrationMethodText,
            Margin = new Thickness(15)
        };
        // A shared GroupName makes the three buttons mutually exclusive, so checking one clears
        // the others; the getters and setters below rely on this.
        var groupName = "Integration Method";
        this.euler = new RadioButton() {
            Content = eulerMethodText,
            GroupName = groupName
        };
        this.rungeKutta2 = new RadioButton() {
            Content = rungeKutta2Text,
            GroupName = groupName
        };
        // Runge-Kutta 4 is the default, and it is also what GetIntegrationMethod falls back to
        // when neither of the other two buttons is checked.
        this.rungeKutta4 = new RadioButton() {
            Content = rungeKutta4Text,
            IsChecked = true,
            GroupName = groupName
        };
        initialConditionPanel.Children.Add(integrationMethod);
        initialConditionPanel.Children.Add(this.euler);
        initialConditionPanel.Children.Add(this.rungeKutta2);
        initialConditionPanel.Children.Add(this.rungeKutta4);

        var random = new Label() {
            Content = randomText,
            Margin = new Thickness(15)
        };
        var groupName2 = "Random Number Generator";
        this.strongRnd = new RadioButton() {
            Content = strongRndText,
            GroupName = groupName2
        };
        // Simple is checked by default, which is why the seed box below starts disabled.
        this.simpleRnd = new RadioButton() {
            Content = simpleRndText,
            GroupName = groupName2,
            IsChecked = true
        };
        this.simpleRndWithSeed = new RadioButton() {
            Content = simpleRndWithSeedText,
            GroupName = groupName2
        };
        // These two handlers keep the seed box enabled only while the seeded option is checked,
        // whether the user clicks it or SetRandomSource checks it in code.
        this.simpleRndWithSeed.Checked += SimpleRndWithSeedChecked;
        this.simpleRndWithSeed.Unchecked += SimpleRndWithSeedUnchecked;
        // The empty label only adds space between the radio button and the seed box; runCountSpace
        // plays the same role further down.
        var seedLabel = new Label();
        this.seed = new TextBox() { 
            VerticalAlignment = VerticalAlignment.Center,
            IsEnabled = false,
            MinWidth = 32 };
        StackPanel seedPanel = new StackPanel();
        seedPanel.Orientation = Orientation.Horizontal;
        seedPanel.Children.Add(this.simpleRndWithSeed);
        seedPanel.Children.Add(seedLabel);
        seedPanel.Children.Add(this.seed);
        initialConditionPanel.Children.Add(random);
        initialConditionPanel.Children.Add(this.strongRnd);
        initialConditionPanel.Children.Add(this.simpleRnd);
        initialConditionPanel.Children.Add(seedPanel);

        var monteCarlo = new Label() {
            Content = monteCarloText,
            Margin = new Thickness(15)
        };
        this.runCountLabel = new Label() {
            Content = runCountText
        };
        var runCountSpace = new Label();
        this.runCount = new TextBox() {
            VerticalAlignment = VerticalAlignment.Center,
            MinWidth = 32
        };
        StackPanel runCountPanel = new StackPanel();
        runCountPanel.Orientation = Orientation.Horizontal;
        runCountPanel.Children.Add(this.runCountLabel);
        runCountPanel.Children.Add(runCountSpace);
        runCountPanel.Children.Add(this.runCount);
        initialConditionPanel.Children.Add(monteCarlo);
        initialConditionPanel.Children.Add(runCountPanel);

        initialCondition.FontWeight = FontWeights.Bold;
        integrationMethod.FontWeight = FontWeights.Bold;
        random.FontWeight = FontWeights.Bold;
        monteCarlo.FontWeight = FontWeights.Bold;

        // The scroll viewer has a fixed 500 by 300 size, and its scroll bars appear only when the
        // stacked sections are larger than that.
        ScrollViewer scrollViewer = new ScrollViewer() {
            Content = initialConditionPanel,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Width = 500,
            Height = 300
        };

        // OK and Cancel buttons

        this.okButton = new Button() {
            Content = okText,
            Margin = new Thickness(5) };
        // The click handlers only raise the events; any closing or validation is up to the
        // subscribers.
        this.okButton.Click += okButtonClick;        
        this.cancelButton = new Button() {
            Content = cancelText,
            Margin = new Thickness(5) };
        this.cancelButton.Click += cancelButtonClick;        
        var buttonsPanel = new StackPanel() { 
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center };
        buttonsPanel.Children.Add(this.okButton);
        buttonsPanel.Children.Add(this.cancelButton);

        // center panel

        StackPanel centerPanel = new StackPanel();
        centerPanel.Children.Add(scrollViewer);
        centerPanel.Children.Add(buttonsPanel);

        // The black border wraps the scroll area and the button row, and it replaces any content
        // the UserControl had.
        Border frame = new Border() {
            BorderThickness = new Thickness(1.0),
            BorderBrush = Brushes.Black,
            Child = centerPanel
        };
        this.Content = frame;
    }

    // Call Accepted
    private void okButtonClick(object sender, RoutedEventArgs e)
    {
        // No data is sent with the event; subscribers read the entered values through the Get
        // methods.
        OnAccepted(EventArgs.Empty);
    }

    // Call Cancelled
    private void cancelButtonClick(object sender, RoutedEventArgs e)
    {
        OnCancelled(EventArgs.Empty);
    }

    /// <summary>
    /// Copies the background of the specified control.
    /// </summary>
    /// <param name="control">The specified control.</param>
    public void SetBackgroundFrom(Control control)
    {	
        // Takes the Background value of the given control, so passing null throws a
        // NullReferenceException.
        this.Background = control.Background;
    }

    /// <summary>
    /// Gets the content of the Start Time edit.
    /// </summary>
    public string GetStartTime()
    {
        // Returns the text as typed, possibly empty or non-numeric; parsing and range checks are
        // left to the caller.
        return this.startTimeValue.Text;
    }

    /// <summary>
    /// Sets the content of the Start Time edit.
    /// </summary>
    public void SetStartTime(string text)
    {
        this.startTimeValue.Text = text;
    }

    /// <summary>
    /// Gets the content of the Stop Time edit.
    /// </summary>
    public string GetStopTime()
    {
        return this.stopTimeValue.Text;
    }

    /// <summary>
    /// Sets the content of the Stop Time edit.
    /// </summary>
    public void SetStopTime(string text)
    {
        this.stopTimeValue.Text = text;
    }

    /// <summary>
    /// Gets the content of the time step edit.
    /// </summary>
    public string GetDTime()
    {
        return this.dTimeValue.Text;
    }

    /// <summary>
    /// Sets the content of the time step edit.
    /// </summary>
    public void SetDTime(string text)
    {
        this.dTimeValue.Text = text;
    }

    /// <summary>
    /// Gets the content of the Run Count edit.
    /// </summary>
    public string GetRunCount()
    {
        return this.runCount.Text;
    }

    /// <summary>
    /// Sets the content of the Run Count edit.
    /// </summary>
    public void SetRunCount(string text)
    {
        this.runCount.Text = text;
    }

    /// <summary>
    /// Gets the integration method.
    /// </summary>
    public Theme GetIntegrationMethod()
    {
        // The checks run in order Euler, RungeKutta2, then a fallback, so RungeKutta4 is returned
        // both when its button is checked and when no button is checked.
        if (GetIsChecked(this.euler))
        {
            return Theme.Euler;
        }
        else if (GetIsChecked(this.rungeKutta2))
        {
            return Theme.RungeKutta2;
        }
        else
        {
            return Theme.RungeKutta4;
        }
    }

    /// <summary>
    /// Sets the integration method.
    /// </summary>
    public void SetIntegrationMethod(Theme method)
    {                
        // Any value other than Euler or RungeKutta2 selects Runge-Kutta 4; checking one button
        // clears the other two through the shared group.
        if (method == Theme.Euler)
        {
            this.euler.IsChecked = true;
        }
        else if (method == Theme.RungeKutta2)
        {
            this.rungeKutta2.IsChecked = true;
        }
        else
        {
            this.rungeKutta4.IsChecked = true;
        }
    }

    /// <summary>
    /// Gets the random number generator.
    /// </summary>
    public Layout2 GetRandomSource()
    {
        // The checks run in order Simple, SimpleWithSeed, then a fallback, so Strong is returned
        // when its own button is checked and also when no button is checked.
        if (GetIsChecked(this.simpleRnd))
        {
            return Layout2.Simple;
        }
        else if (GetIsChecked(this.simpleRndWithSeed))
        {
            return Layout2.SimpleWithSeed;
        }
        else
        {
            return Layout2.Strong;
        }
    }

    /// <summary>
    /// Sets the random number generator.
    /// </summary>
    public void SetRandomSource(Layout2 source)
    {                
        // Values other than Simple and SimpleWithSeed select the strong generator. Moving the
        // check away from the seeded option fires its Unchecked handler, which disables the seed
        // box.
        if (source == Layout2.Simple)
        {
            this.simpleRnd.IsChecked = true;
        }
        else if (source == Layout2.SimpleWithSeed)
        {
            this.simpleRndWithSeed.IsChecked = true;
        }
        else
        {
            this.strongRnd.IsChecked = true;
        }
    }

    /// <summary>
    /// Gets the content of the Seed edit.
    /// </summary>
    public string GetRandomSeed()
    {
        // Returns the text even while the box is disabled, so a stale seed can come back when the
        // seeded option is not selected.
        return this.seed.Text;
    }

    /// <summary>
    /// Sets the content of the Seed edit.
    /// </summary>
    public void SetRandomSeed(string text)
    {
        this.seed.Text = text;
    }

    // Determines whether the radio button is checked,
    // but does not throw a null reference exception
    // as the IsChecked property returns bool?
    private bool GetIsChecked(RadioButton e)
    {
        // IsChecked is a nullable bool, and null means indeterminate; comparing with true maps
        // both null and false to false.
        bool? f = e.IsChecked;
        return (f == true);
    }

    // Switch on/off editing the Seed field
    private void SimpleRndWithSeedChecked(object sender, RoutedEventArgs e)
    {
        // Both handlers read the button's current state instead of setting a fixed value, so the
        // seed box follows what the radio button finally shows.
        this.seed.IsEnabled = GetIsChecked(this.simpleRndWithSeed);
    }

    // Switch on/off editing the Seed field
    private void SimpleRndWithSeedUnchecked(object sender, RoutedEventArgs e)
    {
        this.seed.IsEnabled = GetIsChecked(this.simpleRndWithSeed);
    }
}
