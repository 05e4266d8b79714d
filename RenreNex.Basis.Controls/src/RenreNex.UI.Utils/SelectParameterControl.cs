/*
 * Builds, entirely in code, a bordered Avalonia panel for editing simulation run settings: start,
 * stop and step times, an integration method, a random generator with an optional seed, and a
 * Monte Carlo run count, followed by OK and Cancel buttons. The constructor creates every widget
 * once, and the public getters and setters then read or write those widgets directly. Times, seed
 * and run count travel as raw strings, while the two radio groups map to ViewState and
 * PriorityLevel values. Button clicks pass through private routed handlers to OnOkClicked or
 * OnCancelClicked, which call whatever delegates were registered through the Add and Remove
 * handler methods. The seed box stays enabled only while the seeded generator is checked.
 */
using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using App.Selection;

namespace RenreNex.UI.Utils
{

	// Contains the UI for parameter selection.
	public class SelectParameterControl : UserControl
	{

		// The resource manager.
		private readonly static ResourceManager resourceManager =
			new ResourceManager (typeof(SelectParameterControl));

		// Get the localized strings.
		private readonly static string initialConditionText = resourceManager.GetString("initialConditionText");
		/// <summary>
		/// These strings are looked up once, when the type is initialized, and every instance
		/// shares them, so changing the UI culture afterwards does not relabel controls that have
		/// already been built.
		/// </summary>
		private readonly static string startTimeText = resourceManager.GetString("startTimeText");
		private readonly static string stopTimeText = resourceManager.GetString("stopTimeText");
		private readonly static string dTimeText = resourceManager.GetString("dTimeText");

		private readonly static string integrationMethodText = resourceManager.GetString("integrationMethodText");
		private readonly static string eulerMethodText = resourceManager.GetString("eulerMethodText");
		private readonly static string rungeKutta2Text = resourceManager.GetString("rungeKutta2Text");
		private readonly static string rungeKutta4Text = resourceManager.GetString("rungeKutta4Text");

		private readonly static string randomText = resourceManager.GetString("randomText");
		private readonly static string strongRndText = resourceManager.GetString("strongRndText");
		private readonly static string simpleRndText = resourceManager.GetString("simpleRndText");
		private readonly static string simpleRndWithSeedText = resourceManager.GetString("simpleRndWithSeedText");

		private readonly static string monteCarloText = resourceManager.GetString("monteCarloText");
		private readonly static string runCountText = resourceManager.GetString("runCountText");

		private readonly static string okText = resourceManager.GetString("okText");
		private readonly static string cancelText = resourceManager.GetString("cancelText");

		// The control components.
		private Label startTimeLabel;
		/// <summary>
		/// Widgets that later methods read or write are kept as fields, while group labels, spacers
		/// and panels stay local to the constructor.
		/// </summary>
		private Label stopTimeLabel;
		private Label dTimeLabel;

		private TextBox startTimeTextBox;
		private TextBox stopTimeTextBox;
		private TextBox dTimeTextBox;

		private RadioButton eulerButton;
		private RadioButton rungeKutta2Button;
		private RadioButton rungeKutta4Button;

		private RadioButton simpleRndButton;
		private RadioButton simpleRndWithSeedButton;
		private RadioButton strongRndButton;
		private TextBox seedTextBox;
		private Label runCountLabel;
		private TextBox runCountTextBox;

		private Button okButton;
		private Button cancelButton;

		/// <summary>
		/// Plain delegate fields stand in for events and are reached only through the Add and
		/// Remove handler methods, and each stays null until a first handler is added.
		/// </summary>
		private EventHandler okClick;
		private EventHandler cancelClick;

