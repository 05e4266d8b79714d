/*
 * Holds a polygon's geometry, closed flag, side count, smoothing, selected vertex and two weights,
 * and reports changes to handlers and to its layer. Every setter except SetGeometry skips equal
 * values and wraps the assignment between RaiseBeforeChange and RaiseAfterChange. Handlers hear
 * about every member, but only members that IsRecorded accepts reach the layer. Defaults come from
 * ResetValues, which the constructor and Reset both use. This class's XML overrides write and read
 * only the two weights.
 */
using System.Xml;

namespace Flows
{
    /// <summary>
    /// The data of a polygon: its geometry, whether it is closed, its number of sides, its
    /// smoothing, its selected vertex and the weights of its interior and exterior.
    /// </summary>
    public class PolygonFigure : Factories.ElementBase
    {
        private App.Layout.PolygonGeometry geometry;
        private bool closed;
        private int sides;
        private double smoothing;
        private int selectedVertex;
        private int interiorWeight;
        private int exteriorWeight;
        /// <summary>
        /// These are multicast delegates: += and -= work on a null field, and the Raise methods
        /// invoke them only when they are not null.
        /// </summary>
        private Model.ZoomHandler beforeChangeHandlers;
        private Model.ZoomHandler afterChangeHandlers;

        public PolygonFigure()
        {
            // This calls the virtual default getters during construction. An override therefore
            // runs before any subclass constructor body and sees the subclass fields still at
            // their defaults.
            ResetValues();
        }

        /// <summary>
        /// Gets the default number of sides.
        /// </summary>
        protected virtual int GetDefaultSides()
        {
            return 4;
        }

        /// <summary>
        /// Gets the default weight of the interior.
        /// </summary>
        protected virtual int GetDefaultInteriorWeight()
        {
            return 1;
        }

        private void ResetValues()
        {
            geometry = new App.Layout.PolygonGeometry();
            closed = true;
            sides = GetDefaultSides();
            smoothing = 0.0;
            // Starts at -1; no setter checks it against the vertices of the geometry.
            selectedVertex = -1;
            interiorWeight = GetDefaultInteriorWeight();
            // The exterior default is fixed at 1 here and in WriteXml. The interior default is
            // read from GetDefaultInteriorWeight in both places.
            exteriorWeight = 1;
        }

        public void AddBeforeChange(Model.ZoomHandler handler)
        {
            beforeChangeHandlers += handler;
        }

        public void RemoveBeforeChange(Model.ZoomHandler handler)
        {
            beforeChangeHandlers -= handler;
        }

        public void AddAfterChange(Model.ZoomHandler handler)
        {
            afterChangeHandlers += handler;
        }

        public void RemoveAfterChange(Model.ZoomHandler handler)
        {
            afterChangeHandlers -= handler;
        }

        /// <summary>
        /// Tells the handlers and the layer about a member before it changes; the point
        /// collection and the weights are not recorded by the layer.
        /// </summary>
        protected virtual void RaiseBeforeChange(Model.Pivot member)
        {
            // Handlers hear about the change before the layer. RaiseAfterChange reverses the
            // order, layer first, so the handler calls surround the layer calls on both sides.
            if (beforeChangeHandlers != null)
            {
                beforeChangeHandlers(this, member);
            }
            if (cachedLayer != null && IsRecorded(member))
            {
                ((PolygonLayer)cachedLayer).ApplyPolygonMember(member);
            }
        }

        protected virtual void RaiseAfterChange(Model.Pivot member)
        {
            if (cachedLayer != null && IsRecorded(member))
            {
                ((PolygonLayer)cachedLayer).ApplyPolygonMemberDirect(member);
            }
            if (afterChangeHandlers != null)
            {
                afterChangeHandlers(this, member);
            }
        }

        /// <summary>
        /// Compares the underlying values of Model.Pivot. A member counts as recorded when its
        /// value is at most that of SelectedVertex, so renumbering that enum changes which members
        /// reach the layer.
        /// </summary>
        private static bool IsRecorded(Model.Pivot member)
        {
            return member <= Model.Pivot.SelectedVertex;
        }

        /// <summary>
        /// Returns the stored instance itself, so changes made through it raise no notification.
        /// </summary>
        public App.Layout.PolygonGeometry GetGeometry()
        {
            return geometry;
        }

