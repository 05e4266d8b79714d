/*
 * Adds one x axis and a list of y axes to a parameter node and writes them as XML only when they
 * differ from their defaults. Changes on the x axis, on each y axis and on the y-axis list are
 * forwarded to overridable hooks through small forwarder classes. Y axes are created by a factory,
 * so each one reports back to this node. After loading, the y-axis list is trimmed or padded to
 * exactly as many entries as the parameter list.
 */
using System;
using System.Collections;
using System.Xml;

using App.Diagrams.Bases;
using Collections;
using Diagrams.Styles;

namespace App.Diagrams.Links
{
    public abstract class AxesNodeBase : ParameterListNode
    {
        /// <summary>
        /// Both axis holders are created once in the constructor and never replaced; the getters
        /// hand out these same objects.
        /// </summary>
        private readonly XAxisEventForwarder xAxis;
        private readonly AxesCollection yAxes;

        protected AxesNodeBase(string name) : base(name)
        {
            xAxis = new XAxisEventForwarder(this);
            yAxes = new AxesCollection(this);
        }

        public override IShapeProperties GetXAxis()
        {
            return xAxis;
        }

        public override ISegmentList GetYAxes()
        {
            return yAxes;
        }

        /// <summary>
        /// An axis is default when its IsVisible flag matches the default and, if that flag is off,
        /// Opacity and MaxValue match their defaults too; while IsVisible is on those two values
        /// are ignored, which mirrors Write leaving them out.
        /// </summary>
        private static bool IsDefault(IShapeProperties axis)
        {
            return axis.IsVisible == axis.DefaultIsVisible()
                && (axis.IsVisible || axis.Opacity == axis.DefaultOpacity() && axis.MaxValue == axis.DefaultMaxValue());
        }

        /// <summary>
        /// An empty list counts as default; the first non-default axis ends the scan.
        /// </summary>
        private static bool IsDefault(ISegmentList axes)
        {
            foreach (object axis in axes)
            {
                if (!IsDefault((IShapeProperties)axis))
                {
                    return false;
                }
            }
            return true;
        }

        // Write the descriptive stuff to the XML format
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            // Write axis
            bool changedXAxis = !IsDefault(xAxis);
            bool changedYAxis = !IsDefault(yAxes);
            // Both checks run (| does not short-circuit), and the whole "axes" element is skipped
            // when everything is at defaults, so ReadXml then never sees it and does not clear or
            // rebalance the y axes.
            if (changedXAxis | changedYAxis)
            {
                writer.WriteStartElement("axes");
                Write(writer, xAxis);
                Write(writer, yAxes);
                writer.WriteEndElement();
            }
        }

        // Write the axis data to the XML format
        private static void Write(XmlWriter writer, IShapeProperties axis)
        {
            Write(writer, axis, "axis-x");
        }

        // Write the axis data to the XML format
        private static void Write(XmlWriter writer, ISegmentList axes)
        {
            writer.WriteStartElement("axes-y");
            foreach (IShapeProperties axis in axes)
            {
                Write(writer, axis, "axis-y");
            }
            writer.WriteEndElement();
        }

        // Write the axis data to the XML format
        private static void Write(XmlWriter writer, IShapeProperties axis, string axisName)
        {
            writer.WriteStartElement(axisName);
            // IsVisible is stored under "auto-scale"; "min-value" and "max-value" (from Opacity
            // and MaxValue) are written only when it is false.
            writer.WriteElementString("auto-scale", XmlConvert.ToString(axis.IsVisible));
            if (!axis.IsVisible)
            {
                writer.WriteElementString("min-value", XmlConvert.ToString(axis.Opacity));
                writer.WriteElementString("max-value", XmlConvert.ToString(axis.MaxValue));
            }
            writer.WriteEndElement();
        }

        // Read the descriptive stuff from the XML format
        public override bool ReadXml(XmlReader reader)
        {
            if (reader.IsStartElement("axes"))
            {
                // Clear the default axis data
                yAxes.Clear();
                if (!reader.IsEmptyElement)
                {
                    // Only direct children at depth+1 are examined; an "axis-x" child updates the
                    // existing x axis in place, which is not reset first, while "axes-y" appends
                    // new axes to the cleared list.
                    int depth = reader.Depth;
                    while (reader.Read() && reader.Depth > depth)
                    {
                        if (reader.Depth == 1 + depth)
                        {
                            if (reader.IsStartElement("axis-x"))
                            {
                                Read(reader, xAxis);
                            }
                            if (reader.IsStartElement("axes-y"))
                            {
                                Read(reader, yAxes);
                            }
                        }
                    }
                }
                // Balance the pair axis data
                while (yAxes.Count > ((ICollection)GetParameters()).Count)
                {
                    // Trims from the end until the y-axis count equals the parameter count, and
                    // the next loop pads instead: with 3 parameters, a file holding 5 "axis-y"
                    // entries loses the last 2, and one holding 1 gains 2 fresh axes from the
                    // factory.
                    yAxes.RemoveAt(yAxes.Count - 1);
                }
                while (yAxes.Count < ((ICollection)GetParameters()).Count)
                {
                    yAxes.Add(yAxes.Owner.Create());
                }
                // Returns true because the element was handled here; this also runs for an empty
                // <axes/>, which leaves only factory-made y axes, one per parameter.
                return true;
            }
            return base.ReadXml(reader);
        }

        // Read the axis data from the XML format
        private static void Read(XmlReader reader, IShapeProperties axis)
        {
            ReadAxis(reader, axis);
        }

