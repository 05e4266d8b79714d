/*
 * Carries the UI element that an ElementCollection has added or removed.
 */
namespace App.Tree;

public class ElementEventArgs : System.EventArgs
{
    private System.Windows.UIElement el;
    public System.Windows.UIElement Element => el;
    public ElementEventArgs(System.Windows.UIElement element)
    {
        el = element;
    }
}