        public void SetGeometry(App.Layout.PolygonGeometry value)
        {
            // There is no equality check, so every call notifies. The stored geometry is
            // value.Clone(), not the object passed in.
            RaiseBeforeChange(Model.Pivot.Geometry);
            geometry = value.Clone();
            RaiseAfterChange(Model.Pivot.Geometry);
        }

        public bool GetClosed()
        {
            return closed;
        }

        public void SetClosed(bool value)
        {
            if (closed != value)
            {
                RaiseBeforeChange(Model.Pivot.Closed);
                closed = value;
                RaiseAfterChange(Model.Pivot.Closed);
            }
        }

        public int GetSides()
        {
            return sides;
        }

        public void SetSides(int value)
        {
            if (sides != value)
            {
                RaiseBeforeChange(Model.Pivot.Sides);
                sides = value;
                RaiseAfterChange(Model.Pivot.Sides);
            }
        }

        public double GetSmoothing()
        {
            return smoothing;
        }

        public void SetSmoothing(double value)
        {
            if (smoothing != value)
            {
                RaiseBeforeChange(Model.Pivot.Smoothing);
                smoothing = value;
                RaiseAfterChange(Model.Pivot.Smoothing);
            }
        }

        public int GetSelectedVertex()
        {
            return selectedVertex;
        }

        public void SetSelectedVertex(int value)
        {
            // Example: SetSelectedVertex(2) from -1 raises SelectedVertex before and after the
            // change; calling SetSelectedVertex(2) again raises nothing.
            if (selectedVertex != value)
            {
                RaiseBeforeChange(Model.Pivot.SelectedVertex);
                selectedVertex = value;
                RaiseAfterChange(Model.Pivot.SelectedVertex);
            }
        }

        public int GetInteriorWeight()
        {
            return interiorWeight;
        }

        public void SetInteriorWeight(int value)
        {
            if (interiorWeight != value)
            {
                RaiseBeforeChange(Model.Pivot.InteriorWeight);
                interiorWeight = value;
                RaiseAfterChange(Model.Pivot.InteriorWeight);
            }
        }

        public int GetExteriorWeight()
        {
            return exteriorWeight;
        }

        public void SetExteriorWeight(int value)
        {
            if (exteriorWeight != value)
            {
                RaiseBeforeChange(Model.Pivot.ExteriorWeight);
                exteriorWeight = value;
                RaiseAfterChange(Model.Pivot.ExteriorWeight);
            }
        }

        /// <summary>
        /// The Raise methods cast cachedLayer to PolygonLayer, so CreateLayer below must keep
        /// returning that type.
        /// </summary>
        protected override Model.ShapeView CreateView()
        {
            return new PolygonLayerStub(this);
        }

        protected override Model.ShapePart CreateLayer()
        {
            return new PolygonLayer(this);
        }

        public override void Reset()
        {
            base.Reset();
            ResetValues();
        }

        public override void Assign(Model.IShape source)
        {
            base.Assign(source);
            // The cast throws InvalidCastException for another kind of shape. The geometry is
            // cloned and the other fields are copied directly, with no handler or layer told.
            PolygonFigure figure = (PolygonFigure)source;
            geometry = figure.geometry.Clone();
            closed = figure.closed;
            sides = figure.sides;
            smoothing = figure.smoothing;
            selectedVertex = figure.selectedVertex;
            interiorWeight = figure.interiorWeight;
            exteriorWeight = figure.exteriorWeight;
        }

        /// <summary>
        /// Writes the weights that differ from their defaults.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            // The default is checked at write time, so a subclass with a different default writes
            // 1 when it holds 1. Example: interior 3 and exterior 1 write only an interior-weight
            // element with text 3.
            if (interiorWeight != GetDefaultInteriorWeight())
            {
                writer.WriteElementString("interior-weight", XmlConvert.ToString(interiorWeight));
            }
            if (exteriorWeight != 1)
            {
                writer.WriteElementString("exterior-weight", XmlConvert.ToString(exteriorWeight));
            }
        }

        /// <summary>
        /// Reads one element per call. A weight element is parsed with XmlConvert.ToInt32, which
        /// throws on non-numeric or out-of-range text, and true is returned; anything else goes to
        /// base.ReadXml. A missing element leaves the current weight.
        /// </summary>
        public override bool ReadXml(XmlReader reader)
        {
            if (reader.IsStartElement("interior-weight"))
            {
                interiorWeight = XmlConvert.ToInt32(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("exterior-weight"))
            {
                exteriorWeight = XmlConvert.ToInt32(reader.ReadElementString());
                return true;
            }
            return base.ReadXml(reader);
        }
    }
}