        // Read the axis data from the XML format
        private static void Read(XmlReader reader, ISegmentList axes)
        {
            // Each "axis-y" child gets a new factory axis, filled by ReadAxis and appended, so
            // file order becomes list order.
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (reader.Read() && reader.Depth > depth)
                {
                    if (reader.Depth == 1 + depth && reader.IsStartElement("axis-y"))
                    {
                        IShapeProperties axis = axes.Owner.Create();
                        ReadAxis(reader, axis);
                        axes.Add(axis);
                    }
                }
            }
        }

        // Read the axis data from the XML format
        private static void ReadAxis(XmlReader reader, IShapeProperties axis)
        {
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (reader.Read() && reader.Depth > depth)
                {
                    if (reader.Depth == 1 + depth)
                    {
                        // XmlConvert throws FormatException for text it cannot parse; ReadString
                        // leaves the reader on the element's end tag, so the next Read moves on to
                        // the following sibling.
                        if (reader.IsStartElement("auto-scale"))
                        {
                            axis.IsVisible = XmlConvert.ToBoolean(reader.ReadString());
                        }
                        if (reader.IsStartElement("min-value"))
                        {
                            axis.Opacity = XmlConvert.ToDouble(reader.ReadString());
                        }
                        if (reader.IsStartElement("max-value"))
                        {
                            axis.MaxValue = XmlConvert.ToDouble(reader.ReadString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty by default; in this class these hooks are called by the forwarder classes below.
        /// </summary>
        protected virtual void OnAxesChanged(EventArgs e)
        {
        }

        protected virtual void OnAxisRangeChanged(EventArgs e)
        {
        }

        protected virtual void OnAxisScaleChanged(EventArgs e)
        {
        }

        protected virtual void OnAxisAdded(AxisEventArgs e)
        {
        }

        protected virtual void OnAxisChanged(AxisEventArgs e)
        {
        }

        protected virtual void OnAxisRemoved(AxisEventArgs e)
        {
        }

        protected virtual void OnSeriesAdded(SeriesEventArgs e)
        {
        }

        protected virtual void OnSeriesRemoved(SeriesEventArgs e)
        {
        }

        protected virtual void OnSeriesMoved(SeriesMovedEventArgs e)
        {
        }

        /// <summary>
        /// Wraps the x axis: state, range and scale changes are passed to OnAxesChanged,
        /// OnAxisRangeChanged and OnAxisScaleChanged after the base handling.
        /// </summary>
        private class XAxisEventForwarder : StyleChangeSet
        {
            private readonly AxesNodeBase owner;

            public XAxisEventForwarder(AxesNodeBase owner) : base(owner)
            {
                this.owner = owner;
            }

            protected override void OnStateChanged(EventArgs e)
            {
                base.OnStateChanged(e);
                owner.OnAxesChanged(e);
            }

            protected override void OnRangeChanged(EventArgs e)
            {
                base.OnRangeChanged(e);
                owner.OnAxisRangeChanged(e);
            }

            protected override void OnScaleChanged(EventArgs e)
            {
                base.OnScaleChanged(e);
                owner.OnAxisScaleChanged(e);
            }
        }

        /// <summary>
        /// Each y axis is one of these; its state, range and scale notifications go to OnAxisAdded,
        /// OnAxisChanged and OnAxisRemoved respectively, each with a new AxisEventArgs built on
        /// this axis.
        /// </summary>
        private class AxisEventForwarder : StyleChangeSet
        {
            private readonly AxesNodeBase owner;

            public AxisEventForwarder(AxesNodeBase owner) : base(owner)
            {
                this.owner = owner;
            }

            protected override void OnStateChanged(EventArgs e)
            {
                base.OnStateChanged(e);
                owner.OnAxisAdded(new AxisEventArgs(this));
            }

            protected override void OnRangeChanged(EventArgs e)
            {
                base.OnRangeChanged(e);
                owner.OnAxisChanged(new AxisEventArgs(this));
            }

            protected override void OnScaleChanged(EventArgs e)
            {
                base.OnScaleChanged(e);
                owner.OnAxisRemoved(new AxisEventArgs(this));
            }
        }

        /// <summary>
        /// Used both by AxesCollection and by ReadXml through Owner.Create, so every y axis made
        /// here forwards to the same node.
        /// </summary>
        private class AxisFactory : AxisFactoryBase
        {
            private readonly AxesNodeBase owner;

            public AxisFactory(AxesNodeBase owner)
            {
                this.owner = owner;
            }

            public override IShapeProperties Create()
            {
                return new AxisEventForwarder(owner);
            }
        }

        /// <summary>
        /// Forwards list-level additions, removals and moves to the OnSeries hooks once the base
        /// list has handled them.
        /// </summary>
        private class AxesCollection : AxisListBase
        {
            private readonly AxesNodeBase owner;

            public AxesCollection(AxesNodeBase owner) : base(owner, new AxisFactory(owner))
            {
                this.owner = owner;
            }

            protected override void OnItemAdded(SeriesEventArgs e)
            {
                base.OnItemAdded(e);
                owner.OnSeriesAdded(e);
            }

            protected override void OnItemRemoved(SeriesEventArgs e)
            {
                base.OnItemRemoved(e);
                owner.OnSeriesRemoved(e);
            }

            protected override void OnItemMoved(SeriesMovedEventArgs e)
            {
                base.OnItemMoved(e);
                owner.OnSeriesMoved(e);
            }
        }
    }
}
