/*
 * Holds the ten settings of a flow and keeps its view and layer informed of every change. The ten
 * settings are direction, inversion, and, at each end, a prioritized flag, a priority, a
 * specialized flag and a speciality. A setter does nothing when the value is equal. Otherwise it
 * tells the layer, assigns the field, then tells the view and the layer again, passing the
 * Orientation member that names the field. Reset and Assign set the fields directly and send no
 * notification. WriteXml writes one element for each field that is not at its default, and ReadXml
 * reads one such element per call.
 */
using System;
using System.Xml;
using Contracts;

namespace Flows
{
    /// <summary>
    /// The data of a flow: whether it runs both ways or is inverted, and, at each end, whether it
    /// is prioritized, its priority, whether it is specialized and its speciality.
    /// </summary>
    public class FlowModel : Factories.ElementBase
    {
        /// <summary>
        /// These initial values must match Reset and the default checks in WriteXml. A field at its
        /// default is never written, so reading only restores it when the model already holds that
        /// default.
        /// </summary>
        private bool bidirectional = false;
        private bool inverted = false;
        private bool sourcePrioritized = false;
        private bool targetPrioritized = false;
        private int sourcePriority = 0;
        private int targetPriority = 0;
        private bool sourceSpecialized = false;
        private bool targetSpecialized = false;
        /// <summary>
        /// Both specialities start at Density.None and are stored in XML by their enum name.
        /// </summary>
        private Density sourceSpeciality = Density.None;
        private Density targetSpeciality = Density.None;

        /// <summary>
        /// Tells the layer the value of a member before it changes.
        /// </summary>
        protected virtual void RaiseBeforeChange(Orientation member)
        {
            // Each setter calls this before its assignment, so the field still holds its old value
            // here. If no layer has been created, nothing is sent.
            if (cachedLayer != null)
            {
                ((FlowLayer)cachedLayer).Submit(member);
            }
        }

        /// <summary>
        /// Tells the view and the layer the value of a member after it has changed.
        /// </summary>
        protected virtual void RaiseAfterChange(Orientation member)
        {
            // The view is told before the layer, and each one is skipped when null, so a model
            // without a view or layer still changes its field.
            if (cachedView != null)
            {
                ((NullFlowLayer)cachedView).SubmitInverse(member);
            }
            if (cachedLayer != null)
            {
                ((FlowLayer)cachedLayer).SubmitInverse(member);
            }
        }

        public bool GetBidirectional()
        {
            return bidirectional;
        }

        /// <summary>
        /// Because of the inequality check, calling SetBidirectional(true) twice sends one Submit
        /// and one round of SubmitInverse calls; the second call does nothing.
        /// </summary>
        public void SetBidirectional(bool value)
        {
            if (bidirectional != value)
            {
                RaiseBeforeChange(Orientation.Bidirectional);
                bidirectional = value;
                RaiseAfterChange(Orientation.Bidirectional);
            }
        }

        public bool GetInverted()
        {
            return inverted;
        }

        public void SetInverted(bool value)
        {
            if (inverted != value)
            {
                RaiseBeforeChange(Orientation.Inverted);
                inverted = value;
                RaiseAfterChange(Orientation.Inverted);
            }
        }

        public bool GetSourcePrioritized()
        {
            return sourcePrioritized;
        }

        /// <summary>
        /// The prioritized flag and the priority number are separate fields.
        /// SetSourcePrioritized(false) leaves sourcePriority as it is, and each of the two is
        /// written and read on its own.
        /// </summary>
        public void SetSourcePrioritized(bool value)
        {
            if (sourcePrioritized != value)
            {
                RaiseBeforeChange(Orientation.SourcePrioritized);
                sourcePrioritized = value;
                RaiseAfterChange(Orientation.SourcePrioritized);
            }
        }

        public bool GetTargetPrioritized()
        {
            return targetPrioritized;
        }

