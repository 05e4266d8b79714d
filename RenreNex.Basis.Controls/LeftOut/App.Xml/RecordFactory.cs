/*
 * Builds entries from the shared template name and Style: a fixed default, or an editor bound to a
 * context.
 */
using System;
using Microsoft.FSharp.Core;

namespace App.Xml
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class RecordFactory : FactoryBase
    {
        public override A.EntryTemplate CreateDefault()
        {
            return new ConstantValue(Template.Name(), Style);
        }

        public override A.IEdit Create(A.Context u)
        {
            // Only the editor also receives the Owner.
            return new ITextStyle(u, Template.Name(), this.Owner, Style);
        }
    }
}
