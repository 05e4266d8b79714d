using System;
using System.Collections;

namespace App.Contracts
{
    /// <summary>
    /// A point in single-precision drawing coordinates, as the spatial store keeps it.
    /// </summary>
    [Serializable]
    public sealed class ElementSource
    {
        private readonly float x;

        private readonly float y;

        public ElementSource(double x, double y)
        {
            this.x = (float)x;
            this.y = (float)y;
        }

        /// <summary>
        /// The x coordinate.
        /// </summary>
        public double RemoveAll()
        {
            return this.x;
        }

        /// <summary>
        /// The y coordinate.
        /// </summary>
        public double Size()
        {
            return this.y;
        }

        /// <summary>
        /// How the store orders what a query finds: boxed in the order the items were stored,
        /// unboxed from the last stored to the first.
        /// </summary>
        public enum EdgeKind
        {
            boxed,
            unboxed
        }

        /// <summary>
        /// An entry of the spatial store: its tag dictionary, its order, and its change and
        /// removal events.
        /// </summary>
        public interface IObservableNode
        {
            IDictionary A();

            int a();

            void A(EventHandler<EventArgs> handler);

            void a(EventHandler<EventArgs> handler);

            void B(EventHandler<EventArgs> handler);

            void b(EventHandler<EventArgs> handler);
        }

        /// <summary>
        /// An item that carries the cursor of a connector being dragged.
        /// </summary>
        public interface IVertexHolder
        {
            global::ConnectorDragging.Cursor F();
        }
    }
}
