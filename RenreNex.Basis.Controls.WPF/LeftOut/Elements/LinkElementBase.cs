/*
 * Defines an abstract link element, and a valve element built on it, that draw themselves on a WPF
 * canvas as an arrow. The element raises Changed and Removed through overridable methods, and it
 * caches the value of ab() after each synchronization. Its handler subscribes the element's
 * private callbacks when the handler is constructed. The renderer builds the arrow from two
 * shapes: a shaft and a triangular head. Both are placed inside the element's bounds, inset by
 * half the first port's thickness. Their orientation comes from ReferenceState.bU(), and a
 * disposable scope removes both shapes from the canvas again.
 */
namespace Elements
{
    /// <summary>
    /// The abstract element that represents a link.
    /// </summary>
    public abstract partial class LinkElementBase : global::SfmFlows.X
    {
        /// <summary>
        /// Each call builds a new LinkElementHandler, and that handler's constructor hooks
        /// OnSourceEvent and b onto this element.
        /// </summary>
        protected override a CreateHandler() {
            return new LinkElementHandler(this);
        }

        private void RefreshBackbone(object sender, System.EventArgs e) {
            BK().aq();
        }

        /// <summary>
        /// Read-only view of the backing field; the renderer calls bU() on it to choose the arrow's
        /// direction.
        /// </summary>
        public global::SfmFlows.jt ReferenceState {
            get {
                return referenceState;
            }
        }

        public event System.EventHandler Changed;

        public event System.EventHandler Removed;

        /// <summary>
        /// The null check means raising Changed with no subscribers does nothing; an override must
        /// call this base method or Changed is no longer raised.
        /// </summary>
        protected virtual void OnChanged(System.EventArgs e) {
            if (Changed != null) {
                Changed(this, e);
            }
        }

        protected virtual void OnRemoved(System.EventArgs e) {
            if (Removed != null) {
                Removed(this, e);
            }
        }

        /// <summary>
        /// OnLinkEvent and OnSourceEvent both call bz, so every event they are attached to leads to
        /// the same work.
        /// </summary>
        private void OnLinkEvent(object sender, System.EventArgs e) {
            bz();
        }

        private void OnSourceEvent(object sender, System.EventArgs e) {
            bz();
        }

        /// <summary>
        /// The base synchronization runs first, so cachedIndex holds the value of ab() after that
        /// step and not before it.
        /// </summary>
        public override void OnSynchronize(System.EventArgs e) {
            base.OnSynchronize(e);
            cachedIndex = base.ab();
        }

        protected class LinkElementHandler : global::g.m.om
        {
            public LinkElementHandler(LinkElementBase element)
                : base(element) {
                this.A = element;
                // Each handler construction adds one more subscription, a fresh delegate to
                // element.OnSourceEvent and one to element.b.
                S().b().AddHandler(new System.EventHandler(element.OnSourceEvent));
                S().B().AddHandler(new System.EventHandler(element.b));
            }

            /// <summary>
            /// All handlers of this type share one static priority, set to 4 in the static
            /// constructor.
            /// </summary>
            public override int Priority { get { return priority; } }

            static LinkElementHandler() {
                priority = 4;
            }
        }

        protected partial class LinkElementRenderer : global::g.m.oo
        {
            public LinkElementRenderer(LinkElementBase element)
                : base(element) {
                this.element = element;
            }

            /// <summary>
            /// The returned scope is meant for a using block, so that the arrow drawn for this
            /// element is taken off the canvas when the block ends.
            /// </summary>
            private System.IDisposable CreateScope(System.Windows.Controls.Canvas canvas) {
                return new ArrowCanvasScope(element, canvas);
            }

            private partial class ArrowCanvasScope : System.IDisposable
            {
                /// <summary>
                /// Each shape is removed only if it was created, so a scope whose shaft or head is
                /// null can still be disposed.
                /// </summary>
                public void Dispose() {
                    if (shaft != null) {
                        canvas.Children.Remove(shaft);
                    }
                    if (head != null) {
                        canvas.Children.Remove(head);
                    }
                }

