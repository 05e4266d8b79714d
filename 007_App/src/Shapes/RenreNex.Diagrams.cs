namespace Shapes {
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class ShapeElement : DrawingElement {
        [System.Runtime.CompilerServices.SpecialName]
        public override App.Events.ShapeKind BoundsChanged() {
            // Accessing a member before the object's construction has finished fails here rather
            // than returning an unset value. The same guard precedes every member below.
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return global::App.Events.ShapeKind.Rectangle;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> Bounds() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (System.Threading.Volatile.Read(ref staticInit) < 2) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultStroke;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override double ValueChanged() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return 1d;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> Value() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return null;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> CommitBounds() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return null;
        }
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
        public App.Events.ShapeKind Kind2() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return kind;
        }
        /// <summary>
        /// Every setter follows the same order. An equal value returns early, raising no events and
        /// recording no history. Otherwise the "changing" event fires before the field is written,
        /// so handlers still see the old value. Next the old value is recorded for undo, then the
        /// specific "changed" event fires, then the general changed event, and finally the history
        /// is committed.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetKind(App.Events.ShapeKind p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            App.Events.ShapeKind r = kind;
            // Equality uses F# structural comparison, so setting the current kind again is a
            // complete no-op.
            if (r.Equals(p, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                return;
            }
            System.EventArgs e = System.EventArgs.Empty;
            kindChanging.Trigger(this, e);
            App.Events.ShapeKind oldValue = kind;
            kind = p;
            // The undo entry is added before the changed events fire. A handler that commits or
            // reads the history then already sees this change.
            q.RaiseKindChanged(oldValue, p);
            kindChanged.Trigger(this, e);
            this.changed.Trigger(this, e);
            // Each setter commits on its own. Setting several properties in a row therefore
            // produces one history step per property that actually changed.
            history.Commit();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> Stroke() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return stroke;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetStrokeDash(Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> r = stroke;
            // The comparison is structural on the option and its brush. None compared with None is
            // equal, so clearing an unset outline does nothing.
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>>(r, p)) {
                return;
            }
            System.EventArgs e = System.EventArgs.Empty;
            strokeChanging.Trigger(this, e);
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> oldValue = stroke;
            stroke = p;
            q.RaiseStrokeDashChanged(oldValue, p);
            this.strokeChanged.Trigger(this, e);
            this.changed.Trigger(this, e);
            ((global::App.Model.ObservableShape)q).CommitBounds();
            history.Commit();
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
            // Exact floating-point comparison: only a bit-identical width is skipped. Because NaN
            // never equals itself, setting NaN always raises events and records a new history
            // entry.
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
            ((global::App.Model.ObservableShape)q).CommitBounds();
            history.Commit();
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
            // Dash lists compare element by element. Some [4; 2] and another Some [4; 2] count as
            // equal and are skipped.
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>>>(r, p)) {
                return;
            }
            System.EventArgs e = System.EventArgs.Empty;
            this.strokeDashChanging.Trigger(this, e);
            Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> oldValue = strokeDash;
            strokeDash = p;
            q.RaiseStrokeDashChanged(oldValue, p);
            this.strokeDashChanged.Trigger(this, e);
            history.Commit();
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
            history.Commit();
        }
        /// <summary>
        /// Writes only the settings that differ from this shape's defaults, after the base
        /// element's own settings. A freshly reset shape therefore adds no elements of its own, and
        /// a reader must treat an absent element as the default value.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter p) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            base.WriteXml(p);
            App.Events.ShapeKind r = kind;
            // The default kind comes from the virtual BoundsChanged, which returns Rectangle here.
            // Comparing against that call rather than a constant lets a subclass change the
            // default and still keep the output minimal.
            App.Events.ShapeKind s = this.BoundsChanged();
            if (!r.Equals(s, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                System.Xml.XmlWriter xmlWriter = p;
                string localName = "shape";
                string value;
                // Tag 1 is written as "EllipseShape" and every other kind as "RectangleShape". The
                // same mapping appears in ShapeKindValue.WriteValueXml, and both must stay in step
                // with the text the "shape" element reader accepts.
                if (kind.Tag == 1) {
                    value = "EllipseShape";
                }
                else {
                    value = "RectangleShape";
                }
                xmlWriter.WriteElementString(localName, value);
            }
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> t = stroke;
            // The default outline brush comes from Bounds, which returns the static defaultStroke.
            // Bounds fails if the static initialisation has not reached stage 2, so this
            // comparison cannot run during type initialisation.
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> u = this.Bounds();
            if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>>(t, u)) {
                p.WriteStartElement("stroke");
                global::XmlParsing.XmlShapeWriter.WriteOptionFloats(stroke, p);
                p.WriteEndElement();
            }
            // The width is compared exactly against the default of 1. A width of 1.0000001 is
            // still written. XmlConvert.ToString keeps the text culture-invariant, so "1.5" is
            // never written as "1,5".
            if (strokeWidth != this.ValueChanged()) {
                p.WriteElementString("stroke-width", System.Xml.XmlConvert.ToString(strokeWidth));
            }
            Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> v = strokeDash;
            // The default dash is None, so a stored Some with an empty list still differs from the
            // default and is written as an empty element.
            Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> w = this.Value();
            if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>>>(v, w)) {
                p.WriteStartElement("stroke-dash");
                global::XmlParsing.XmlShapeWriter.WriteOptionFloats(strokeDash, p);
                p.WriteEndElement();
            }
            t = this.fill;
            u = this.CommitBounds();
            if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>>(t, u)) {
                p.WriteStartElement("fill");
                global::XmlParsing.XmlShapeWriter.WriteOptionFloats(this.fill, p);
                p.WriteEndElement();
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override Microsoft.FSharp.Core.FSharpFunc<System.Xml.XmlReader, App.Contracts.ParseResult<Microsoft.FSharp.Core.Unit>> ReadXmlParser() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            // The element names must match those written by WriteXml: "shape", "stroke",
            // "stroke-width", "stroke-dash" and "fill". The base parser is combined last, so the
            // parsers for this class come first in the chain.
            return global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlCombinators.op_PlusPlusPlus(global::XmlParsing.XmlParser.Element("shape", global::XmlParsing.XmlParser.Map<string, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.ShapeTypeSetter(this), global::XmlParsing.XmlParser.Text)), global::XmlParsing.XmlParser.Element("stroke", global::XmlParsing.XmlParser.FindContents(global::XmlParsing.XmlParser.Map<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.ShapeFillSetter(this), global::XmlParsing.ValueReaders.ReadOptionColor)))), global::XmlParsing.XmlParser.Element("stroke-width", global::XmlParsing.XmlParser.Map<string, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.StrokeWidthSetter(this), global::XmlParsing.XmlParser.Text))), global::XmlParsing.XmlParser.Element("stroke-dash", global::XmlParsing.XmlParser.FindContents(global::XmlParsing.XmlParser.Map<Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>>, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.StrokeDashSetter(this), global::XmlParsing.ValueReaders.ReadOptionDoubles)))), global::XmlParsing.XmlParser.Element("fill", global::XmlParsing.XmlParser.FindContents(global::XmlParsing.XmlParser.Map<Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush>, Microsoft.FSharp.Core.Unit>(new global::XmlParsing.ChangeRegistry.StrokeSetter(this), global::XmlParsing.ValueReaders.ReadOptionColor)))), base.ReadXmlParser());
        }
        /// <summary>
        /// Puts every shape setting back to its default after the base reset. The fields are
        /// assigned directly, so no change events are raised and no undo entries are recorded. Call
        /// this only when that silence is intended.
        /// </summary>
        public override void ResetKind() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            base.ResetKind();
            kind = this.BoundsChanged();
            stroke = this.Bounds();
            strokeWidth = this.ValueChanged();
            strokeDash = this.Value();
            this.fill = this.CommitBounds();
        }
        /// <summary>
        /// Copies all five settings from p into the fields with no events and no history. p must be
        /// a ShapeElement; the unbox throws an InvalidCastException for any other GraphNode.
        /// </summary>
        public override void Matches(global::App.Bases.GraphNode p) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            base.Matches(p);
            ShapeElement q = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ShapeElement>(p);
            kind = q.Kind2();
            stroke = q.Stroke();
            strokeWidth = q.StrokeWidth();
            strokeDash = q.StrokeDash();
            this.fill = q.Fill();
        }
        /// <summary>
        /// Unlike Matches, this goes through the public setters. Each setting that differs
        /// therefore raises its own events and commits its own history entry, while equal values
        /// are skipped by the setters' guards. Nothing here runs unless the change set's Tag is 1.
        /// </summary>
        public override void ApplyChange(global::App.Bases.GraphNode p, App.Contracts.ChangeSet q, App.Contracts.ChangeMode r) {
            ShapeElement s = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            base.ApplyChange(p, q, r);
            if (q.Tag != 1)
                return;
            ShapeElement q2 = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ShapeElement>(p);
            s.SetKind(q2.Kind2());
            s.SetStrokeDash(q2.Stroke());
            s.SetStrokeWidth(q2.StrokeWidth());
            s.SetStrokeDash(q2.StrokeDash());
            this.SetFill(q2.Fill());
        }
        public override bool Matches(App.Contracts.Point p) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return ((global::App.Model.ObservableShape)this).InRange(p.X, p.Y);
        }
        /// <summary>
        /// Point hit test with three cases. With both an outline and a fill, the whole outer area
        /// counts. With an outline only, just the ring between the outer and inner areas counts.
        /// With no outline, the inner area counts, and since the width is then 0 this is exactly
        /// the parent's bounds.
        /// </summary>
        public override bool InRange(double p, double q) {
            ShapeElement r = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (stroke != null) {
                if (this.fill != null) {
                    if (kind.Tag == 1) {
                        App.Contracts.BoxF filledGeometry = r.OuterGeometry();
                        return filledGeometry.Contains(p, q);
                    }
                    App.Contracts.Box filledBounds = r.OuterBounds();
                    return filledBounds.Contains(p, q);
                }
                // An outlined shape with no fill is hit only on its outline. A point strictly
                // inside the inner area is a miss, while a point on the inner edge still counts as
                // part of the outline.
                if (kind.Tag == 1) {
                    if (r.OuterGeometry().Contains(p, q)) {
                        App.Contracts.Box geometryHole = r.InnerGeometry();
                        return !geometryHole.ContainsStrictly(p, q);
                    }
                    return false;
                }
                App.Contracts.Box strokeBounds = r.OuterBounds();
                if (strokeBounds.Contains(p, q)) {
                    App.Contracts.Box boundsHole = r.InnerBounds();
                    return !boundsHole.ContainsStrictly(p, q);
                }
                return false;
            }
            if (kind.Tag == 1) {
                App.Contracts.Box innerGeometryArea = r.InnerGeometry();
                return innerGeometryArea.Contains(p, q);
            }
            App.Contracts.Box innerBoundsArea = r.InnerBounds();
            return innerBoundsArea.Contains(p, q);
        }
        /// <summary>
        /// Box selection uses the same three cases as the point test. For an outline-only shape, a
        /// selection box that lies wholly inside the hole misses. A box that touches the outline
        /// ring, or spans the hole, hits.
        /// </summary>
        public override bool Matches(App.Contracts.Box p) {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (stroke != null) {
                if (this.fill != null) {
                    if (kind.Tag == 1) {
                        App.Contracts.BoxF filledGeometry = q.OuterGeometry();
                        return filledGeometry.Intersects(p);
                    }
                    App.Contracts.Box filledBounds = q.OuterBounds();
                    return filledBounds.Intersects(p);
                }
                if (kind.Tag == 1) {
                    if (q.OuterGeometry().Intersects(p)) {
                        App.Contracts.Box geometryHole = q.InnerGeometry();
                        return !geometryHole.Contains(p);
                    }
                    return false;
                }
                App.Contracts.Box strokeBounds = q.OuterBounds();
                if (strokeBounds.Intersects(p)) {
                    App.Contracts.Box boundsHole = q.InnerBounds();
                    return !boundsHole.Contains(p);
                }
                return false;
            }
            if (kind.Tag == 1) {
                App.Contracts.Box innerGeometryArea = q.InnerGeometry();
                return innerGeometryArea.Intersects(p);
            }
            App.Contracts.Box innerBoundsArea = q.InnerBounds();
            return innerBoundsArea.Intersects(p);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> Changed() {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.changed.Publish;
        }
        /// <summary>
        /// The handle wraps the outer area, outline included. Tag 1 gets a shape source built from
        /// the geometry box, and every other kind gets a rectangle source.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public global::c.ShapeHandle CreateHandle() {
            ShapeElement q = this;
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (kind.Tag == 1) {
                App.Contracts.BoxF geometryArea = q.OuterGeometry();
                return new global::XmlParsing.ChangeRegistry.ShapeSource(geometryArea);
            }
            App.Contracts.Box boundsArea = q.OuterBounds();
            return new global::XmlParsing.ChangeRegistry.RectangleSource(boundsArea);
        }
        /// <summary>
        /// Records an undo entry holding the owner and the old and new kinds. The entry is only
        /// added here, and the calling setter commits it afterwards.
        /// </summary>
        internal void RaiseKindChanged(App.Events.ShapeKind p, App.Events.ShapeKind q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            history.Add(new ReaderFactory(owner, p, q));
        }
        internal void RaiseStrokeDashChanged(Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> p, Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            history.Add(new WriterFactory(owner, p, q));
        }
        internal void RaiseStrokeWidthChanged(double p, double q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            history.Add(new CursorFactory(owner, p, q));
        }
        internal void RaiseStrokeDashChanged(Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> p, Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            history.Add(new ListFactory(owner, p, q));
        }
        internal void RaiseFillChanged(Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> p, Microsoft.FSharp.Core.FSharpOption<App.Contracts.Brush> q) {
            if (System.Threading.Volatile.Read(ref init) < 1) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            history.Add(new MapFactory(owner, p, q));
        }
        /// <summary>
        /// Outer area of the shape, grown by half the outline width on every side so that it covers
        /// the whole outline. The width counts only while an outline brush is set. For example,
        /// with parent bounds x=10, y=20, w=100, h=50 and strokeWidth 4, the result is x=8, y=18,
        /// w=104, h=54.
        /// </summary>
        internal App.Contracts.Box OuterBounds() {
            double width;
            if (stroke != null) {
                width = strokeWidth;
            }
            else {
                width = 0d;
            }
            double p = width;
            // This reads the parent's bounds through parentRef. CheckThis fails if that reference
            // is still unset during construction, so the bounds helpers must not run before the
            // parent is linked.
            double x = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).Bounds() - p / 2d;
            double y = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).ValueChanged() - p / 2d;
            double w = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).Value() + p;
            double h = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).CommitBounds() + p;
            return new App.Contracts.Box(x, y, w, h);
        }
        internal App.Contracts.BoxF OuterGeometry() {
            double width;
            if (stroke != null) {
                width = strokeWidth;
            }
            else {
                width = 0d;
            }
            double p = width;
            double x = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).Bounds() - p / 2d;
            double y = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).ValueChanged() - p / 2d;
            double w = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).Value() + p;
            double h = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).CommitBounds() + p;
            return new App.Contracts.BoxF(x, y, w, h);
        }
        /// <summary>
        /// Inner area, shrunk by half the outline width on each side. With the same parent bounds
        /// and strokeWidth 4, this gives x=12, y=22, w=96, h=46. A width greater than the parent's
        /// width or height gives a negative size, which leaves no hole at all.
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
            double x = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).Bounds() + p / 2d;
            double y = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).ValueChanged() + p / 2d;
            double w = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).Value() - p;
            double h = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).CommitBounds() - p;
            return new App.Contracts.Box(x, y, w, h);
        }
        internal App.Contracts.Box InnerGeometry() {
            double width;
            if (stroke != null) {
                width = strokeWidth;
            }
            else {
                width = 0d;
            }
            double p = width;
            double x = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).Bounds() + p / 2d;
            double y = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).ValueChanged() + p / 2d;
            double w = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).Value() - p;
            double h = ((DrawingElement)Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ShapeElement>(parentRef.contents)).CommitBounds() - p;
            return new App.Contracts.Box(x, y, w, h);
        }
        static ShapeElement() {
            global::XmlParsing.ChangeRegistry.InitialState = 0;
            _ = global::XmlParsing.ChangeRegistry.InitialState;
        }
    }
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class ShapeKindValue : global::App.Model.PropertyValue {
        public override void Deserialize(App.Contracts.INamedItem p) {
            global::XmlParsing.XmlHelpers.ApplyValue(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Model.CompositeGraphElement>(p), new global::XmlParsing.ChangeRegistry.SetGroupOne(this));
        }
        public override void WriteValueXml(System.Xml.XmlWriter p) {
            System.Xml.XmlWriter xmlWriter = p;
            string value;
            // Tag 1 is written as "EllipseShape" and every other kind as "RectangleShape",
            // matching ShapeElement.WriteXml.
            if (kind2.Tag == 1) {
                value = "EllipseShape";
            }
            else {
                value = "RectangleShape";
            }
            xmlWriter.WriteValue(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override App.Contracts.IOperationReader DefaultValue() {
            // Fails unless static initialisation has reached stage 3. The shared default must not
            // be read from inside the type's own initialiser.
            if (System.Threading.Volatile.Read(ref staticInit) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultKind;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static App.Contracts.IOperationReader SharedDefaultValue() {
            if (System.Threading.Volatile.Read(ref staticInit) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultKind;
        }
        static ShapeKindValue() {
            global::XmlParsing.ChangeRegistry.InitialState = 0;
            _ = global::XmlParsing.ChangeRegistry.InitialState;
        }
    }
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class BrushValue : global::App.Model.PropertyValue {
        public override void Deserialize(App.Contracts.INamedItem p) {
            global::XmlParsing.XmlHelpers.ApplyValue(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Model.CompositeGraphElement>(p), new global::XmlParsing.ChangeRegistry.SetGroupTwo(this));
        }
        public override void WriteValueXml(System.Xml.XmlWriter p) {
            global::XmlParsing.XmlShapeWriter.WriteOptionFloats(brush, p);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override App.Contracts.IOperationReader DefaultValue() {
            if (System.Threading.Volatile.Read(ref staticInit) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultBrush;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static App.Contracts.IOperationReader SharedDefaultValue() {
            if (System.Threading.Volatile.Read(ref staticInit) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultBrush;
        }
        static BrushValue() {
            global::XmlParsing.ChangeRegistry.InitialState = 0;
            _ = global::XmlParsing.ChangeRegistry.InitialState;
        }
    }
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class StrokeWidthValue : global::App.Model.PropertyValue {
        public override void Deserialize(App.Contracts.INamedItem p) {
            global::XmlParsing.XmlHelpers.ApplyValue(Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Model.CompositeGraphElement>(p), new global::XmlParsing.ChangeRegistry.SetGroupThree(this));
        }
        public override void WriteValueXml(System.Xml.XmlWriter p) {
            // Written culture-invariant with XmlConvert, the same form ShapeElement uses for the
            // "stroke-width" element.
            p.WriteValue(System.Xml.XmlConvert.ToString(width));
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override App.Contracts.IOperationReader DefaultValue() {
            if (System.Threading.Volatile.Read(ref staticInit) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultWidth;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static App.Contracts.IOperationReader SharedDefaultValue() {
            if (System.Threading.Volatile.Read(ref staticInit) < 3) {
                Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultWidth;
        }
        static StrokeWidthValue() {
            global::XmlParsing.ChangeRegistry.InitialState = 0;
            _ = global::XmlParsing.ChangeRegistry.InitialState;
        }
    }
}
