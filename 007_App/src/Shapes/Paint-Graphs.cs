#pragma warning disable 1540



using Microsoft.FSharp.Core;
using System;
using System.Xml;
using App.Contracts;
using App.Events;
using App.Model;
using XmlParsing;

namespace Shapes
{
    /// <summary>The value data of a value change.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ValueData : v
    {
        /// <inheritdoc />
        public override void Deserialize(INamedItem GraphComponentCreated)
        {
            // The created item is cast to CompositeGraphElement, so Deserialize throws for any
            // other kind of item.
            x.A((CompositeGraphElement)GraphComponentCreated, new ChangeRegistry.ApplyFirstValue(this));
        }

        /// <inheritdoc />
        public override void WriteValueXml(XmlWriter XmlWriter)
        {
            // Only the bare integer is written, with no enclosing element.
            XmlWriter.WriteValue(XmlConvert.ToString(this.xj));
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationReader DefaultValue()
        {
            return xk;
        }

        /// <inheritdoc />
        public static IOperationReader SharedDefaultValue()
        {
            return xk;
        }
    }

    /// <summary>A change of the node value.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class fill : w
    {
        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationWriter CreateWriter()
        {
            // The writer gets the node reference from aO() together with the value in xo.
            return new ValueData(this.xp.aO(), this.xo);
        }

        /// <inheritdoc />
        public override IPatchStep CreateStep(IDocumentNode ModelExceptionHandling)
        {
            // The patch step is built from the same node reference and value as the writer.
            return new dk(ModelExceptionHandling, this.xp.aO(), this.A, this.xo);
        }
    }

    /// <summary>The rectangle data of a bounds change.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class strokeWidthChanging : v
    {
        /// <inheritdoc />
        public override void Deserialize(INamedItem GraphComponentCreated)
        {
            // The created item must be a CompositeGraphElement, or the cast throws.
            y.A((CompositeGraphElement)GraphComponentCreated, (FSharpFunc<DrawingElement, Unit>)new ChangeRegistry.ApplyFourthValue(this));
        }

        /// <inheritdoc />
        public override void WriteValueXml(XmlWriter XmlWriter)
        {
            Box ywp = this.ya;

            // The element name "rectangle" is the same one DrawingElement.WriteXml uses for its
            // box.
            XmlWriter.WriteStartElement("rectangle");

            XmlShapeWriter.WriteRectContents(ywp, XmlWriter);

            XmlWriter.WriteEndElement();
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationReader DefaultValue()
        {
            return yb;
        }

        /// <inheritdoc />
        public static IOperationReader SharedDefaultValue()
        {
            return yb;
        }
    }

    /// <summary>A change of the widget bounds.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class strokeDashChanging : w
    {
        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationWriter CreateWriter()
        {
            // The writer gets only the box in yf, not both boxes.
            return new strokeWidthChanging(this.yg.aO(), this.yf);
        }

        /// <inheritdoc />
        public override IPatchStep CreateStep(IDocumentNode ModelExceptionHandling)
            {
                return new strokeWidthChanged(ModelExceptionHandling, this.yg.aO(), A, this.yf);
            }
    }


    /// <summary>The point data of a started move.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class strokeDashChanged : v
    {
        /// <inheritdoc />
        public override void Deserialize(INamedItem GraphComponentCreated)
        {
            // The created item must be a CompositeGraphElement, or the cast throws.
            y.A((CompositeGraphElement)GraphComponentCreated, (FSharpFunc<DrawingElement, Unit>)new ChangeRegistry.RaiseAndSetDefault(this));
        }

        /// <inheritdoc />
        public override void WriteValueXml(XmlWriter XmlWriter)
        {
            // The point recorded when the move started is written inside a "point" element.
            Point ywp = this.yh;

            XmlWriter.WriteStartElement("point");

            XmlShapeWriter.WritePointContents(ywp, XmlWriter);

            XmlWriter.WriteEndElement();
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationReader DefaultValue()
        {
            return yi;
        }

        /// <inheritdoc />
        public static IOperationReader SharedDefaultValue()
        {
            return yi;
        }
    }

    /// <summary>The point data of a finished move.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class fillChanging : v
    {
        /// <inheritdoc />
        public override void Deserialize(INamedItem GraphComponentCreated)
        {
            // The created item must be a CompositeGraphElement, or the cast throws.
            y.A((CompositeGraphElement)GraphComponentCreated, (FSharpFunc<DrawingElement, Unit>)new ChangeRegistry.RaiseAndSetFlag(this));
        }

        /// <inheritdoc />
        public override void WriteValueXml(XmlWriter XmlWriter)
        {
            // The point recorded when the move finished is written inside a "point" element.
            Point ywp = this.yk;

            XmlWriter.WriteStartElement("point");

            XmlShapeWriter.WritePointContents(ywp, XmlWriter);

            XmlWriter.WriteEndElement();
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationReader DefaultValue()
        {
            return yl;
        }

        /// <inheritdoc />
        public static IOperationReader SharedDefaultValue()
        {
            return yl;
        }
    }

    /// <summary>A change that starts a move of the widget.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class MoveStartChange : w
    {
        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationWriter CreateWriter()
        {
            // A move start is stored as its point only.
            return new strokeDashChanged(this.yp.aO(), this.A);
        }

        /// <inheritdoc />
        public override IPatchStep CreateStep(IDocumentNode ModelExceptionHandling)
        {
            return new e(ModelExceptionHandling, this.yp.aO(), A);
        }
    }

    /// <summary>A change that finishes a move of the widget.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class MoveFinishChange : w
    {
        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationWriter CreateWriter()
        {
            // A move finish is stored as its point only.
            return new fillChanging(this.yq.aO(), this.A);
        }

        /// <inheritdoc />
        public override IPatchStep CreateStep(IDocumentNode ModelExceptionHandling)
        {
            return new F(ModelExceptionHandling, this.yq.aO(), A);
        }
    }
}
