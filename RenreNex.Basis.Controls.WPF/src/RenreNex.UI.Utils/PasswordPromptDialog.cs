/*
 * Hosts a PasswordPromptControl in a 300 by 300 window titled from resources. When the control
 * raises LoginRequested, DialogResult is set to true, which closes a window opened with ShowDialog
 * and makes that call return true. The caller then reads the credentials through Control.
 */
using System;
using System.Windows;

namespace RenreNex.UI.Utils;

public class PasswordPromptDialog : Window
{
    private static readonly string titleText;
    private PasswordPromptControl ctrl;
    static PasswordPromptDialog()
    {
        var rm = new System.Resources.ResourceManager(typeof(PasswordPromptDialog));
        titleText = rm.GetString("titleText")!;
    }
    public PasswordPromptDialog()
        : this(null, null)
    {
    }
    public PasswordPromptDialog(string? userName)
        : this(userName, null)
    {
    }
    public PasswordPromptDialog(string? userName, string? password)
    {
        ctrl = new PasswordPromptControl(userName, password);
        ctrl.HorizontalAlignment = HorizontalAlignment.Stretch;
        ctrl.VerticalAlignment = VerticalAlignment.Stretch;
        ctrl.LoginRequested += loginButtonPressed;
        this.Content = ctrl;
        this.Title = titleText;
        Width = 300.0d;
        Height = 300.0d;
    }
    public PasswordPromptControl Control => ctrl;
    /// <summary>
    /// Copies only the background brush of the given control; the inner control keeps its own
    /// background.
    /// </summary>
    public void SetTheme(System.Windows.Controls.Control ctrl)
    {
        Background = ctrl.Background;
    }
    private void loginButtonPressed(object? sender, EventArgs e)
    {
        DialogResult = true;
    }
}
