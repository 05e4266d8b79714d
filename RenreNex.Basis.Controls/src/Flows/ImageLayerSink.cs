using App.Layout;
using Factories;
using Model;

namespace Flows
{
    /// <summary>
    /// Observes the changes of an image item.
    /// </summary>
    public class ImageLayerSink: LayerObserver
    {
        /// <summary>
        /// Creates a new observer.
        /// </summary>
        /// <param name="layer">The item that should be observed.</param>
        public ImageLayerSink(ImageItem layer): base(layer)
        {            
        }

        /// <summary>
        /// Handles the item member changing event.
        /// </summary>
        /// <param name="member">The item member that is changed.</param>
        public void OnChanging(Corner member)
        {
            // do nothing
        }

        /// <summary>
        /// Handles the item member changed event.
        /// </summary>
        /// <param name="member">The item member that is changed.</param>
        public void OnChanged(Corner member)
        {
            // do nothing
        }
    }
}
