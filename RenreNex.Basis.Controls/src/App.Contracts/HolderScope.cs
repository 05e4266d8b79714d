using System;
using App.Model;

namespace App.Contracts
{
    /// <summary>
    /// While it lives, the edits of the graph that an element holds are not recorded.
    /// </summary>
    [Serializable]
    public sealed class HolderScope : IDisposable
    {
        internal readonly GraphElementHolder holder;

        internal bool disposed;

        private HolderScope(GraphElementHolder holder)
        {
            this.holder = holder;
            holder.Execute(Marker.Default);
        }

        public static IDisposable Create(GraphElementHolder holder)
        {
            return new HolderScope(holder);
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                this.holder.Undo(Marker.Default);
            }
        }
    }
}