                /// <summary>
                /// The frame is inset by half the port thickness, and be() and bf() act as the
                /// right and bottom edges. For example, with bE=10, bF=20, be=110, bf=60 and
                /// thickness 2, the values are left 11, top 21, width 98 and height 38. A
                /// horizontal shaft then runs from (35.5, 40) to (84.5, 40).
                /// </summary>
                private static System.Windows.Shapes.Shape CreateShaft(LinkElementBase element) {
                    double halfThickness = 0.5 * element.FirstPort.o();
                    double left = element.bE() + halfThickness;
                    double top = element.bF() + halfThickness;
                    double width = element.be() - left - halfThickness;
                    double height = element.bf() - top - halfThickness;
                    double x1 = 0d, y1 = 0d, x2 = 0d, y2 = 0d;
                    global::B.K direction = element.ReferenceState.bU();
                    // Directions a and B give a horizontal line across the middle half of the
                    // frame, and b and C give a vertical one. Any other value leaves both points
                    // at (0, 0).
                    if (direction == global::B.K.a || direction == global::B.K.B) {
                        x1 = left + 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.75 * width;
                        y2 = top + 0.5 * height;
                    } else if (direction == global::B.K.b || direction == global::B.K.C) {
                        x1 = left + 0.5 * width;
                        y1 = top + 0.25 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.75 * height;
                    }
                    return A(element, new System.Windows.Point[] {
                        new System.Windows.Point(x1, y1),
                        new System.Windows.Point(x2, y2)
                    });
                }

                /// <summary>
                /// The triangle's tip sits at the shaft's end on the side the arrow points to, and
                /// its base is a line through the centre, half the frame's size long. With the
                /// frame above and direction a, the points are (60, 30.5), the tip (35.5, 40), and
                /// (60, 49.5); the tip matches the shaft's left end. Any other direction leaves all
                /// three points at (0, 0).
                /// </summary>
                private static System.Windows.Shapes.Shape CreateHead(LinkElementBase element) {
                    double halfThickness = 0.5 * element.FirstPort.o();
                    double left = element.bE() + halfThickness;
                    double top = element.bF() + halfThickness;
                    double width = element.be() - left - halfThickness;
                    double height = element.bf() - top - halfThickness;
                    double x1 = 0d, y1 = 0d, x2 = 0d, y2 = 0d, x3 = 0d, y3 = 0d;
                    switch (element.ReferenceState.bU()) {
                    case global::B.K.a:
                        x1 = left + 0.5 * width;
                        y1 = top + 0.5 * height - 0.25 * height;
                        x2 = left + 0.25 * width;
                        y2 = top + 0.5 * height;
                        x3 = left + 0.5 * width;
                        y3 = top + 0.5 * height + 0.25 * height;
                        break;
                    case global::B.K.B:
                        x1 = left + 0.5 * width;
                        y1 = top + 0.5 * height - 0.25 * height;
                        x2 = left + 0.75 * width;
                        y2 = top + 0.5 * height;
                        x3 = left + 0.5 * width;
                        y3 = top + 0.5 * height + 0.25 * height;
                        break;
                    case global::B.K.b:
                        x1 = left + 0.5 * width - 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.25 * height;
                        x3 = left + 0.5 * width + 0.25 * width;
                        y3 = top + 0.5 * height;
                        break;
                    case global::B.K.C:
                        x1 = left + 0.5 * width - 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.75 * height;
                        x3 = left + 0.5 * width + 0.25 * width;
                        y3 = top + 0.5 * height;
                        break;
                    }
                    return A(element, new System.Windows.Point[] {
                        new System.Windows.Point(x1, y1),
                        new System.Windows.Point(x2, y2),
                        new System.Windows.Point(x3, y3)
                    });
                }
            }
        }
    }

    /// <summary>
    /// The element that represents a valve.
    /// </summary>
    public class ValveElement : LinkElementBase
    {
        /// <summary>
        /// The ports are read by position from CF(): slot 0 is the first port, slot 1 the control
        /// port, slot 2 the signal port. A slot that holds another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override global::Tracking.O FirstPort {
            get {
                return (global::Tracking.O)((global::a.FlowStorage)this).CF()[0];
            }
        }

        public override global::Tracking.h ControlPort {
            get {
                return (global::Tracking.h)((global::a.FlowStorage)this).CF()[1];
            }
        }

        private global::Tracking.f SignalPort {
            get {
                return (global::Tracking.f)((global::a.FlowStorage)this).CF()[2];
            }
        }
    }
}