		public SelectParameterControl ()
		{
			// InitialConditionGroupLabel.
			var initialConditionGroupLabel = new Label ();
			initialConditionGroupLabel.Content = initialConditionText;
			initialConditionGroupLabel.Margin = new Avalonia.Thickness (15.0);

			// StartTimeLabel.
			this.startTimeLabel = new Label ();
			this.startTimeLabel.HorizontalContentAlignment = HorizontalAlignment.Right;
			this.startTimeLabel.Content = startTimeText;

			// StopTimeLabel.
			this.stopTimeLabel = new Label ();
			this.stopTimeLabel.HorizontalContentAlignment = HorizontalAlignment.Right;
			this.stopTimeLabel.Content = stopTimeText;

			// DTimeLabel.
			this.dTimeLabel = new Label ();
			this.dTimeLabel.HorizontalContentAlignment = HorizontalAlignment.Right;
			this.dTimeLabel.Content = dTimeText;

			// StartTimeTextBox.
			this.startTimeTextBox = new TextBox ();
			this.startTimeTextBox.VerticalAlignment = VerticalAlignment.Center;

			// StopTimeTextBox.
			this.stopTimeTextBox = new TextBox ();
			this.stopTimeTextBox.VerticalAlignment = VerticalAlignment.Center;

			// DTimeTextBox.
			this.dTimeTextBox = new TextBox ();
			this.dTimeTextBox.VerticalAlignment = VerticalAlignment.Center;

			// ParameterPanel.
			var parameterPanel = new StackPanel ();
			parameterPanel.Margin = new Avalonia.Thickness (15.0);
			// Only columns 0 and 1 receive children. Column 1 is fixed at 100 units, so the three
			// time text boxes share the same width.
			var parameterGrid = new Grid ();
			parameterGrid.ColumnDefinitions.Add (new ColumnDefinition ());
			parameterGrid.ColumnDefinitions.Add (new ColumnDefinition ());
			parameterGrid.ColumnDefinitions.Add (new ColumnDefinition ());
			parameterGrid.ColumnDefinitions.Add (new ColumnDefinition ());
			parameterGrid.ColumnDefinitions.Add (new ColumnDefinition ());
			parameterGrid.ColumnDefinitions [1].Width = new GridLength (100.0);
			parameterGrid.RowDefinitions.Add (new RowDefinition ());
			parameterGrid.RowDefinitions.Add (new RowDefinition ());
			parameterGrid.RowDefinitions.Add (new RowDefinition ());

			// Each row pairs a right-aligned label in column 0 with its text box in column 1: row
			// 0 holds the start time, row 1 the stop time and row 2 the step.
			Grid.SetRow (this.startTimeLabel, 0);
			Grid.SetColumn (this.startTimeLabel, 0);
			Grid.SetRow (this.startTimeTextBox, 0);
			Grid.SetColumn (this.startTimeTextBox, 1);
			parameterGrid.Children.Add (this.startTimeLabel);
			parameterGrid.Children.Add (this.startTimeTextBox);

			Grid.SetRow (this.stopTimeLabel, 1);
			Grid.SetColumn (this.stopTimeLabel, 0);
			Grid.SetRow (this.stopTimeTextBox, 1);
			Grid.SetColumn (this.stopTimeTextBox, 1);
			parameterGrid.Children.Add (this.stopTimeLabel);
			parameterGrid.Children.Add (this.stopTimeTextBox);

			Grid.SetRow (this.dTimeLabel, 2);
			Grid.SetColumn (this.dTimeLabel, 0);
			Grid.SetRow (this.dTimeTextBox, 2);
			Grid.SetColumn (this.dTimeTextBox, 1);
			parameterGrid.Children.Add (this.dTimeLabel);
			parameterGrid.Children.Add (this.dTimeTextBox);

			parameterPanel.Children.Add (initialConditionGroupLabel);
			parameterPanel.Children.Add (parameterGrid);

			// IntegrationMethodGroupLabel.
			var integrationMethodGroupLabel = new Label ();
			integrationMethodGroupLabel.Content = integrationMethodText;
			integrationMethodGroupLabel.Margin = new Avalonia.Thickness (15.0);
			// A shared GroupName makes checking one of these three buttons uncheck the other two.
			// The random generator group uses a different name, so the two groups never affect
			// each other.
			const string IntegrationGroupName = "Integration Method";

			// EulerButton.
			this.eulerButton = new RadioButton ();
			this.eulerButton.Content = eulerMethodText;
			this.eulerButton.GroupName = IntegrationGroupName;

			// RungeKutta2Button.
			this.rungeKutta2Button = new RadioButton ();
			this.rungeKutta2Button.Content = rungeKutta2Text;
			this.rungeKutta2Button.GroupName = IntegrationGroupName;

			// RungeKutta4Button.
			this.rungeKutta4Button = new RadioButton ();
			this.rungeKutta4Button.Content = rungeKutta4Text;
			// Runge-Kutta 4 starts checked, which matches the fallback branch in
			// GetIntegrationMethod.
			this.rungeKutta4Button.IsChecked = true;
			this.rungeKutta4Button.GroupName = IntegrationGroupName;

			// IntegrationMethodPanel.
			parameterPanel.Children.Add (integrationMethodGroupLabel);
			parameterPanel.Children.Add (this.eulerButton);
			parameterPanel.Children.Add (this.rungeKutta2Button);
			parameterPanel.Children.Add (this.rungeKutta4Button);

			// RandomNumberGeneratorGroupLabel.
			var rndGroupLabel = new Label ();
			rndGroupLabel.Content = randomText;
			rndGroupLabel.Margin = new Avalonia.Thickness (15.0);

			// StrongRndButton.
			this.strongRndButton = new RadioButton ();
			this.strongRndButton.Content = strongRndText;
			// This group name differs from IntegrationGroupName, so choosing a generator leaves
			// the integration choice untouched.
			const string RandomGroupName = "Random Number Generator";
			this.strongRndButton.GroupName = RandomGroupName;

			// SimpleRndButton.
			this.simpleRndButton = new RadioButton ();
			this.simpleRndButton.Content = simpleRndText;
			this.simpleRndButton.GroupName = RandomGroupName;
			// The simple generator is the starting choice, so the seeded button is unchecked and
			// the seed box below must start disabled.
			this.simpleRndButton.IsChecked = true;

			// SimpleRndWithSeedButton.
			this.simpleRndWithSeedButton = new RadioButton ();
			this.simpleRndWithSeedButton.Content = simpleRndWithSeedText;
			this.simpleRndWithSeedButton.GroupName = RandomGroupName;
			// The seed box follows this button through the handler, which runs both when the
			// button becomes checked and when the group unchecks it.
			this.simpleRndWithSeedButton.IsCheckedChanged += SimpleRndWithSeedButtonCheckedChanged;

			// SeedTextBox.
			var seedLabel = new Label ();
			this.seedTextBox = new TextBox ();
			this.seedTextBox.VerticalAlignment = VerticalAlignment.Center;
			// The box is disabled here because the checked-changed handler only reacts to later
			// changes and never sees the initial unchecked state.
			this.seedTextBox.IsEnabled = false;
			var seedPanel = new StackPanel ();
			seedPanel.Orientation = Orientation.Horizontal;
			seedPanel.Children.Add (this.simpleRndWithSeedButton);
			seedPanel.Children.Add (seedLabel);
			seedPanel.Children.Add (this.seedTextBox);

			// RandomNumberGeneratorPanel.
			parameterPanel.Children.Add (rndGroupLabel);
			parameterPanel.Children.Add (this.strongRndButton);
			parameterPanel.Children.Add (this.simpleRndButton);
			parameterPanel.Children.Add (seedPanel);

			// MonteCarloGroupLabel.
			var monteCarloGroupLabel = new Label ();
			monteCarloGroupLabel.Content = monteCarloText;
			monteCarloGroupLabel.Margin = new Avalonia.Thickness (15.0);

			// RunCountLabel.
			this.runCountLabel = new Label ();
			this.runCountLabel.Content = runCountText;

			// RunCountTextBox.
			var runSpaceLabel = new Label ();
			this.runCountTextBox = new TextBox ();
			this.runCountTextBox.VerticalAlignment = VerticalAlignment.Center;
			var runPanel = new StackPanel ();
			runPanel.Orientation = Orientation.Horizontal;
			runPanel.Children.Add (this.runCountLabel);
			runPanel.Children.Add (runSpaceLabel);
			runPanel.Children.Add (this.runCountTextBox);

			// MonteCarloPanel.
			parameterPanel.Children.Add (monteCarloGroupLabel);
			parameterPanel.Children.Add (runPanel);

			// Set Up the Font for the GroupLabels.
			initialConditionGroupLabel.FontWeight = FontWeight.Bold;
			integrationMethodGroupLabel.FontWeight = FontWeight.Bold;
			rndGroupLabel.FontWeight = FontWeight.Bold;
			monteCarloGroupLabel.FontWeight = FontWeight.Bold;

			// ScrolledParameterView.
			var scrolledParameterView = new ScrollViewer ();
			scrolledParameterView.Content = parameterPanel;
			scrolledParameterView.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			scrolledParameterView.VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			scrolledParameterView.Width = 500.0;
			scrolledParameterView.Height = 300.0;

			// OkButton
			this.okButton = new Button ();
			this.okButton.Content = okText;
			// Click goes to a private handler that re-raises it through the okClick delegate, so
			// hosts never subscribe to the button directly.
			this.okButton.Click += OkButtonClicked;
			this.okButton.Margin = new Avalonia.Thickness (5.0);

			// CancelButton
			this.cancelButton = new Button ();
			this.cancelButton.Content = cancelText;
			this.cancelButton.Click += CancelButtonClicked;
			this.cancelButton.Margin = new Avalonia.Thickness (5.0);

			// ButtonPanel.
			var buttonPanel = new StackPanel ();
			buttonPanel.Orientation = Orientation.Horizontal;
			buttonPanel.HorizontalAlignment = HorizontalAlignment.Center;
			buttonPanel.Children.Add (this.okButton);
			buttonPanel.Children.Add (this.cancelButton);

			// LayoutPanel.
			var layoutPanel = new StackPanel ();
			// Top to bottom, the scrollable settings sit above the centered button row.
			layoutPanel.Children.Add (scrolledParameterView);
			layoutPanel.Children.Add (buttonPanel);

			// DialogView.
			var dialogView = new Border ();
			dialogView.BorderThickness = new Avalonia.Thickness (1.0);
			dialogView.BorderBrush = Brushes.Black;
			dialogView.Child = layoutPanel;

			// Everything sits inside a one-unit black border. The control's own Background, set by
			// ApplyBackground, shows through behind it.
			Content = dialogView;
		}

