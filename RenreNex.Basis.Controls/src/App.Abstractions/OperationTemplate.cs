using System;
using System.Xml;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Abstractions
{
    /// <summary>
    /// A template of the operation reader that builds the operation
    /// from the value parsed out of the XML data.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract partial class OperationTemplate<T> : IOperationReader
    {
        public abstract string Name();

        /// <summary>
        /// The parser yields a raw value of T, which Build then turns into the operation under the
        /// given name.
        /// </summary>
        public abstract FSharpFunc<XmlReader, ParseResult<T>> CreateParser();

        public abstract IOperationWriter Build(string name, T value);
    }
}
