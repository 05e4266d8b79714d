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
    /// <summary>The z order value of a value change.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ZOrderValue : PropertyValue
    {
        internal static int InitState;
        internal static IOperationReader Template;
        internal readonly int value;

        public ZOrderValue(string key, int value) : base(key)
        {
            this.value = value;
        }

        static ZOrderValue()
        {
            ChangeRegistry.InitialState = 0;
            _ = ChangeRegistry.InitialState;
        }

        /// <inheritdoc />
        public override void Deserialize(INamedItem GraphComponentCreated)
        {
            // The created item is cast to CompositeGraphElement, so Deserialize throws for any
            // other kind of item.
            ShapeUpdates.Apply((CompositeGraphElement)GraphComponentCreated, new ChangeRegistry.ApplyFirstValue(this));
        }

        /// <inheritdoc />
        public override void WriteValueXml(XmlWriter XmlWriter)
        {
            // Only the bare integer is written, with no enclosing element.
            XmlWriter.WriteValue(XmlConvert.ToString(this.value));
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationReader DefaultValue()
        {
            return Template;
        }

        /// <inheritdoc />
        public static IOperationReader SharedDefaultValue()
        {
            return Template;
        }
    }

    /// <summary>A change of the z order of a node's shape.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ZOrderChange : StepFactoryBase
    {
        internal readonly CompositeGraphElement element;
        internal readonly int A;
        internal readonly int value;

        public ZOrderChange(CompositeGraphElement element, int oldValue, int newValue)
        {
            this.element = element;
            this.A = oldValue;
            this.value = newValue;
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationWriter CreateSource()
        {
            // The writer gets the node key together with the new value.
            return new ZOrderValue(this.element.GetName(), this.value);
        }

        /// <inheritdoc />
        public override IPatchStep CreateSink(IDocumentNode ModelExceptionHandling)
        {
            // The patch step is built from the same node key, with the value before and after.
            return new ValueChangeStep(ModelExceptionHandling, this.element.GetName(), this.A, this.value);
        }
    }

    /// <summary>The rectangle data of a bounds change.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class BoundsValue : PropertyValue
    {
        internal static int InitState;
        internal static IOperationReader Template;
        internal readonly Box value;

        public BoundsValue(string key, Box value) : base(key)
        {
            this.value = value;
        }

        static BoundsValue()
        {
            ChangeRegistry.InitialState = 0;
            _ = ChangeRegistry.InitialState;
        }

        /// <inheritdoc />
        public override void Deserialize(INamedItem GraphComponentCreated)
        {
            // The created item must be a CompositeGraphElement, or the cast throws.
            ShapeUpdates.Apply((CompositeGraphElement)GraphComponentCreated, new ChangeRegistry.ApplyFourthValue(this));
        }

        /// <inheritdoc />
        public override void WriteValueXml(XmlWriter XmlWriter)
        {
            Box ywp = this.value;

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
            return Template;
        }

        /// <inheritdoc />
        public static IOperationReader SharedDefaultValue()
        {
            return Template;
        }
    }

    /// <summary>A change of the widget bounds.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class BoundsChange : StepFactoryBase
    {
        internal readonly CompositeGraphElement element;
        internal readonly Box A;
        internal readonly Box value;

        public BoundsChange(CompositeGraphElement element, Box oldValue, Box newValue)
        {
            this.element = element;
            this.A = oldValue;
            this.value = newValue;
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationWriter CreateSource()
        {
            // The writer gets only the new box, not both boxes.
            return new BoundsValue(this.element.GetName(), this.value);
        }

        /// <inheritdoc />
        public override IPatchStep CreateSink(IDocumentNode ModelExceptionHandling)
        {
            // The patch step is built from the same node key, with the value before and after.
            return new BoundsStep(ModelExceptionHandling, this.element.GetName(), this.A, this.value);
        }
    }

    /// <summary>The point data of a started move.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class MoveStartValue : PropertyValue
    {
        internal static int InitState;
        internal static IOperationReader Template;
        internal readonly Point value;

        public MoveStartValue(string key, Point value) : base(key)
        {
            this.value = value;
        }

        static MoveStartValue()
        {
            ChangeRegistry.InitialState = 0;
            _ = ChangeRegistry.InitialState;
        }

        /// <inheritdoc />
        public override void Deserialize(INamedItem GraphComponentCreated)
        {
            // The created item must be a CompositeGraphElement, or the cast throws.
            ShapeUpdates.Apply((CompositeGraphElement)GraphComponentCreated, new ChangeRegistry.RaiseAndSetDefault(this));
        }

        /// <inheritdoc />
        public override void WriteValueXml(XmlWriter XmlWriter)
        {
            // The point the widget moves to is written inside a "point" element.
            Point ywp = this.value;

            XmlWriter.WriteStartElement("point");

            XmlShapeWriter.WritePointContents(ywp, XmlWriter);

            XmlWriter.WriteEndElement();
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationReader DefaultValue()
        {
            return Template;
        }

        /// <inheritdoc />
        public static IOperationReader SharedDefaultValue()
        {
            return Template;
        }
    }

    /// <summary>The point data of a finished move.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class MoveFinishValue : PropertyValue
    {
        internal static int InitState;
        internal static IOperationReader Template;
        internal readonly Point value;

        public MoveFinishValue(string key, Point value) : base(key)
        {
            this.value = value;
        }

        static MoveFinishValue()
        {
            ChangeRegistry.InitialState = 0;
            _ = ChangeRegistry.InitialState;
        }

        /// <inheritdoc />
        public override void Deserialize(INamedItem GraphComponentCreated)
        {
            // The created item must be a CompositeGraphElement, or the cast throws.
            ShapeUpdates.Apply((CompositeGraphElement)GraphComponentCreated, new ChangeRegistry.RaiseAndSetFlag(this));
        }

        /// <inheritdoc />
        public override void WriteValueXml(XmlWriter XmlWriter)
        {
            // The point the move started from is written inside a "point" element.
            Point ywp = this.value;

            XmlWriter.WriteStartElement("point");

            XmlShapeWriter.WritePointContents(ywp, XmlWriter);

            XmlWriter.WriteEndElement();
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationReader DefaultValue()
        {
            return Template;
        }

        /// <inheritdoc />
        public static IOperationReader SharedDefaultValue()
        {
            return Template;
        }
    }

    /// <summary>A change that starts a move of the widget.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class MoveStartChange : StepFactoryBase
    {
        internal readonly CompositeGraphElement element;
        internal readonly Point A;

        public MoveStartChange(CompositeGraphElement element, Point location)
        {
            this.element = element;
            this.A = location;
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationWriter CreateSource()
        {
            // A move start is stored as the point moved to.
            return new MoveStartValue(this.element.GetName(), this.A);
        }

        /// <inheritdoc />
        public override IPatchStep CreateSink(IDocumentNode ModelExceptionHandling)
        {
            return new MoveStartStep(ModelExceptionHandling, this.element.GetName(), this.A);
        }
    }

    /// <summary>A change that finishes a move of the widget.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class MoveFinishChange : StepFactoryBase
    {
        internal readonly CompositeGraphElement element;
        internal readonly Point A;

        public MoveFinishChange(CompositeGraphElement element, Point location)
        {
            this.element = element;
            this.A = location;
        }

        // [INTERFACE]

        /// <inheritdoc />
        public override IOperationWriter CreateSource()
        {
            // A move finish is stored as the point the move started from.
            return new MoveFinishValue(this.element.GetName(), this.A);
        }

        /// <inheritdoc />
        public override IPatchStep CreateSink(IDocumentNode ModelExceptionHandling)
        {
            return new MoveFinishStep(ModelExceptionHandling, this.element.GetName(), this.A);
        }
    }
}
