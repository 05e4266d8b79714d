using System;
using App.Events;
using Microsoft.FSharp.Core;

namespace App.Abstractions
{
    /// <summary>
    /// What a rule collects to be done once the rules have seen every node: activating it flushes
    /// it.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class GraphNodeBase : IActivatable
    {
        public abstract void Flush();

        void IActivatable.Activate()
        {
            this.Flush();
        }
    }
}
