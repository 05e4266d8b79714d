/*
 * Shows a short centered text above a confirm button inside a thin black border, and raises
 * Confirmed when the button is clicked. MessageDialog hosts it and closes its window on Confirmed.
 * The button caption comes from the resource string okText, loaded once for the type in the static
 * constructor, as this class has no constructor that takes a caption.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenreNex.UI.Utils;

public class MessageControl : UserControl
{
    private static readonly string okText;
    private TextBlock textBlock;
    private Button okButton;
    private EventHandler? okHandler;
    static MessageControl()
    {
        var rm = new System.Resources.ResourceManager(typeof(MessageControl));
        okText = rm.GetString("okText")!;
    }
    public MessageControl(string text)
    {
        textBlock = new TextBlock();
        textBlock.Text = text;
        textBlock.HorizontalAlignment = HorizontalAlignment.Center;
        textBlock.Margin = new Thickness(3.0d);
        okButton = new Button();
        okButton.Content = okText;
        okButton.HorizontalAlignment = HorizontalAlignment.Center;
        okButton.Click += buttonClicked;
        okButton.Margin = new Thickness(5.0d);
        var panel = new StackPanel();
        panel.Children.Add(textBlock);
        panel.Children.Add(okButton);
        var border = new Border();
        border.BorderThickness = new Thickness(1.0d);
        border.BorderBrush = Brushes.Black;
        border.Child = panel;
        this.Content = border;
    }
    private void buttonClicked(object sender, RoutedEventArgs e)
    {
        OnConfirmed(System.EventArgs.Empty);
    }
    public System.Windows.Controls.Button OkButton => okButton;
    public event EventHandler Confirmed
    {
        add => okHandler += value;
        remove => okHandler -= value;
    }
    /// <summary>
    /// Handlers added through Confirmed are stored in okHandler and invoked with this control as
    /// the sender.
    /// </summary>
    protected virtual void OnConfirmed(System.EventArgs e)
    {
        if (okHandler is not null)
        {
            okHandler(this, e);
        }
    }
    public void CopyBackground(System.Windows.Controls.Control ctrl)
    {
        Background = ctrl.Background;
    }
}
