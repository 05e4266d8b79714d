using System;
using System.Xml;
using App.Bases;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Model
{
    /// <summary>
    /// A new value of a property of an element, written as an op element that names the property
    /// and the node holding the element, with the value as its content. Replaying it gives the
    /// value to the element of the node under that key.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class PropertyValue : OperationWriterBase
    {
        internal readonly string key;

        protected PropertyValue(string key)
        {
            this.key = key;
        }

        public string Key()
        {
            return this.key;
        }

        public abstract void Deserialize(INamedItem item);

        public abstract void WriteValueXml(XmlWriter writer);

        public abstract IOperationReader DefaultValue();

        public override void Execute(IDocumentNode document, Marker marker)
        {
            global::XmlParsing.ElementChecks.InvokeOnElement(marker, this.key, new global::XmlParsing.ChangeRegistry.DeserializeAction(this), document);
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("op");
            writer.WriteAttributeString("name", this.DefaultValue().Name());
            writer.WriteAttributeString("node-guid", this.key);
            this.WriteValueXml(writer);
            writer.WriteEndElement();
        }

        public override IOperationReader OperationKind
        {
            get { return this.DefaultValue(); }
        }
    }

    /// <summary>
    /// A change of a property of an element as the undo register receives it: the value written
    /// for it and the step that undoes and redoes it.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class StepFactoryBase : OperationSourceBase
    {
        public abstract IOperationWriter CreateSource();

        public abstract IPatchStep CreateSink(IDocumentNode document);

        public override bool IsReady
        {
            get { return true; }
        }

        public override bool IsComplete
        {
            get { return false; }
        }

        public override IOperationWriter Create()
        {
            return this.CreateSource();
        }

        public override IPatchStep CreateFor(IDocumentNode document)
        {
            return this.CreateSink(document);
        }
    }
}
