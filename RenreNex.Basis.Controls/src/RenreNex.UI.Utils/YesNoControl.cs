using System;
using Avalonia.Controls;
using Avalonia.Media;

namespace RenreNex.UI.Utils;

/// <summary>
/// The control with the &quot;yes&quot; and &quot;no&quot; buttons.
/// </summary>
public class YesNoControl : UserControl
{
    /// <summary>
    /// Resolved once per process from the resources bound to this type, so every instance shows the
    /// same captions and a culture change made later does not relabel existing or new buttons.
    /// </summary>
    private static readonly string yesText;
    private static readonly string noText;

    static YesNoControl()
    {
        // The resource base name comes from the type, so the resource file must sit beside this
        // class under the same name or both captions come back null.
        var resman = new System.Resources.ResourceManager (typeof (YesNoControl));
        yesText = resman.GetString("yesText");
        noText = resman.GetString("noText");
    }
    
    private TextBlock textBlock;
    private Button yesButton;
    private Button noButton;

    /// <summary>
    /// Occurs when the &quot;yes&quot; button is pressed.
    /// </summary>
    public event EventHandler? YesClicked;

    /// <summary>
    /// Occurs when the &quot;no&quot; button is pressed.
    /// </summary>
    public event EventHandler? NoClicked;

    /// <summary>
    /// Gets the &quot;yes&quot; button.
    /// </summary>
    public Button YesButton => yesButton;

    /// <summary>
    /// Gets the &quot;no&quot; button.
    /// </summary>
    public Button NoButton => noButton;

    /// <summary>
    /// Raises the <see cref="YesClicked"/> event.
    /// </summary>
    protected virtual void OnYesClicked (EventArgs e)
    {
        // A null-conditional raise leaves a click with no subscriber doing nothing.
        YesClicked?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="NoClicked"/> event.
    /// </summary>
    protected virtual void OnNoClicked (EventArgs e)
    {
        NoClicked?.Invoke(this, e);
    }
    
    /// <summary>
    /// Creates a new control with the specified question.
    /// </summary>
    public YesNoControl (string question)
    {
        textBlock = new TextBlock();
        textBlock.Text = question;
        textBlock.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center;
        // The question text keeps a wider margin than the buttons, which keeps it visually apart
        // from the answers.
        textBlock.Margin = new Avalonia.Thickness (15.0D);
        
        yesButton = new Button ();
        yesButton.Content = yesText;
        yesButton.Click += YesButton_Click;
        yesButton.Margin = new Avalonia.Thickness (5.0D);

        noButton = new Button ();
        noButton.Content = noText;
        noButton.Click += NoButton_Click;
        noButton.Margin = new Avalonia.Thickness (5.0D);

        var buttonPanel = new StackPanel();
        buttonPanel.Orientation = Avalonia.Layout.Orientation.Horizontal;
        buttonPanel.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center;
        // Yes is added before no, so it is drawn on the left.
        buttonPanel.Children.Add (yesButton);
        buttonPanel.Children.Add (noButton);
        
        var panel = new StackPanel();
        panel.Children.Add (textBlock);
        panel.Children.Add(buttonPanel);
        
        var border = new Border();
        // A one-pixel black frame marks the panel off from whatever sits behind it.
        border.BorderThickness = new(1.0D);
        border.BorderBrush = Brushes.Black;
        border.Child = panel;
        
        this.Content = border;
    }

    private void YesButton_Click (object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // The routed arguments are dropped; subscribers receive empty arguments and the control
        // itself as sender.
        OnYesClicked (EventArgs.Empty);
    }

    private void NoButton_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        OnNoClicked (EventArgs.Empty);
    }

    /// <summary>
    /// Copies the background color from the specified control.
    /// </summary>    
    public void InheritBackground (Control control)
    {
        // The control must already be attached to a visual tree, because only then does it have a
        // top level whose background can be copied.
        base.Background = TopLevel.GetTopLevel(control).Background;
    }
}
