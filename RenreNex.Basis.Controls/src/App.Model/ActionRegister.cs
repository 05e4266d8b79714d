using System;
using App.Contracts;
using App.Recording;
using Microsoft.FSharp.Core;

namespace App.Model
{
    /// <summary>
    /// The undo register of a graph. The edits that the graph applies pass through the chain of
    /// broadcasters to the recorder; a record can also be given to the recorder directly. The host
    /// is what the register acts for.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class ActionRegister : ParentNode
    {
        internal readonly App.Operations.IOperationTarget host;

        internal readonly ParentNode chain;

        internal readonly IRecorder recorder;

        public ActionRegister(App.Operations.IOperationTarget host, ParentNode chain, IRecorder recorder)
        {
            this.host = host;
            this.chain = chain;
            this.recorder = recorder;
        }

        public App.Operations.IOperationTarget Host
        {
            get { return this.host; }
        }

        public IRecorder Recorder
        {
            get { return this.recorder; }
        }

        /// <summary>
        /// Gives the record to the recorder as it is.
        /// </summary>
        public void ApplyChange(IUndoable change)
        {
            this.recorder.Enqueue(change);
        }

        bool ParentNode.CanRun(Marker marker)
        {
            return this.chain.CanRun(marker);
        }

        bool ParentNode.CanClose()
        {
            return this.chain.CanClose();
        }

        void ParentNode.Execute(Marker marker)
        {
            this.chain.Execute(marker);
        }

        void ParentNode.Undo(Marker marker)
        {
            this.chain.Undo(marker);
        }

        FSharpOption<ParentNode> ParentNode.GetHost()
        {
            return FSharpOption<ParentNode>.Some(this.chain);
        }

        void ParentNode.Apply(IOperationSource operation)
        {
            this.chain.Apply(operation);
        }

        void ParentNode.Open(string name)
        {
            this.chain.Open(name);
        }

        void ParentNode.Open(string name, bool flag)
        {
            this.chain.Open(name, flag);
        }

        void ParentNode.Close()
        {
            this.chain.Close();
        }

        void ParentNode.SetActive(bool active)
        {
            this.chain.SetActive(active);
        }

        void ParentNode.Reset()
        {
            this.chain.Reset();
        }
    }
}
