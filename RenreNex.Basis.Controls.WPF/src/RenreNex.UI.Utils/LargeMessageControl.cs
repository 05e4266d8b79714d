/*
 * Displays a possibly long text in a fixed 800 by 600 scroll viewer above a centered confirm
 * button, framed by a thin black border. Clicking the button only raises Confirmed, so the host
 * decides what confirmation does, for example closing its window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenreNex.UI.Utils;

public class LargeMessageControl : UserControl
{
    /// <summary>
    /// Default button caption, loaded once per type from this class's resources and used by the
    /// one-argument constructor.
    /// </summary>
    private static readonly string okText;
    private TextBlock textBlock;
    private Button okButton;
    private EventHandler? okHandler;
    static LargeMessageControl()
    {
        var rm = new System.Resources.ResourceManager(typeof(LargeMessageControl));
        okText = rm.GetString("okText")!;
    }
    public LargeMessageControl(string text)
        : this(text, okText)
    {
    }
    /// <summary>
    /// The okText parameter hides the static caption here, so callers can supply their own button
    /// text.
    /// </summary>
    public LargeMessageControl(string text, string okText)
    {
        textBlock = new TextBlock();
        textBlock.Text = text;
        textBlock.HorizontalAlignment = HorizontalAlignment.Center;
        textBlock.Margin = new Thickness(3.0d);
        var scrollViewer = new System.Windows.Controls.ScrollViewer();
        scrollViewer.Content = textBlock;
        // Scroll bars appear only when the text does not fit the 800 by 600 area.
        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        scrollViewer.Width = 800.0d;
        scrollViewer.Height = 600.0d;
        okButton = new Button();
        okButton.Content = okText;
        okButton.HorizontalAlignment = HorizontalAlignment.Center;
        okButton.Click += buttonClicked;
        okButton.Margin = new Thickness(5.0d);
        var panel = new StackPanel();
        panel.Children.Add(scrollViewer);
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
    protected virtual void OnConfirmed(System.EventArgs e)
    {
        if (okHandler is not null)
        {
            okHandler(this, e);
        }
    }
    /// <summary>
    /// Assigns the other control's current Background once; later changes to that control's
    /// Background are not followed.
    /// </summary>
    public void CopyBackground(System.Windows.Controls.Control ctrl)
    {
        Background = ctrl.Background;
    }
}
