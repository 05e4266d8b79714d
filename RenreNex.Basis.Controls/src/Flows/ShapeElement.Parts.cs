using System.Xml;

namespace Flows
{
    public partial class ShapeElement
    {
        private RenreNex.Lang.Expr cie;
        private double cif;
        private RenreNex.Lang.Expr cih;
        private double cii;
        private int borderBrush = unchecked((int)0xFF000000);
        private int borderDash;
        private int fillBrush = unchecked((int)0xFFFFFFFF);
        private double fillOpacity = 1.0;

        /// <summary>
        /// Gets or sets the kind of the outline of the shape.
        /// </summary>
        public Model.Margin ShapeType
        {
            get { return GetShape(); }
            set { SetShape(value); }
        }

        /// <summary>
        /// Gets the default expression of the shape.
        /// </summary>
        protected virtual RenreNex.Lang.Expr GetDefaultExpression()
        {
            return null;
        }

        /// <summary>
        /// Gets the default rotation of the shape, in degrees.
        /// </summary>
        protected virtual double GetDefaultRotation()
        {
            return 0.0;
        }

        /// <summary>
        /// Gets the default expression of the label of the shape.
        /// </summary>
        protected virtual RenreNex.Lang.Expr GetDefaultLabelExpression()
        {
            return null;
        }

        /// <summary>
        /// Gets the default orientation of the shape, in degrees.
        /// </summary>
        protected virtual double GetDefaultOrientation()
        {
            return 0.0;
        }

        public RenreNex.Lang.Expr GetExpression()
        {
            return cie;
        }

        public void SetExpression(RenreNex.Lang.Expr value)
        {
            if (!object.Equals(cie, value))
            {
                RaiseBeforeChange(Model.Placement.Expression);
                cie = value;
                RaiseAfterChange(Model.Placement.Expression);
            }
        }

        public double GetRotation()
        {
            return cif;
        }

        public void SetRotation(double value)
        {
            if (cif != value)
            {
                RaiseBeforeChange(Model.Placement.Rotation);
                cif = value;
                RaiseAfterChange(Model.Placement.Rotation);
            }
        }

        public RenreNex.Lang.Expr GetLabelExpression()
        {
            return cih;
        }

        public void SetLabelExpression(RenreNex.Lang.Expr value)
        {
            if (!object.Equals(cih, value))
            {
                RaiseBeforeChange(Model.Placement.LabelExpression);
                cih = value;
                RaiseAfterChange(Model.Placement.LabelExpression);
            }
        }

        public double GetOrientation()
        {
            return cii;
        }

        public void SetOrientation(double value)
        {
            if (cii != value)
            {
                RaiseBeforeChange(Model.Placement.Orientation);
                cii = value;
                RaiseAfterChange(Model.Placement.Orientation);
            }
        }

        /// <summary>
        /// Writes the border, when it differs from the default.
        /// </summary>
        private void B(XmlWriter writer)
        {
            if (bordered != GetDefaultBordered() || borderWidth != GetDefaultBorderWidth())
            {
                writer.WriteStartElement("border");
                writer.WriteElementString("visible", XmlConvert.ToString(bordered));
                writer.WriteElementString("width", XmlConvert.ToString(borderWidth));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the filling, when it differs from the default.
        /// </summary>
        private void b(XmlWriter writer)
        {
            if (filled != GetDefaultFilled())
            {
                writer.WriteStartElement("fill");
                writer.WriteElementString("visible", XmlConvert.ToString(filled));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the border element the reader stands on.
        /// </summary>
        private void B(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (reader.Read() && reader.Depth > depth)
                {
                    if (reader.Depth == 1 + depth && reader.IsStartElement("visible"))
                    {
                        bordered = XmlConvert.ToBoolean(reader.ReadString());
                    }
                    else if (reader.Depth == 1 + depth && reader.IsStartElement("width"))
                    {
                        borderWidth = XmlConvert.ToInt32(reader.ReadString());
                    }
                }
            }
        }

        /// <summary>
        /// Reads the fill element the reader stands on.
        /// </summary>
        private void b(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (reader.Read() && reader.Depth > depth)
                {
                    if (reader.Depth == 1 + depth && reader.IsStartElement("visible"))
                    {
                        filled = XmlConvert.ToBoolean(reader.ReadString());
                    }
                }
            }
        }
        /// <summary>
        /// Changes a member that the view shows but the layer does not record: only the change
        /// handlers are told.
        /// </summary>
        private void ChangeUnrecorded(Model.Placement member, System.Action change)
        {
            if (beforeChangeHandlers != null)
            {
                beforeChangeHandlers(this, member);
            }
            change();
            if (afterChangeHandlers != null)
            {
                afterChangeHandlers(this, member);
            }
        }

        /// <summary>
        /// Gets the color of the border, as ARGB.
        /// </summary>
        public int GetBorderBrush()
        {
            return borderBrush;
        }

        public void SetBorderBrush(int value)
        {
            if (borderBrush != value)
            {
                ChangeUnrecorded(Model.Placement.BorderBrush, () => borderBrush = value);
            }
        }

        /// <summary>
        /// Gets the dash style of the border: 0 for a solid line.
        /// </summary>
        public int GetBorderDash()
        {
            return borderDash;
        }

        public void SetBorderDash(int value)
        {
            if (borderDash != value)
            {
                ChangeUnrecorded(Model.Placement.BorderDash, () => borderDash = value);
            }
        }

        /// <summary>
        /// Gets the color of the filling, as ARGB.
        /// </summary>
        public int GetFillBrush()
        {
            return fillBrush;
        }

        public void SetFillBrush(int value)
        {
            if (fillBrush != value)
            {
                ChangeUnrecorded(Model.Placement.FillBrush, () => fillBrush = value);
            }
        }

        /// <summary>
        /// Gets the opacity of the filling, from 0 to 1.
        /// </summary>
        public double GetFillOpacity()
        {
            return fillOpacity;
        }

        public void SetFillOpacity(double value)
        {
            if (fillOpacity != value)
            {
                ChangeUnrecorded(Model.Placement.FillOpacity, () => fillOpacity = value);
            }
        }
    }
}
