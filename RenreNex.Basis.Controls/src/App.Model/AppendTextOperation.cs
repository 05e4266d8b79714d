/*
 * Models a text-adding operation in three roles that share one pair of values: a text and an
 * append flag. AppendSource reports itself ready and complete. Each Create call makes a new
 * AppendTextOperation writer from the pair, and each CreateFor call makes a new AppendMarker patch
 * step, ignoring the node it is given. The writer serializes the pair as an op element and reports
 * the shared static reader as its kind. All three classes format the same ToString text.
 */
using App.Bases;
using App.Contracts;
using Microsoft.FSharp.Core;
using System;
using System.Xml;

namespace App.Model
{
    /// <summary>
    /// The operation that adds a text, written as an "op" XML element.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class AppendTextOperation : OperationWriterBase
    {
        public override void Execute(IDocumentNode d, Marker y)
        {
        }

        public override void WriteXml(XmlWriter d)
        {
            d.WriteStartElement("op");
            d.WriteAttributeString("name", OperationName);
            d.WriteAttributeString("text", this.text);
            // XmlConvert writes the flag as lowercase "true" or "false", the form
            // XmlConvert.ToBoolean accepts when the element is read back.
            d.WriteAttributeString("append", XmlConvert.ToString(this.append));
            d.WriteEndElement();
        }

        public override IOperationReader OperationKind
        {
            get
            {
                return AppendTextOperation.DefaultReader;
            }
        }

        /// <summary>
        /// Example: text "abc" with append set gives "abc (append)"; without the flag it gives
        /// "abc".
        /// </summary>
        public override string ToString()
        {
            string str = this.text;
            bool flag = this.append;
            if (flag)
            {
                str = str + " (append)";
            }
            return str;
        }

        /// <summary>
        /// Returns the static OperationReader, so every instance reports the same reader object as
        /// its kind.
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
    /// The patch step created for an added text.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class AppendMarker : PatchStepBase
    {
        public override void Execute(Marker d, ElementMode y)
        {
        }

        public override void Undo(Marker d, ElementMode y)
        {
        }

        /// <summary>
        /// The step is active only when the append flag is set. The other step properties keep the
        /// PatchStepBase defaults, so Weight is 1 and the step never combines.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return this.append;
            }
        }

        public override string ToString()
        {
            string str = this.text;
            bool flag = this.append;
            if (flag)
            {
                str = str + " (append)";
            }
            return str;
        }
    }

    /// <summary>
    /// The source of the operation and the patch step that add a text.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class AppendSource : OperationSourceBase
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
            return new AppendTextOperation(this.text, this.append);
        }

        /// <summary>
        /// The node argument is unused; the step depends only on the text and the flag.
        /// </summary>
        public override IPatchStep CreateFor(IDocumentNode d)
        {
            return new AppendMarker(this.text, this.append);
        }

        public string Text
        {
            get
            {
                return this.text;
            }
        }

        public bool IsAppend
        {
            get
            {
                return this.append;
            }
        }

        public override string ToString()
        {
            string str = this.text;
            bool flag = this.append;
            if (flag)
            {
                str = str + " (append)";
            }
            return str;
        }
    }
}
