using System;
using App.Bases;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Model
{
    /// <summary>
    /// The step recorded for the end of a compound edit; it changes nothing itself.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class EndMarker : PatchStepBase
    {
        internal readonly bool prepend;

        public EndMarker(bool prepend)
        {
            this.prepend = prepend;
        }

        public override void Execute(Marker d, ElementMode y)
        {
        }

        public override void Undo(Marker d, ElementMode y)
        {
        }

        public override bool IsActive
        {
            get { return this.prepend; }
        }

        public override string ToString()
        {
            return this.prepend ? "End (prepend)" : "End";
        }
    }
}
