/*
 * Factory that pairs an ITextRange reader with an ITextSpan writer. Both are built from a fresh
 * aaq.aO() result and aap, and the writer also receives the caller's context and A.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.FSharp.Core;


namespace App.Xml
{
    /// <summary>
    /// A factory for text ranges and their spans.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class SequenceFactory : FactoryBase
    {
        /// <inheritdoc />
        public override A.EntryTemplate CreateReader()
        {
            return new ITextRange(aaq.aO(), aap);
        }

        /// <inheritdoc />
        public override A.IEdit CreateWriter(A.Context context)
        {
            // aO() is called again here rather than shared with CreateReader.
            return new ITextSpan(
                context,
                aaq.aO(),
                A,
                aap);
        }
    }
}
