/*
 * Declares the change-event plumbing: two serializable handler delegates, the listener interfaces
 * that are called around scopes and batches, and the argument objects the delegates carry.
 * ItemChangedArgs is built with one relation pair and hands back that same reference through
 * Item(). NodeChangedArgs holds a box that stays readable and writable after construction, so a
 * box set by one handler is what the raiser reads back once the handlers return. Each argument
 * class keeps its data in a single field.
 */
using System;

namespace App.Events
{
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public delegate void ItemChangedHandler(object sender, ItemChangedArgs e);

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IScopeListener
    {
        /// <summary>
        /// Enter and Exit are called in pairs around an activatable scope.
        /// </summary>
        void Enter(global::App.Events.IActivatable s);

        void Exit(global::App.Events.IActivatable s);

        void EnterNode(global::App.Bases.GraphNode node);

        void ExitNode(global::App.Bases.GraphNode node);
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IBatchListener
    {
        /// <summary>
        /// Push and Pop bracket one batch entry; Flush hands over the collected relation pair.
        /// </summary>
        void Push(global::App.Events.ChangeItem d);

        void Pop(global::App.Events.ChangeItem d);

        void Flush(global::App.Events.RelationPair s);

        void Collect(global::App.Bases.GraphNode node);
    }

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public delegate void NodeChangedHandler(object sender, NodeChangedArgs e);

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public class ItemChangedArgs : global::System.EventArgs
    {
        /// <summary>
        /// Internal, so code in the same assembly can read or reassign the pair directly without
        /// going through Item().
        /// </summary>
        internal global::App.Events.RelationPair change;

        public ItemChangedArgs(global::App.Events.RelationPair change)
        {
            this.change = change;
        }

        /// <summary>
        /// The relation added or removed.
        /// </summary>
        public global::App.Events.RelationPair Item()
        {
            return this.change;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IActivatable
    {
        void Activate();
    }

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public class NodeChangedArgs : global::System.EventArgs
    {
        internal global::App.Contracts.Box target;

        /// <summary>
        /// Leaves target at the default value of Box until a caller or handler sets Target.
        /// </summary>
        public NodeChangedArgs()
        {
        }

        /// <summary>
        /// A question for the box of a node, with the box to start from; handlers replace it.
        /// </summary>
        public NodeChangedArgs(global::App.Contracts.Box target)
        {
            this.target = target;
        }

        public global::App.Contracts.Box Target
        {
            get { return this.target; }
            // This setter is how handlers replace the box; with several handlers attached, the
            // last one to assign it decides what the raiser sees.
            set { this.target = value; }
        }
    }
}