        public void SetTargetPrioritized(bool value)
        {
            if (targetPrioritized != value)
            {
                RaiseBeforeChange(Orientation.TargetPrioritized);
                targetPrioritized = value;
                RaiseAfterChange(Orientation.TargetPrioritized);
            }
        }

        public int GetSourcePriority()
        {
            return sourcePriority;
        }

        /// <summary>
        /// Any int is stored, including negative values; no range is checked.
        /// </summary>
        public void SetSourcePriority(int value)
        {
            if (sourcePriority != value)
            {
                RaiseBeforeChange(Orientation.SourcePriority);
                sourcePriority = value;
                RaiseAfterChange(Orientation.SourcePriority);
            }
        }

        public int GetTargetPriority()
        {
            return targetPriority;
        }

        public void SetTargetPriority(int value)
        {
            if (targetPriority != value)
            {
                RaiseBeforeChange(Orientation.TargetPriority);
                targetPriority = value;
                RaiseAfterChange(Orientation.TargetPriority);
            }
        }

        public bool GetSourceSpecialized()
        {
            return sourceSpecialized;
        }

        public void SetSourceSpecialized(bool value)
        {
            if (sourceSpecialized != value)
            {
                RaiseBeforeChange(Orientation.SourceSpecialized);
                sourceSpecialized = value;
                RaiseAfterChange(Orientation.SourceSpecialized);
            }
        }

        public bool GetTargetSpecialized()
        {
            return targetSpecialized;
        }

        public void SetTargetSpecialized(bool value)
        {
            if (targetSpecialized != value)
            {
                RaiseBeforeChange(Orientation.TargetSpecialized);
                targetSpecialized = value;
                RaiseAfterChange(Orientation.TargetSpecialized);
            }
        }

        /// <summary>
        /// The speciality does not depend on the specialized flag, and setting one never changes
        /// the other.
        /// </summary>
        public Density GetSourceSpeciality()
        {
            return sourceSpeciality;
        }

        public void SetSourceSpeciality(Density value)
        {
            if (sourceSpeciality != value)
            {
                RaiseBeforeChange(Orientation.SourceSpeciality);
                sourceSpeciality = value;
                RaiseAfterChange(Orientation.SourceSpeciality);
            }
        }

        public Density GetTargetSpeciality()
        {
            return targetSpeciality;
        }

        public void SetTargetSpeciality(Density value)
        {
            if (targetSpeciality != value)
            {
                RaiseBeforeChange(Orientation.TargetSpeciality);
                targetSpeciality = value;
                RaiseAfterChange(Orientation.TargetSpeciality);
            }
        }

        /// <summary>
        /// The view is a NullFlowLayer, which is the type RaiseAfterChange casts cachedView to. If
        /// one changes, the other must change with it.
        /// </summary>
        protected override Model.ShapeView CreateView()
        {
            return new NullFlowLayer(this);
        }

        /// <summary>
        /// The layer is a FlowLayer, matching the casts in both Raise methods.
        /// </summary>
        protected override Model.ShapePart CreateLayer()
        {
            return new FlowLayer(this);
        }

        /// <summary>
        /// base.Reset runs first. Then every flow field goes back to its declared value, and no
        /// Raise method is called, so the view and layer are not told.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            bidirectional = false;
            inverted = false;
            sourcePrioritized = false;
            targetPrioritized = false;
            sourcePriority = 0;
            targetPriority = 0;
            sourceSpecialized = false;
            targetSpecialized = false;
            sourceSpeciality = Density.None;
            targetSpeciality = Density.None;
        }

        public override void Assign(Model.IShape source)
        {
            base.Assign(source);
            // The cast throws InvalidCastException when source is another kind of shape. The
            // fields are then copied directly, bypassing the setters and their notifications.
            FlowModel model = (FlowModel)source;
            bidirectional = model.bidirectional;
            inverted = model.inverted;
            sourcePrioritized = model.sourcePrioritized;
            targetPrioritized = model.targetPrioritized;
            sourcePriority = model.sourcePriority;
            targetPriority = model.targetPriority;
            sourceSpecialized = model.sourceSpecialized;
            targetSpecialized = model.targetSpecialized;
            sourceSpeciality = model.sourceSpeciality;
            targetSpeciality = model.targetSpeciality;
        }

