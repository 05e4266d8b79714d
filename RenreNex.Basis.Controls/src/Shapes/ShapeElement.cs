/*
 * Models a shape drawn on a graph node (a rectangle or an ellipse) with an optional outline brush,
 * an outline width, an optional dash pattern and an optional fill. It also defines three keyed
 * property values that carry kind, brush and width updates to a node. Each ShapeElement setter
 * returns early on an equal value. Otherwise it raises that property's changing event, stores the
 * value and records an old/new change on the host. It then raises the property's changed event and
 * the general changed event, and commits the host. Geometry comes from the widget box widened or
 * narrowed by half the outline width, and hit testing chooses the outer, ring or inner area by
 * whether stroke and fill are set. XML output writes only values that differ from the virtual
 * defaults, and the reader function parses the same element names back through setters bound to
 * the element; the public methods first check that construction has set init.
 */
namespace Shapes {
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class ShapeElement : DrawingElement {
        /// <summary>
        /// Static initialization stage; the constructor and DefaultStroke refuse to run until it
        /// has reached 2.
        /// </summary>
        internal static int InitState;
        /// <summary>
        /// Shared outline brush given to every new instance and returned by DefaultStroke; a null
        /// option is the F# None, meaning no outline.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> defaultStroke;
        /// <summary>
        /// Set to 1 at the end of construction; every public method calls FailInit and throws while
        /// it is still below 1.
        /// </summary>
        internal int init;
        /// <summary>
        /// Shape kind; Index 1 is drawn, hit-tested and handled as an ellipse, and any other index
        /// is treated as a rectangle.
        /// </summary>
        internal App.Events.ShapeKind kind;
        /// <summary>
        /// Outline brush; null (None) means no outline, and then the bounds helpers use a width of
        /// 0 whatever strokeWidth holds.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> stroke;
        /// <summary>
        /// Outline width, applied only while a stroke is set; half of it lies outside the widget
        /// box edge and half inside.
        /// </summary>
        internal double strokeWidth;
        /// <summary>
        /// Optional list of dash lengths; it is stored, compared and serialized, but the geometry
        /// and hit tests here never read it.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> strokeDash;
        /// <summary>
        /// Interior brush; null (None) means unfilled, so an outlined shape without fill is hit
        /// only on its ring.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> fill;
        /// <summary>
        /// Each property has a changing event raised before its field is assigned and a changed
        /// event raised after; these are created once per instance and reach outside code only
        /// through their Publish side.
        /// </summary>
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> kindChanging = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> kindChanged = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> strokeChanging = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> strokeChanged = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> strokeWidthChanging = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> strokeWidthChanged = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> strokeDashChanging = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> strokeDashChanged = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> fillChanging = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> fillChanged = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();
        /// <summary>
        /// Raised after any of the five properties changes through its setter, right after that
        /// property's own changed event.
        /// </summary>
        internal readonly Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs> changed = new Microsoft.FSharp.Control.FSharpEvent<System.EventHandler, System.EventArgs>();

        /// <summary>
        /// A shape of the host node with the default settings: a rectangle with the default
        /// outline, a width of 1, no dash and no fill. Asked for its bounds, it gives its outer
        /// area, outline included.
        /// </summary>
        public ShapeElement(global::App.Model.CompositeGraphElement host) : base(host) {
            // An instance cannot be built before the static stage reaches 2, because the initial
            // stroke below is read from defaultStroke.
            if (System.Threading.Volatile.Read(ref InitState) < 2) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            // These starting values match the literals returned by the Default methods, but they
            // are written directly; a subclass overriding those virtual methods changes what
            // ClearCache restores and what WriteXml omits, not these initial values.
            kind = global::App.Events.ShapeKind.Rectangle;
            stroke = defaultStroke;
            strokeWidth = 1d;
            strokeDash = null;
            fill = null;
            // Builds an event whose subscribe and unsubscribe actions are bound to this element,
            // then attaches a ShapeBoundsCopier for this element as its handler on the next line.
            Microsoft.FSharp.Control.IEvent<global::App.Events.NodeChangedHandler, global::App.Events.NodeChangedArgs> transform = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::App.Events.NodeChangedHandler, global::App.Events.NodeChangedArgs>(
                new global::XmlParsing.ChangeRegistry.ShapeSubscribeAction(this), new global::XmlParsing.ChangeRegistry.ShapeUnsubscribeAction(this), global::XmlParsing.ChangeRegistry.FocusWrapperFactory.Instance);
            Microsoft.FSharp.Control.EventModule.Add<global::App.Events.NodeChangedArgs, global::App.Events.NodeChangedHandler>(new global::XmlParsing.ChangeRegistry.ShapeBoundsCopier(this), transform);
            // init must be 1 before any public member runs; from here on the FailInit checks pass.
            init = 1;
            // Starts the cached bounds at the outer box, outline included: if defaultStroke holds
            // a brush, a widget box at (10, 20) sized 100 by 50 gives (9.5, 19.5) sized 101 by 51;
            // if it is None the box is unchanged.
            bounds = this.OuterBounds();
        }
        /// <summary>
        /// The Default methods are virtual, so a subclass can change which values WriteXml treats
        /// as defaults and which values ClearCache restores.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual App.Events.ShapeKind DefaultKind() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return global::App.Events.ShapeKind.Rectangle;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> DefaultStroke() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // DefaultStroke also needs the static stage, because it returns the shared field
            // rather than a literal.
            if (System.Threading.Volatile.Read(ref InitState) < 2) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultStroke;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual double DefaultStrokeWidth() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return 1d;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> DefaultStrokeDash() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return null;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> DefaultFill() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return null;
        }
        /// <summary>
        /// Event accessors hand out only the Publish side, so outside code can subscribe while only
        /// this class's setters can trigger the events.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> KindChanging() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return kindChanging.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> KindChanged() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return kindChanged.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> StrokeChanging() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return strokeChanging.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> StrokeChanged() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.strokeChanged.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> StrokeWidthChanging() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.strokeWidthChanging.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> StrokeWidthChanged() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.strokeWidthChanged.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> StrokeDashChanging() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.strokeDashChanging.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> StrokeDashChanged() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.strokeDashChanged.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> FillChanging() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.fillChanging.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> FillChanged() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.fillChanged.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public App.Events.ShapeKind Kind() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return kind;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetKind(App.Events.ShapeKind p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            App.Events.ShapeKind r = kind;
            // An equal kind returns before any event, so setting the current value raises nothing,
            // records no change and does not commit the host.
            if (r.Equals(p, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                return;
            }
            System.EventArgs e = System.EventArgs.Empty;
            // Listeners to the changing event run while the field still holds the old kind.
            kindChanging.Trigger(this, e);
            // The old value is kept so the change RaiseKindChanged records on the host carries
            // both the old and the new kind.
            App.Events.ShapeKind oldValue = kind;
            kind = p;
            q.RaiseKindChanged(oldValue, p);
            // No CommitBounds for a kind change: OuterBounds depends only on the stroke and its
            // width, so switching between rectangle and ellipse leaves the outer box the same.
            kindChanged.Trigger(this, e);
            this.changed.Trigger(this, e);
            // The host commit comes last, after the change is recorded and every listener has run.
            host.Commit();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> Stroke() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return stroke;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetStroke(Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> r = stroke;
            // F# structural equality compares the options, so two None values or two equal brushes
            // count as no change and nothing fires.
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>>(r, p)) {
                return;
            }
            System.EventArgs e = System.EventArgs.Empty;
            strokeChanging.Trigger(this, e);
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> oldValue = stroke;
            stroke = p;
            q.RaiseStrokeChanged(oldValue, p);
            this.strokeChanged.Trigger(this, e);
            this.changed.Trigger(this, e);
            // Adding or removing the stroke switches the outline width in or out of OuterBounds,
            // so CommitBounds runs before the host commits; going from None to a brush with width
            // 2 moves the outer box out by 1 on every side.
            q.CommitBounds();
            host.Commit();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double StrokeWidth() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return strokeWidth;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetStrokeWidth(double p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Plain double comparison: a NaN width never equals the stored value, so setting NaN
            // always raises events and commits. Any value is accepted, and a negative width makes
            // OuterBounds smaller than the widget box.
            if (strokeWidth == p) {
                return;
            }
            System.EventArgs e = System.EventArgs.Empty;
            this.strokeWidthChanging.Trigger(this, e);
            double oldValue = strokeWidth;
            strokeWidth = p;
            q.RaiseStrokeWidthChanged(oldValue, p);
            this.strokeWidthChanged.Trigger(this, e);
            this.changed.Trigger(this, e);
            // The width feeds OuterBounds while a stroke is set, so CommitBounds runs here too;
            // widening from 1 to 3 moves the outer box out by 1 on each side, from half of 1 to
            // half of 3.
            q.CommitBounds();
            host.Commit();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> StrokeDash() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return strokeDash;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetStrokeDash(Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> r = strokeDash;
            // Options of lists compare element by element, so a new list holding the same lengths
            // counts as no change.
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>>>(r, p)) {
                return;
            }
            System.EventArgs e = System.EventArgs.Empty;
            this.strokeDashChanging.Trigger(this, e);
            Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> oldValue = strokeDash;
            strokeDash = p;
            q.RaiseStrokeDashChanged(oldValue, p);
            this.strokeDashChanged.Trigger(this, e);
            this.changed.Trigger(this, e);
            // No CommitBounds here: the dash pattern plays no part in the bounds helpers.
            host.Commit();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> Fill() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.fill;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFill(Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> r = this.fill;
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>>(r, p)) {
                return;
            }
            System.EventArgs e = System.EventArgs.Empty;
            this.fillChanging.Trigger(this, e);
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> oldValue = this.fill;
            this.fill = p;
            q.RaiseFillChanged(oldValue, p);
            this.fillChanged.Trigger(this, e);
            this.changed.Trigger(this, e);
            // Fill changes what the hit tests accept but not the outer box, so only the host
            // commit follows.
            host.Commit();
        }
        public override void WriteXml(System.Xml.XmlWriter p) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Base content is written first. Each shape property is then written as its own child
            // element only when it differs from its Default method's value, so a default rectangle
            // adds nothing.
            base.WriteXml(p);
            App.Events.ShapeKind r = kind;
            App.Events.ShapeKind s = this.DefaultKind();
            if (!r.Equals(s, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                System.Xml.XmlWriter xmlWriter = p;
                string localName = "shape";
                string value;
                // Only a kind that differs from the default reaches here; Index 1 is written as
                // EllipseShape and any other index as RectangleShape.
                if (kind.Index == 1) {
                    value = "EllipseShape";
                }
                else {
                    value = "RectangleShape";
                }
                xmlWriter.WriteElementString(localName, value);
            }
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> t = stroke;
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> u = this.DefaultStroke();
            // A stroke of None differs from a default brush, so it is still written, with the None
            // option passed to WriteOptionColor to produce the element's contents.
            if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>>(t, u)) {
                p.WriteStartElement("stroke");
                global::XmlParsing.XmlShapeWriter.WriteOptionColor(stroke, p);
                p.WriteEndElement();
            }
            if (strokeWidth != this.DefaultStrokeWidth()) {
                // XmlConvert gives culture-invariant text, so a width of 2.5 is written as 2.5
                // whatever the machine's decimal separator.
                p.WriteElementString("stroke-width", System.Xml.XmlConvert.ToString(strokeWidth));
            }
            Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> v = strokeDash;
            Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> w = this.DefaultStrokeDash();
            // The dash list is compared by value against the default None, so any list, even an
            // empty one, produces a stroke-dash element.
            if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>>>(v, w)) {
                p.WriteStartElement("stroke-dash");
                global::XmlParsing.XmlShapeWriter.WriteOptionFloats(strokeDash, p);
                p.WriteEndElement();
            }
            // The brush locals are reused for the fill comparison, which follows the same rule as
            // the stroke.
            t = this.fill;
            u = this.DefaultFill();
            if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>>(t, u)) {
                p.WriteStartElement("fill");
                global::XmlParsing.XmlShapeWriter.WriteOptionColor(this.fill, p);
                p.WriteEndElement();
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override Microsoft.FSharp.Core.FSharpFunc<System.Xml.XmlReader, App.Contracts.ParseResult<Microsoft.FSharp.Core.Unit>> CreateReaderFunction() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Builds one reader from six parts combined with op_PlusPlusPlus: readers for the
            // shape, stroke, stroke-width, stroke-dash and fill elements, then the base reader.
            // Each element reader maps its parsed value into a setter object bound to this
            // element, so these names must stay in step with those WriteXml emits. The shape and
            // stroke-width readers pass raw text to their setters, while the other three first
            // read an option value from the element's contents.
            return global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlParser.Element("shape", global::XmlParsing.XmlParser.Map<string, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.ShapeTypeSetter(this), global::XmlParsing.XmlParser.Text)), global::XmlParsing.XmlParser.Element("stroke", global::XmlParsing.XmlParser.FindContents(global::XmlParsing.XmlParser.Map<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.StrokeSetter(this), global::XmlParsing.ValueReaders.ReadOptionColor)))), global::XmlParsing.XmlParser.Element("stroke-width", global::XmlParsing.XmlParser.Map<string, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.StrokeWidthSetter(this), global::XmlParsing.XmlParser.Text))), global::XmlParsing.XmlParser.Element("stroke-dash", global::XmlParsing.XmlParser.FindContents(global::XmlParsing.XmlParser.Map<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>>, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.StrokeDashSetter(this), global::XmlParsing.ValueReaders.ReadOptionDoubles)))), global::XmlParsing.XmlParser.Element("fill", global::XmlParsing.XmlParser.FindContents(global::XmlParsing.XmlParser.Map<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.ShapeFillSetter(this), global::XmlParsing.ValueReaders.ReadOptionColor)))), base.CreateReaderFunction());
        }
        public override void ClearCache() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // The base cache is cleared before the shape fields are reset.
            base.ClearCache();
            // Resets all five properties through the virtual Default methods by direct field
            // writes, so no changing or changed event fires, no change is recorded and the host is
            // not committed.
            kind = this.DefaultKind();
            stroke = this.DefaultStroke();
            strokeWidth = this.DefaultStrokeWidth();
            strokeDash = this.DefaultStrokeDash();
            this.fill = this.DefaultFill();
        }
        public override void Attach(global::App.Bases.GraphNode p) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            base.Attach(p);
            // p must be a ShapeElement, or UnboxGeneric throws. The five values are copied
            // straight into the fields, again without events, recorded changes or commits.
            ShapeElement q = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ShapeElement>(p);
            kind = q.Kind();
            stroke = q.Stroke();
            strokeWidth = q.StrokeWidth();
            strokeDash = q.StrokeDash();
            this.fill = q.Fill();
        }
        public override void Link(global::App.Bases.GraphNode p, App.Contracts.ChangeSet q, App.Contracts.ChangeMode r) {
            ShapeElement s = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            base.Link(p, q, r);
            // Only a change set tagged 1 copies shape values; any other tag stops after the base
            // link.
            if (q.Tag != 1)
                return;
            ShapeElement q2 = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ShapeElement>(p);
            // Copies go through the setters in the order kind, stroke, width, dash, fill. Each
            // differing value therefore raises its own events, records its own change and commits
            // the host separately, while equal values are skipped.
            s.SetKind(q2.Kind());
            s.SetStroke(q2.Stroke());
            s.SetStrokeWidth(q2.StrokeWidth());
            s.SetStrokeDash(q2.StrokeDash());
            this.SetFill(q2.Fill());
        }
        public override bool Matches(App.Contracts.Point p) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // A point hit is the same test as InRange on the point's coordinates.
            return this.InRange(p.X(), p.Y());
        }
        public override bool InRange(double p, double q) {
            ShapeElement r = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (stroke != null) {
                // Outlined and filled: the whole outer area, outline included, counts as a hit.
                if (this.fill != null) {
                    if (kind.Index == 1) {
                        App.Contracts.BoxF filledGeometry = r.OuterGeometry();
                        return filledGeometry.EllipseContains(p, q);
                    }
                    App.Contracts.Box filledBounds = r.OuterBounds();
                    return filledBounds.Contains(p, q);
                }
                // Outline without fill: only the ring counts, so a point must lie in the outer
                // ellipse and not strictly inside the inner one.
                if (kind.Index == 1) {
                    if (r.OuterGeometry().EllipseContains(p, q)) {
                        App.Contracts.BoxF geometryHole = r.InnerGeometry();
                        return !geometryHole.EllipseStrictlyContains(p, q);
                    }
                    return false;
                }
                // Rectangle ring: for a widget box at (0, 0) sized 10 by 10 with width 2, the
                // outer box is (-1, -1) sized 12 by 12 and the hole is (1, 1) sized 8 by 8, so (5,
                // 5) falls in the hole and misses while (0, 5) lies on the outline and hits.
                App.Contracts.Box strokeBounds = r.OuterBounds();
                if (strokeBounds.Contains(p, q)) {
                    App.Contracts.Box boundsHole = r.InnerBounds();
                    return !boundsHole.ContainsExclusive(p, q);
                }
                return false;
            }
            // Without an outline the helpers use width 0, so the inner area equals the widget box.
            // A hit only needs to fall inside it, with or without fill, so an unfilled shape with
            // no outline is still hit-testable.
            if (kind.Index == 1) {
                App.Contracts.BoxF innerGeometryArea = r.InnerGeometry();
                return innerGeometryArea.EllipseContains(p, q);
            }
            App.Contracts.Box innerBoundsArea = r.InnerBounds();
            return innerBoundsArea.Contains(p, q);
        }
        public override bool Matches(App.Contracts.Box p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Same three cases as InRange, with intersection in place of point containment.
            if (stroke != null) {
                if (this.fill != null) {
                    if (kind.Index == 1) {
                        App.Contracts.BoxF filledGeometry = q.OuterGeometry();
                        return filledGeometry.IntersectsEllipse(p);
                    }
                    App.Contracts.Box filledBounds = q.OuterBounds();
                    return filledBounds.IntersectsWith(p);
                }
                if (kind.Index == 1) {
                    // For an outline-only ellipse the box hits when it meets the outer ellipse and
                    // is not wholly inside the hole, so a small box sitting within a thick ring's
                    // inner ellipse misses.
                    if (q.OuterGeometry().IntersectsEllipse(p)) {
                        App.Contracts.BoxF geometryHole = q.InnerGeometry();
                        return !geometryHole.EllipseStrictlyContainsRect(p);
                    }
                    return false;
                }
                App.Contracts.Box strokeBounds = q.OuterBounds();
                // For an outline-only rectangle the box must touch the outer box and must not lie
                // wholly inside the hole; a box crossing the ring from inside to outside hits.
                if (strokeBounds.IntersectsWith(p)) {
                    App.Contracts.Box boundsHole = q.InnerBounds();
                    return !boundsHole.ContainsExclusive(p);
                }
                return false;
            }
            if (kind.Index == 1) {
                App.Contracts.BoxF innerGeometryArea = q.InnerGeometry();
                return innerGeometryArea.IntersectsEllipse(p);
            }
            App.Contracts.Box innerBoundsArea = q.InnerBounds();
            return innerBoundsArea.IntersectsWith(p);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> Changed() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.changed.Publish;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public global::ConnectorDragging.ShapeHandle CreateHandle() {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // The handle follows the outer edge, outline included: an ellipse source built from
            // the outer geometry for Index 1, otherwise a rectangle source from the outer bounds.
            if (kind.Index == 1) {
                App.Contracts.BoxF geometryArea = q.OuterGeometry();
                return new global::XmlParsing.ChangeRegistry.ShapeSource { Shape = geometryArea };
            }
            App.Contracts.Box boundsArea = q.OuterBounds();
            return new global::XmlParsing.ChangeRegistry.RectangleSource { Rectangle = boundsArea };
        }
        internal void RaiseKindChanged(App.Events.ShapeKind p, App.Events.ShapeKind q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Records a change holding both the old and the new kind on the host; the setter calls
            // it after the field is assigned and before the changed events.
            host.Apply(new ShapeKindChange(host, p, q));
        }
        internal void RaiseStrokeChanged(Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> p, Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Same pattern for the outline brush, keeping both options so None on either side is
            // preserved.
            host.Apply(new StrokeChange(host, p, q));
        }
        internal void RaiseStrokeWidthChanged(double p, double q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Same pattern for the width, holding the old and new doubles.
            host.Apply(new StrokeWidthChange(host, p, q));
        }
        internal void RaiseStrokeDashChanged(Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> p, Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Same pattern for the dash options.
            host.Apply(new StrokeDashChange(host, p, q));
        }
        internal void RaiseFillChanged(Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> p, Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // Same pattern for the fill options.
            host.Apply(new FillChange(host, p, q));
        }
        internal App.Contracts.Box OuterBounds() {
            double width;
            // The outline is centred on the widget edge, so the outer box grows by half the width
            // on every side; without a stroke the width is taken as 0 and the box equals the
            // widget box.
            if (stroke != null) {
                width = strokeWidth;
            }
            else {
                width = 0d;
            }
            double p = width;
            // This reads the widget box that the shape outlines.
            double x = this.Left() - p / 2d;
            double y = this.Top() - p / 2d;
            // Width and height grow by the full outline width, half on each side: width 100 with
            // outline 4 gives 104, starting 2 to the left.
            double w = this.Width() + p;
            double h = this.Height() + p;
            return new App.Contracts.Box(x, y, w, h);
        }
        /// <summary>
        /// Same box as OuterBounds, built as a BoxF for the ellipse tests and the ellipse handle.
        /// </summary>
        internal App.Contracts.BoxF OuterGeometry() {
            double width;
            if (stroke != null) {
                width = strokeWidth;
            }
            else {
                width = 0d;
            }
            double p = width;
            double x = this.Left() - p / 2d;
            double y = this.Top() - p / 2d;
            double w = this.Width() + p;
            double h = this.Height() + p;
            return new App.Contracts.BoxF(x, y, w, h);
        }
        /// <summary>
        /// The hole inside the outline: each side moves in by half the width. An outline wider than
        /// the widget gives a negative size, so width 3 with outline 5 gives -2.
        /// </summary>
        internal App.Contracts.Box InnerBounds() {
            double width;
            if (stroke != null) {
                width = strokeWidth;
            }
            else {
                width = 0d;
            }
            double p = width;
            double x = this.Left() + p / 2d;
            double y = this.Top() + p / 2d;
            double w = this.Width() - p;
            double h = this.Height() - p;
            return new App.Contracts.Box(x, y, w, h);
        }
        /// <summary>
        /// Same hole as InnerBounds, built as a BoxF for the ellipse tests.
        /// </summary>
        internal App.Contracts.BoxF InnerGeometry() {
            double width;
            if (stroke != null) {
                width = strokeWidth;
            }
            else {
                width = 0d;
            }
            double p = width;
            double x = this.Left() + p / 2d;
            double y = this.Top() + p / 2d;
            double w = this.Width() - p;
            double h = this.Height() - p;
            return new App.Contracts.BoxF(x, y, w, h);
        }
        static ShapeElement() {
            global::XmlParsing.ChangeRegistry.InitialState = 0;
            _ = global::XmlParsing.ChangeRegistry.InitialState;
        }
    }
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class ShapeKindValue : global::App.Model.PropertyValue {
        /// <summary>
        /// Static stage for this class; both default-value accessors need it at 3 or more before
        /// returning Template.
        /// </summary>
        internal static int InitState;
        /// <summary>
        /// Shared reader returned as the default value by DefaultValue and SharedDefaultValue
        /// alike.
        /// </summary>
        internal static App.Contracts.IOperationReader Template;
        /// <summary>
        /// The kind carried by this update; fixed at construction.
        /// </summary>
        internal readonly App.Events.ShapeKind value;
        /// <summary>
        /// The new shape kind of the element of the node under the key.
        /// </summary>
        public ShapeKindValue(string key, App.Events.ShapeKind value) : base(key) {
            this.value = value;
        }
        public override void Deserialize(App.Contracts.INamedItem p) {
            // p must be a CompositeGraphElement or UnboxGeneric throws; the update is applied to
            // it through a SetGroupOne object bound to this value.
            global::XmlParsing.ShapeUpdates.Apply(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Model.CompositeGraphElement>(p), new global::XmlParsing.ChangeRegistry.SetGroupOne(this));
        }
        public override void WriteValueXml(System.Xml.XmlWriter p) {
            System.Xml.XmlWriter xmlWriter = p;
            string text;
            // Index 1 is written as "EllipseShape" and every other kind as "RectangleShape",
            // matching ShapeElement.WriteXml.
            if (value.Index == 1) {
                text = "EllipseShape";
            }
            else {
                text = "RectangleShape";
            }
            xmlWriter.WriteValue(text);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override App.Contracts.IOperationReader DefaultValue() {
            if (System.Threading.Volatile.Read(ref InitState) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return Template;
        }
        /// <summary>
        /// Static form of DefaultValue for callers without an instance; both return the same
        /// Template after the same stage check.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static App.Contracts.IOperationReader SharedDefaultValue() {
            if (System.Threading.Volatile.Read(ref InitState) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return Template;
        }
        static ShapeKindValue() {
            global::XmlParsing.ChangeRegistry.InitialState = 0;
            _ = global::XmlParsing.ChangeRegistry.InitialState;
        }
    }
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class BrushValue : global::App.Model.PropertyValue {
        internal static int InitState;
        internal static App.Contracts.IOperationReader Template;
        /// <summary>
        /// The brush option carried by this update; None stands for no outline.
        /// </summary>
        internal readonly Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> value;
        /// <summary>
        /// The new outline brush of the element of the node under the key; None for no outline.
        /// </summary>
        public BrushValue(string key, Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> value) : base(key) {
            this.value = value;
        }
        public override void Deserialize(App.Contracts.INamedItem p) {
            // Same path as ShapeKindValue, but through SetGroupTwo bound to this value.
            global::XmlParsing.ShapeUpdates.Apply(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Model.CompositeGraphElement>(p), new global::XmlParsing.ChangeRegistry.SetGroupTwo(this));
        }
        public override void WriteValueXml(System.Xml.XmlWriter p) {
            // Uses the same WriteOptionColor helper that ShapeElement.WriteXml uses for its stroke
            // and fill elements, so both forms share one text format.
            global::XmlParsing.XmlShapeWriter.WriteOptionColor(value, p);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override App.Contracts.IOperationReader DefaultValue() {
            if (System.Threading.Volatile.Read(ref InitState) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return Template;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static App.Contracts.IOperationReader SharedDefaultValue() {
            if (System.Threading.Volatile.Read(ref InitState) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return Template;
        }
        static BrushValue() {
            global::XmlParsing.ChangeRegistry.InitialState = 0;
            _ = global::XmlParsing.ChangeRegistry.InitialState;
        }
    }
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class StrokeWidthValue : global::App.Model.PropertyValue {
        internal static int InitState;
        internal static App.Contracts.IOperationReader Template;
        /// <summary>
        /// The width carried by this update; fixed at construction.
        /// </summary>
        internal readonly double value;
        /// <summary>
        /// The new outline width of the element of the node under the key.
        /// </summary>
        public StrokeWidthValue(string key, double value) : base(key) {
            this.value = value;
        }
        public override void Deserialize(App.Contracts.INamedItem p) {
            // Same path as the other values, but through SetGroupThree bound to this value.
            global::XmlParsing.ShapeUpdates.Apply(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Model.CompositeGraphElement>(p), new global::XmlParsing.ChangeRegistry.SetGroupThree(this));
        }
        public override void WriteValueXml(System.Xml.XmlWriter p) {
            // XmlConvert keeps the text culture-invariant, matching the stroke-width element that
            // ShapeElement.WriteXml writes.
            p.WriteValue(System.Xml.XmlConvert.ToString(value));
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override App.Contracts.IOperationReader DefaultValue() {
            if (System.Threading.Volatile.Read(ref InitState) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return Template;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static App.Contracts.IOperationReader SharedDefaultValue() {
            if (System.Threading.Volatile.Read(ref InitState) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return Template;
        }
        static StrokeWidthValue() {
            global::XmlParsing.ChangeRegistry.InitialState = 0;
            _ = global::XmlParsing.ChangeRegistry.InitialState;
        }
    }
}
