using System;
using System.Xml;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Bases
{
    /// <summary>
    /// An operation that is written to the document's XML and replayed on a document: Execute
    /// replays it, WriteXml writes it and OperationKind gives the reader that reads it back.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class OperationWriterBase : IOperationWriter
    {
        public abstract void Execute(IDocumentNode document, Marker marker);

        public abstract void WriteXml(XmlWriter writer);

        public abstract IOperationReader OperationKind { get; }

        void IOperationWriter.Apply(IDocumentNode node, Marker marker)
        {
            this.Execute(node, marker);
        }

        void IOperationWriter.WriteXml(XmlWriter writer)
        {
            this.WriteXml(writer);
        }

        IOperationReader IOperationWriter.Reader()
        {
            return this.OperationKind;
        }
    }

    /// <summary>
    /// An edit as the undo register receives it: whether it is recorded while a scope is open, the
    /// operation that is written for it and the step that undoes and redoes it.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class OperationSourceBase : IOperationSource
    {
        /// <summary>
        /// Recorded when no scope is open.
        /// </summary>
        public abstract bool IsReady { get; }

        /// <summary>
        /// Recorded when no default scope is open.
        /// </summary>
        public abstract bool IsComplete { get; }

        public abstract IOperationWriter Create();

        public abstract IPatchStep CreateFor(IDocumentNode document);

        bool IOperationSource.IsReady()
        {
            return this.IsReady;
        }

        bool IOperationSource.IsComplete()
        {
            return this.IsComplete;
        }

        IOperationWriter IOperationSource.Create()
        {
            return this.Create();
        }

        IPatchStep IOperationSource.CreateFor(IDocumentNode node)
        {
            return this.CreateFor(node);
        }
    }
}
