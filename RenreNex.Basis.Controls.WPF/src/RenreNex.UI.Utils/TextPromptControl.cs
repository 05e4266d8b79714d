namespace RenreNex.UI.Utils;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Resources;

/// <summary>
/// A simple text prompt control.
/// </summary>
public class TextPromptControl: UserControl
{
    private static readonly string okText;
    private static readonly string cancelText;

    private TextBlock promptLabel;
    private TextBox enteredText;
    private Button okButton;
    private Button cancelButton;

    static TextPromptControl()
    {
        var assembly = typeof(TextPromptControl).Assembly;
        var manager = new ResourceManager(typeof(TextPromptControl).FullName, assembly);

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
    /// Gets the text entered by the user.
    /// </summary>
    public string GetAnswer()
    {
        return this.enteredText.Text;
    }

    /// <summary>
    /// Sets the text entered by the user.
    /// </summary>
    public void SetAnswer(string text)
    {
        this.enteredText.Text = text;
    }

    /// <summary>
    /// Creates a new prompt control with the specified prompt message.
    /// </summary>
    public TextPromptControl(string prompt)
    {
        // initialize components

        this.promptLabel = new TextBlock() {
            Text = prompt,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Margin = new Thickness(3)};
        // The prompt is shown as a TextBlock, so the text is displayed as given without access-key
        // underscore handling.
        this.enteredText = new TextBox() {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch };
        StackPanel promptPanel = new StackPanel();
        promptPanel.Children.Add(this.promptLabel);
        promptPanel.Children.Add(this.enteredText);
        promptPanel.Margin = new Thickness(15);

        this.okButton = new Button() {
            Content = okText,
            Margin = new Thickness(5) };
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
        centerPanel.Children.Add(promptPanel);
        centerPanel.Children.Add(buttonsPanel);

        Border frame = new Border() {
            BorderThickness = new Thickness(1.0),
            BorderBrush = Brushes.Black,
            Child = centerPanel
        };
        this.Content = frame;

        // Set focus
        this.Loaded += set_focus_loaded;
    }

    /// <summary>
    /// Set focus on the text entered by the user.
    /// </summary>
    public void FocusAnswer()
    {
        // Selecting all existing text lets the user replace a preset answer by typing straight
        // away.
        enteredText.Select(0, enteredText.Text.Length);
        // Focus only takes effect once the control is in a loaded visual tree, which is why the
        // constructor defers this to Loaded.
        enteredText.Focus();
    }

    // Call Accepted
    private void okButtonClick(object sender, RoutedEventArgs e)
    {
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
        this.Background = control.Background;
    }

    // Set focus on the text entered by the user
    private void set_focus_loaded(object sender, RoutedEventArgs e)
    {
        // Loaded can fire more than once if the control is re-attached, which re-selects and
        // refocuses the answer each time.
        this.FocusAnswer();
    }
}