        /// <summary>
        /// Writes the members that differ from their defaults, each as an element of its own.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            // Base members are written first, then the flow elements in a fixed order. ReadXml
            // matches elements by name, so it does not depend on that order.
            base.WriteXml(writer);
            if (bidirectional != false)
            {
                writer.WriteElementString("flow-bidirectional", XmlConvert.ToString(bidirectional));
            }
            if (inverted != false)
            {
                writer.WriteElementString("flow-inverted", XmlConvert.ToString(inverted));
            }
            if (sourcePrioritized != false)
            {
                writer.WriteElementString("flow-source-prioritized", XmlConvert.ToString(sourcePrioritized));
            }
            if (targetPrioritized != false)
            {
                writer.WriteElementString("flow-target-prioritized", XmlConvert.ToString(targetPrioritized));
            }
            // Example: a sourcePriority of 3 writes a flow-source-priority element with text 3. A
            // value of 0 writes nothing, and reading then leaves the field as it was.
            if (sourcePriority != 0)
            {
                writer.WriteElementString("flow-source-priority", XmlConvert.ToString(sourcePriority));
            }
            if (targetPriority != 0)
            {
                writer.WriteElementString("flow-target-priority", XmlConvert.ToString(targetPriority));
            }
            if (sourceSpecialized != false)
            {
                writer.WriteElementString("flow-source-specialized", XmlConvert.ToString(sourceSpecialized));
            }
            if (targetSpecialized != false)
            {
                writer.WriteElementString("flow-target-specialized", XmlConvert.ToString(targetSpecialized));
            }
            // The Density name written by ToString is what Enum.Parse in ReadXml turns back into
            // the value.
            if (sourceSpeciality != Density.None)
            {
                writer.WriteElementString("flow-source-speciality", sourceSpeciality.ToString());
            }
            if (targetSpeciality != Density.None)
            {
                writer.WriteElementString("flow-target-speciality", targetSpeciality.ToString());
            }
        }

        /// <summary>
        /// Handles one element per call. If the reader is on a known flow element, its text is
        /// parsed into the field, the reader moves past the element, and true is returned. Bad text
        /// throws: FormatException from XmlConvert, or ArgumentException from Enum.Parse for an
        /// unknown name.
        /// </summary>
        public override bool ReadXml(XmlReader reader)
        {
            if (reader.IsStartElement("flow-bidirectional"))
            {
                // ToBoolean accepts true, false, 1 and 0, so text written by XmlConvert.ToString
                // reads back unchanged.
                bidirectional = XmlConvert.ToBoolean(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-inverted"))
            {
                inverted = XmlConvert.ToBoolean(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-source-prioritized"))
            {
                sourcePrioritized = XmlConvert.ToBoolean(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-target-prioritized"))
            {
                targetPrioritized = XmlConvert.ToBoolean(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-source-priority"))
            {
                // Text outside the Int32 range throws OverflowException.
                sourcePriority = XmlConvert.ToInt32(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-target-priority"))
            {
                targetPriority = XmlConvert.ToInt32(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-source-specialized"))
            {
                sourceSpecialized = XmlConvert.ToBoolean(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-target-specialized"))
            {
                targetSpecialized = XmlConvert.ToBoolean(reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-source-speciality"))
            {
                // This Enum.Parse overload is case-sensitive, so the name must match its declared
                // spelling, as ToString writes it.
                sourceSpeciality = (Density)Enum.Parse(typeof(Density), reader.ReadElementString());
                return true;
            }
            if (reader.IsStartElement("flow-target-speciality"))
            {
                targetSpeciality = (Density)Enum.Parse(typeof(Density), reader.ReadElementString());
                return true;
            }
            // Elements that match no flow name go to base.ReadXml, and its result is returned
            // unchanged.
            return base.ReadXml(reader);
        }
    }
}
