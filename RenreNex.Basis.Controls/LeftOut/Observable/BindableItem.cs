/*
 * Observable item that calls f() whenever OnItemChanged handles a change event, whatever its
 * sender or arguments.
 */
namespace Observable
{
    public class BindableItem : global::Contexts.ObservableBase, global::Domains.IBindableObject
    {
        private void OnItemChanged(object sender, global::Contexts.ChangeEventArgs e)
        {
            f();
        }
    }
}
