using Factories;
using Model;

namespace App.Layout 
{
    /// <summary>
    /// Observes the changes of a described item.
    /// </summary>
    public class DescriptionLayerSink: LayerObserver
    {
        /// <summary>
        /// Creates a new observer.
        /// </summary>
        /// <param name="layer">The item that should be observed.</param>
        public DescriptionLayerSink(DescribedItem layer): base(layer)
        {            
        }

        /// <summary>
        /// Handles the item member changing event.
        /// </summary>
        /// <param name="member">The item member that is changed.</param>
        public void OnChanging(Item member)
        {
            // do nothing
        }

        /// <summary>
        /// Handles the item member changed event.
        /// </summary>
        /// <param name="member">The item member that is changed.</param>
        public void OnChanged(Item member)
        {
            // do nothing
        }
    }
}
