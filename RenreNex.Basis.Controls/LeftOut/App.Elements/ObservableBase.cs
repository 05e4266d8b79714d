/*
 * Forwards additions and removals on the node's property layer to two virtual hooks, which do
 * nothing unless a subclass overrides them.
 */
using App.Boundaries;
using App.Containers;
using App.Events;

namespace App.Elements
{
    /// <summary>
    /// The base node that follows the items of its property layer.
    /// </summary>
    public abstract class ObservableBase : TextBase
    {
        protected virtual void OnItemAdded(ObservedItem item)
        {
        }

        protected virtual void OnItemRemoved(ObservedItem item)
        {
        }

        private void PropertyLayerItemAdded(PropertyLayer layer, ObservedItem item)
        {
            OnItemAdded(item);
        }

        private void PropertyLayerItemRemoved(PropertyLayer layer, ObservedItem item)
        {
            OnItemRemoved(item);
        }

        protected ObservableBase(string name)
            : base(name)
        {
            // The virtual GetPropertyLayer is called here, before any derived constructor body
            // runs. A subclass's layers must therefore already exist at this point.
            GetPropertyLayer().AddItemAdded(new ObservedItemHandler(PropertyLayerItemAdded));
            GetPropertyLayer().AddItemRemoved(new ObservedItemHandler(PropertyLayerItemRemoved));
        }
    }
}
