/*
 * Factory that pairs an ITextCursor reader with an ITextBody writer. Both are built from a fresh
 * aas.aO() result and aar, and the writer also receives the caller's context and A.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.FSharp.Core;


namespace App.Xml
{
    /// <summary>
    /// A factory for text cursors and their bodies.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class MapFactory : FactoryBase
    {
        /// <inheritdoc />
        public override A.EntryTemplate CreateReader()
        {
            return new ITextCursor(aas.aO(), aar);
        }

        /// <inheritdoc />
        public override A.IEdit CreateWriter(A.Context context)
        {
            // aO() is called again here rather than shared with CreateReader.
            return new ITextBody(
                context,
                aas.aO(),
                A,
                aar);
        }
    }
}
