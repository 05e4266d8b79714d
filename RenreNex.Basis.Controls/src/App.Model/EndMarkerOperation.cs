/*
 * Models the end operation, whose only data is a prepend flag. EndSource reports itself ready and
 * complete. Each Create call turns the flag into a new EndMarkerOperation writer, and each
 * CreateFor call turns it into a new EndMarker step, ignoring the node. The writer serializes the
 * flag as an op element and reports the shared static reader as its kind. The writer and the
 * source format the same ToString text.
 */
using App.Bases;
using App.Contracts;
using Microsoft.FSharp.Core;
using System;
using System.Xml;

namespace App.Model
{
    /// <summary>
    /// The end operation, written as an "op" XML element.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class EndMarkerOperation : OperationWriterBase
    {
        public override void Execute(IDocumentNode d, Marker y)
        {
        }

        public override void WriteXml(XmlWriter d)
        {
            d.WriteStartElement("op");
            d.WriteAttributeString("name", OperationName);
            // The element has no text attribute, only the operation name and the prepend flag,
            // written as "true" or "false".
            d.WriteAttributeString("prepend", XmlConvert.ToString(this.prepend));
            d.WriteEndElement();
        }

        public override IOperationReader OperationKind
        {
            get
            {
                return EndMarkerOperation.DefaultReader;
            }
        }

        /// <summary>
        /// Gives "End (prepend)" when the flag is set and "End" otherwise.
        /// </summary>
        public override string ToString()
        {
            bool flag = this.prepend;
            string result;
            if (flag)
            {
                result = "End (prepend)";
            }
            else
            {
                result = "End";
            }
            return result;
        }

        /// <summary>
        /// Every instance reports the same static reader object as its kind.
        /// </summary>
        public static IOperationReader DefaultReader
        {
            get
            {
                return OperationReader;
            }
        }
    }

    /// <summary>
    /// The source of the end operation and its patch step.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class EndSource : OperationSourceBase
    {
        public override bool IsReady
        {
            get
            {
                return true;
            }
        }

        public override bool IsComplete
        {
            get
            {
                return true;
            }
        }

        public override IOperationWriter Create()
        {
            return new EndMarkerOperation(this.prepend);
        }

        public override IPatchStep CreateFor(IDocumentNode d)
        {
            return new EndMarker(this.prepend);
        }

        public bool IsPrepend
        {
            get
            {
                return this.prepend;
            }
        }

        public override string ToString()
        {
            bool flag = this.prepend;
            string result;
            if (flag)
            {
                result = "End (prepend)";
            }
            else
            {
                result = "End";
            }
            return result;
        }
    }
}
