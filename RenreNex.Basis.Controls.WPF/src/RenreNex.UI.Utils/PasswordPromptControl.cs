/*
 * Builds a login form with a title, a read-only user name box, a masked password box and a login
 * button, framed by a thin black border. Clicking the button only raises LoginRequested; reading
 * the credentials through UserName and Password is left to the handler. Once the control is
 * loaded, the password box gets focus with its contents selected, so a prefilled password can be
 * typed over at once. Labels and the button caption come from resource strings loaded once for the
 * type in the static constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenreNex.UI.Utils;

public class PasswordPromptControl : UserControl
{
    private static readonly string titleText;
    private static readonly string userText;
    private static readonly string passwordText;
    private static readonly string loginText;
    private TextBlock titleBlock;
    private TextBlock userBlock;
    private TextBox userBox;
    private TextBlock passwordBlock;
    private PasswordBox passwordBox;
    private Button loginButton;
    private EventHandler? loginHandler;
    static PasswordPromptControl()
    {
        var rm = new System.Resources.ResourceManager(typeof(PasswordPromptControl));
        titleText = rm.GetString("titleText")!;
        userText = rm.GetString("userText")!;
        passwordText = rm.GetString("passwordText")!;
        loginText = rm.GetString("loginText")!;
    }
    /// <summary>
    /// The shorter constructors pass null, which leaves the matching box empty.
    /// </summary>
    public PasswordPromptControl()
        : this(null, null)
    {
    }
    public PasswordPromptControl(string? userName)
        : this(userName, null)
    {
    }
    public PasswordPromptControl(string? userName, string? password)
    {
        titleBlock = new TextBlock();
        titleBlock.Text = titleText;
        titleBlock.HorizontalAlignment = HorizontalAlignment.Center;
        titleBlock.Margin = new Thickness(10.0d);
        userBlock = new TextBlock();
        userBlock.Text = userText;
        userBlock.HorizontalAlignment = HorizontalAlignment.Left;
        userBlock.Margin = new Thickness(3.0d);
        userBox = new TextBox();
        // The user cannot type a user name; it is set only by the constructor or the UserName
        // setter.
        userBox.IsReadOnly = true;
        userBox.Text = userName ?? "";
        userBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        userBox.VerticalAlignment = VerticalAlignment.Stretch;
        // The bottom margin of 10 separates the user field from the password label.
        userBox.Margin = new Thickness(0.0d, 0.0d, 0.0d, 10.0d);
        passwordBlock = new TextBlock();
        passwordBlock.Text = passwordText;
        passwordBlock.HorizontalAlignment = HorizontalAlignment.Left;
        passwordBlock.Margin = new Thickness(3.0d);
        passwordBox = new PasswordBox();
        passwordBox.PasswordChar = '*';
        passwordBox.Password = password ?? "";
        passwordBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        passwordBox.VerticalAlignment = VerticalAlignment.Stretch;
        var panel = new StackPanel();
        panel.Children.Add(titleBlock);
        panel.Children.Add(userBlock);
        panel.Children.Add(userBox);
        panel.Children.Add(passwordBlock);
        panel.Children.Add(passwordBox);
        panel.Margin = new Thickness(15.0d);
        loginButton = new Button();
        loginButton.Content = loginText;
        loginButton.Click += buttonClicked;
        loginButton.Margin = new Thickness(5.0d);
        // The button sits in its own horizontal panel, which is centered under the form, so the
        // button is not stretched to the full width.
        var panel2 = new StackPanel();
        panel2.Orientation = Orientation.Horizontal;
        panel2.HorizontalAlignment = HorizontalAlignment.Center;
        panel2.Children.Add(loginButton);
        var panel3 = new StackPanel();
        panel3.Children.Add(panel);
        panel3.Children.Add(panel2);
        var border = new Border();
        border.BorderThickness = new Thickness(1.0d);
        border.BorderBrush = Brushes.Black;
        border.Child = panel3;
        this.Content = border;
        // Focus is given on Loaded rather than in the constructor, because WPF can move focus only
        // to an element that is part of a loaded visual tree.
        Loaded += controlLoaded;
    }
    public void FocusPassword()
    {
        // Selecting first makes typing replace any prefilled password instead of appending to it.
        passwordBox.SelectAll();
        passwordBox.Focus();
    }
    private void buttonClicked(object sender, RoutedEventArgs e)
    {
        OnLoginRequested(System.EventArgs.Empty);
    }
    public System.Windows.Controls.Button LoginButton => loginButton;
    public event EventHandler LoginRequested
    {
        add => loginHandler += value;
        remove => loginHandler -= value;
    }
    protected virtual void OnLoginRequested(System.EventArgs e)
    {
        if (loginHandler is not null)
        {
            loginHandler(this, e);
        }
    }
    /// <summary>
    /// The setter changes the box even though it is read-only, since IsReadOnly blocks only typing.
    /// </summary>
    public string UserName
    {
        get => userBox.Text;
        set => userBox.Text = value;
    }
    public string Password
    {
        get => passwordBox.Password;
        set => passwordBox.Password = value;
    }
    public void CopyBackground(System.Windows.Controls.Control ctrl)
    {
        Background = ctrl.Background;
    }
    private void controlLoaded(object sender, RoutedEventArgs e)
    {
        FocusPassword();
    }
}