		// Occurs when the user clicked the OK button.
		private void OkButtonClicked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			// The routed arguments are dropped, and subscribers receive this control as sender
			// with empty EventArgs.
			OnOkClicked (EventArgs.Empty);
		}

		// Occurs when the user clicked the Cancel button.
		private void CancelButtonClicked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			OnCancelClicked (EventArgs.Empty);
		}

		/// Adds a handler invoked when the OK button is clicked.
		public void AddOkHandler(EventHandler value)
		{
			// Delegate combining keeps duplicates, so adding the same handler twice makes it run
			// twice per click, and each removal takes away one occurrence.
			okClick += value;
		}

		/// Removes a handler invoked when the OK button is clicked.
		public void RemoveOkHandler(EventHandler value)
		{
			okClick -= value;
		}

		/// Adds a handler invoked when the Cancel button is clicked.
		public void AddCancelHandler(EventHandler value)
		{
			cancelClick += value;
		}

		/// Removes a handler invoked when the Cancel button is clicked.
		public void RemoveCancelHandler(EventHandler value)
		{
			cancelClick -= value;
		}

		/// Gets the OK button.
		public Button GetOkButton()
		{
			return this.okButton;
		}

		/// Gets the Cancel button.
		public Button GetCancelButton()
		{
			return this.cancelButton;
		}

		// You can raise an OkClicked event with this method.
		protected virtual void OnOkClicked(EventArgs e)
		{
			// The delegate is copied to a local before the null check, so a handler removed
			// between the check and the call cannot leave a null to invoke.
			var handler = this.okClick;
			if (handler != null) {
				handler (this, e);
			}
		}

		// You can raise a CancelClicked event with this method.
		protected virtual void OnCancelClicked(EventArgs e)
		{
			var handler = this.cancelClick;
			if (handler != null) {
				handler (this, e);
			}
		}

		/// Applies the background of the top level of the given control.
		public void ApplyBackground(Control control)
		{
			// The given control must already be attached to a top level, or GetTopLevel yields
			// null and there is no background to copy.
			var rootControl = TopLevel.GetTopLevel (control);
			Background = rootControl.Background;
		}

		/// Gets the start time string.
		public string GetStartTime()
		{
			// This returns the raw text without parsing, so callers must convert and validate
			// times such as "0", "10" or "0.01" themselves.
			return startTimeTextBox.Text;
		}

		/// Sets the start time string.
		public void SetStartTime(string value)
		{
			startTimeTextBox.Text = value;
		}

		/// Gets the stop time string.
		public string GetStopTime()
		{
			return stopTimeTextBox.Text;
		}

		/// Sets the stop time string.
		public void SetStopTime(string value)
		{
			stopTimeTextBox.Text = value;
		}

		/// Gets the time interval string.
		public string GetDeltaTime()
		{
			return dTimeTextBox.Text;
		}

		/// Sets the time interval string.
		public void SetDeltaTime(string value)
		{
			dTimeTextBox.Text = value;
		}

		/// Gets the run count string.
		public string GetRunCount()
		{
			return runCountTextBox.Text;
		}

		/// Sets the run count string.
		public void SetRunCount(string value)
		{
			runCountTextBox.Text = value;
		}

		/// Gets the integration method.
		public ViewState GetIntegrationMethod()
		{
			// Euler is tested first, then Runge-Kutta 2, and any other state, including none
			// checked, reads as RungeKutta4.
			if (RadioButtonIsChecked (this.eulerButton)) {
				return ViewState.Euler;
			} else if (RadioButtonIsChecked (this.rungeKutta2Button)) {
				return ViewState.RungeKutta2;
			} else {
				return ViewState.RungeKutta4;
			}
		}

		/// Sets the integration method.
		public void SetIntegrationMethod(ViewState value)
		{
			// Any value besides Euler and RungeKutta2 selects Runge-Kutta 4. Checking one button
			// clears the others through the shared group name.
			if (value == ViewState.Euler) {
				this.eulerButton.IsChecked = true;
			} else if (value == ViewState.RungeKutta2) {
				this.rungeKutta2Button.IsChecked = true;
			} else {
				this.rungeKutta4Button.IsChecked = true;
			}
		}

		/// Gets the random generator type in the model.
		public PriorityLevel GetRandomGenerator()
		{
			// Strong is the fallback, so if no generator button is checked this reports Strong
			// even though Simple is the constructor's default.
			if (RadioButtonIsChecked (this.simpleRndButton)) {
				return PriorityLevel.Simple;
			} else if (RadioButtonIsChecked (this.simpleRndWithSeedButton)) {
				return PriorityLevel.SimpleWithSeed;
			} else {
				return PriorityLevel.Strong;
			}
		}

		/// Sets the random generator type in the model.
		public void SetRandomGenerator(PriorityLevel value)
		{
			if (value == PriorityLevel.Simple) {
				this.simpleRndButton.IsChecked = true;
			} else if (value == PriorityLevel.SimpleWithSeed) {
				// Checking the seeded button raises its checked-changed event, which enables the
				// seed box. Later choosing another generator unchecks it and disables the box
				// again.
				this.simpleRndWithSeedButton.IsChecked = true;
			} else {
				this.strongRndButton.IsChecked = true;
			}
		}

		/// Gets the random seed string.
		public string GetSeed()
		{
			// The text is returned even while the box is disabled, so callers should consult
			// GetRandomGenerator before using the seed.
			return this.seedTextBox.Text;
		}

		/// Sets the random seed string.
		public void SetSeed(string value)
		{
			this.seedTextBox.Text = value;
		}

		// Whether the button is checked.
		private bool RadioButtonIsChecked(RadioButton radioButton)
		{
			// IsChecked is a nullable bool, and a null, indeterminate state counts as unchecked
			// here.
			bool state = radioButton.IsChecked.HasValue && radioButton.IsChecked.Value;
			return state;
		}

		// Occurs when we change the button 'simpleRndWithSeedButton'.
		private void SimpleRndWithSeedButtonCheckedChanged(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			// Because the state is re-read rather than toggled, the box always ends up matching
			// the button, whichever way the change went.
			this.seedTextBox.IsEnabled = RadioButtonIsChecked (simpleRndWithSeedButton);
		}

	}
}
