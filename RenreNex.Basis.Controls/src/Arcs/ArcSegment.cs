namespace Arcs
{
    using System;
    using System.Xml;
    using Model;
    using Factories;
    using Flows;
    using App.Layout;

    /// <summary>
    /// This class represents a diagram arc.
    /// </summary>
    public class ArcSegment : ShapeElement
    {
        // Fields

        private bool clockwise;

        // Constructors
        /// <summary>
        /// It creates an instance of the Arc class.
        /// </summary>
        public ArcSegment()
        {
            // The starting value comes from GetFilled so that the constructor, Reset and WriteXml
            // all share one default.
            this.clockwise = this.GetFilled();
        }

        // Events 

        /// <summary>
        /// It occurs before changing the arc.
        /// </summary>
        private PaintHandler layerChanging;

        /// <summary>
        /// Adds a handler that is invoked before changing the arc.
        /// </summary>
        public void AddLayerChanging(PaintHandler value)
        {
            PaintHandler handler2;
            PaintHandler handler = this.layerChanging;
            do
            {
                handler2 = handler;
                PaintHandler handler3 = (PaintHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<PaintHandler>(ref this.layerChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Removes a handler that is invoked before changing the arc.
        /// </summary>
        public void RemoveLayerChanging(PaintHandler value)
        {
            PaintHandler handler2;
            PaintHandler handler = this.layerChanging;
            do
            {
                handler2 = handler;
                PaintHandler handler3 = (PaintHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<PaintHandler>(ref this.layerChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// It occurs after changing the arc.
        /// </summary>
        private PaintHandler layerChanged;

        /// <summary>
        /// Adds a handler that is invoked after changing the arc.
        /// </summary>
        public void AddLayerChanged(PaintHandler value)
        {
            PaintHandler handler2;
            PaintHandler handler = this.layerChanged;
            do
            {
                handler2 = handler;
                PaintHandler handler3 = (PaintHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<PaintHandler>(ref this.layerChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Removes a handler that is invoked after changing the arc.
        /// </summary>
        public void RemoveLayerChanged(PaintHandler value)
        {
            PaintHandler handler2;
            PaintHandler handler = this.layerChanged;
            do
            {
                handler2 = handler;
                PaintHandler handler3 = (PaintHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<PaintHandler>(ref this.layerChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        // Properties

        /// <summary>
        /// Gets the value indicating whether the header of 
        /// the arrow is clockwise.
        /// </summary>
        /// <value>
        /// <b>True</b> if the header of the arrow is clockwise,
        /// otherwise <b>False</b>.
        /// </value>
        public bool GetClockwise()
        {
            return this.clockwise;
        }

        /// <summary>
        /// Sets the value indicating whether the header of 
        /// the arrow is clockwise.
        /// </summary>
        public new void SetBordered(bool value)
        {

            // Events fire only on a real change, so setting the current value raises nothing.
            if (this.clockwise != value)
            {
                // The changing notification runs while the old value is still in place, and the
                // changed notification runs after the new value is set.
                this.OnLayerChanging(Anchor.A);

                // changing the value
                this.clockwise = value;

                this.OnLayerChanged(Anchor.A);
            }
        }

        /// <summary>
        /// The default arc clockwise header direction.
        /// </summary>
        protected new virtual bool GetFilled()
        {
            return true;
        }

        // Event-raising methods

        /// <summary>Raises the event before changing the arc.</summary>
        protected virtual void OnLayerChanging(Anchor e)
        {
            // Order here is handlers, then view Execute, then layer ActivateLayer. OnLayerChanged
            // runs the mirror order (DeactivateLayer, Undo, handlers), so each pair nests.
            if (this.layerChanging != null)
            {
                this.layerChanging(this, e);
            }

            // The view and layer may not exist yet. A missing one is skipped without notice.
            if (this.cachedView != null)
            {
                AsView(this.cachedView).Execute(e);
            }

            if (this.cachedLayer != null)
            {
                AsLayer(this.cachedLayer).ActivateLayer(e);
            }
        }

        /// <summary>Raises the event after changing the arc.</summary>
        protected virtual void OnLayerChanged(Anchor e)
        {
            if (this.cachedLayer != null)
            {
                AsLayer(this.cachedLayer).DeactivateLayer(e);
            }

            if (this.cachedView != null)
            {
                AsView(this.cachedView).Undo(e);
            }

            if (this.layerChanged != null)
            {
                this.layerChanged(this, e);
            }
        }

        // Private data conversion methods

        private static Command AsView(ShapeView p)
        {
            // This cast relies on the view being a Command, which is what CreateView returns. Any
            // other type throws InvalidCastException.
            return (Command)p;
        }

        private static ArcLayer AsLayer(ShapePart o)
        {
            return (ArcLayer)o;
        }

        // Methods 
        protected override ShapeView CreateView()
        {
            // An override must keep returning a Command, because AsView casts to it.
            return new Command(this);
        }

        /// <summary>
        /// An override must keep returning an ArcLayer, because AsLayer casts to it.
        /// </summary>
        protected override ShapePart CreateLayer()
        {
            return new ArcLayer(this);
        }

        // Methods

        /// <summary>
        /// It resets the diagram object state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            this.clockwise = this.GetFilled();
        }

        /// <summary>
        /// It copies the data from the specified object.
        /// </summary>
        /// <param name="n">It specifies an object to copy the data 
        /// from.</param>
        public override void Assign(IShape n)
        {

            base.Assign(n);
            // n must be an ArcSegment. Any other shape throws here, after base.Assign has already
            // copied the base data.
            ArcSegment h1 = (ArcSegment)n;

            // The field is copied directly, so no layer events are raised.
            this.clockwise = h1.clockwise;
        }

        // Serialization methods

        /// <summary>
        /// It saves the object data in XML format.
        /// </summary>
        /// <param name="j">It specifies an XML writer.</param>
        public override void WriteXml(XmlWriter j)
        {

            // save the base
            base.WriteXml(j);

            // Only a non-default value is written. With the default true, clockwise false produces
            // <arc><clockwise>false</clockwise></arc>, and clockwise true writes nothing.
            if (this.clockwise != this.GetFilled())
            {

                j.WriteStartElement(ArcElement);

                string s1;
                s1 = XmlConvert.ToString(this.clockwise);
                j.WriteElementString(ClockwiseElement, s1);

                j.WriteEndElement();

            }
        }

        /// <summary>
        /// It reads the object data in the XML format.
        /// </summary>
        /// <param name="j">It specifies an XML reader.</param>
        public override bool ReadXml(XmlReader j)
        {

            // Returning true tells the caller this element was consumed. Other elements go to the
            // base class.
            if (j.IsStartElement(ArcElement))
            {

                // An empty <arc/> leaves clockwise at its current value.
                if (!j.IsEmptyElement)
                {
                    int n = j.Depth;
                    // This reads until the depth falls back to the arc's own depth. Only direct
                    // children (depth n+1) are checked, and unknown children are passed over.
                    while (j.Read() && (j.Depth > n))
                    {

                        if (j.Depth == (1 + n))
                        {

                            if (j.IsStartElement(ClockwiseElement))
                            {
                                // XmlConvert accepts "true", "false", "1" or "0". Any other text
                                // throws FormatException.
                                this.clockwise = XmlConvert.ToBoolean(j.ReadString());
                            }

                        }

                    }
                }

                return true;
            }
            else
            {
                return base.ReadXml(j);
            }
        }

        // Constants

        private const string ArcElement = "arc";
        private const string ClockwiseElement = "clockwise";

    }
}
