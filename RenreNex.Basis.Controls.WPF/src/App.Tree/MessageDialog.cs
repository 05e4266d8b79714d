/*
 * Shows a message in a fixed-size window hosting a MessageControl, and closes the window when the
 * control is confirmed. ShowMessage opens it modally and blocks until it closes.
 */
namespace App.Tree;

public class MessageDialog : System.Windows.Window
{
    public MessageDialog(string message)
    {
        var ctrl = new RenreNex.UI.Utils.MessageControl(message);
        ctrl.Confirmed += buttonPressed;
        this.Content = ctrl;
        this.Width = 875.0d;
        this.Height = 150.0d;
    }
    public static void ShowMessage(string message, string title)
    {
        new MessageDialog(message) { Title = title }.ShowDialog();
    }
    private void buttonPressed(object? sender, System.EventArgs e)
    {
        Close();
    }
}
