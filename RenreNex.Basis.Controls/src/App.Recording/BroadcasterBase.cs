using System;
using App.Contracts;
using App.Model;
using Microsoft.FSharp.Core;

namespace App.Recording
{
    /// <summary>
    /// A link of the chain that edits pass on their way to the recorder. As a parent node it takes
    /// the edits of a graph: Apply raises an edit, Open and Close bracket a named compound edit,
    /// Execute and Undo open and close a scope in which edits of that marker are not recorded.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class BroadcasterBase : ParentNode
    {
        public abstract FSharpOption<ParentNode> ParentOption { get; }

        public abstract bool Accepts(Marker d);

        public abstract bool IsReady { get; }

        public abstract void Begin(Marker d);

        public abstract void Finish(Marker d);

        public abstract void Raise(IOperationSource d);

        bool ParentNode.CanRun(Marker marker)
        {
            return this.Accepts(marker);
        }

        bool ParentNode.CanClose()
        {
            return this.IsReady;
        }

        void ParentNode.Execute(Marker marker)
        {
            this.Begin(marker);
        }

        void ParentNode.Undo(Marker marker)
        {
            this.Finish(marker);
        }

        FSharpOption<ParentNode> ParentNode.GetHost()
        {
            return this.ParentOption;
        }

        void ParentNode.Apply(IOperationSource operation)
        {
            this.Raise(operation);
        }

        void ParentNode.Open(string name)
        {
            this.Raise(new AppendSource(name, false));
        }

        void ParentNode.Open(string name, bool flag)
        {
            this.Raise(new AppendSource(name, flag));
        }

        void ParentNode.Close()
        {
            this.Raise(new EndSource(false));
        }

        void ParentNode.SetActive(bool active)
        {
            this.Raise(new EndSource(active));
        }

        void ParentNode.Reset()
        {
            this.Raise(new App.Recording.Markers.CloseSource());
        }
    }
}
