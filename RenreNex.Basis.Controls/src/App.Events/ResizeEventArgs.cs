using System;

namespace App.Events
{
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public delegate void ResizeEventHandler(object sender, ResizeEventArgs e);

    /// <summary>
    /// The number of nodes of a graph before and after a change.
    /// </summary>
    [Serializable]
    public class ResizeEventArgs : EventArgs
    {
        internal readonly int oldCount;

        internal readonly int newCount;

        public ResizeEventArgs(int oldCount, int newCount)
        {
            this.oldCount = oldCount;
            this.newCount = newCount;
        }
    }
}
