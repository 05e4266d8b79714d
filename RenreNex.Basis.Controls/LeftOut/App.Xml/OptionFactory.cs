/*
 * Factory that pairs an IControlStyle reader with an IControlLayout writer. Both are built from a
 * fresh abm.aO() result and abl, and the writer also receives the caller's context and A.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.FSharp.Core;


namespace App.Xml
{
    /// <summary>
    /// A factory for control styles and their layouts.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class OptionFactory : FactoryBase
    {
        /// <inheritdoc />
        public override A.EntryTemplate CreateReader()
        {
            return new IControlStyle(abm.aO(), abl);
        }

        /// <inheritdoc />
        public override A.IEdit CreateWriter(A.Context context)
        {
            // aO() is called again here rather than shared with CreateReader.
            return new IControlLayout(
                context,
                abm.aO(),
                A,
                abl);
        }
    }
}
