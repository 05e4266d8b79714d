/*
 * Keeps a node list whose attach, detach and move hooks each record an undoable command on a
 * shared recorder before the base hook runs. It also defines the nested command types that replay
 * those edits. Each command keeps the list, the recorder and the event args, and its Redo and Undo
 * call Insert, RemoveAt or MoveItem on the list between recorder.Suspend and recorder.Resume.
 * Clearing is bracketed by a group-open action, recorded before the base clearing hook, and a
 * group-close action, recorded after the base cleared hook. The static factories let code that
 * holds any NodeList and a recorder build the same commands.
 */
using System;

using App.Adapters;
using Core;
using Nodes;
using Wrappers;

namespace EditActions
{
    public class NameList : NodeList
    {
        /// <summary>
        /// The hooks below consult this recorder, and every command this list builds keeps it and
        /// suspends it while replaying an edit.
        /// </summary>
        protected readonly IColumnInfo recorder;

        public NameList(IColumnInfo recorder) : base()
        {
            this.recorder = recorder;
        }

        public NameList(int n, IColumnInfo recorder) : base(n)
        {
            this.recorder = recorder;
        }
        
        /// <summary>
        /// When CanRecord is false, no command is built and only the base hook runs. Otherwise the
        /// command is recorded before the base hook is called.
        /// </summary>
        protected override void OnAttached(IndexedItem args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(CreateAddCommand(this, args));
            }
            base.OnAttached(args);
        }

        /// <summary>
        /// Same pattern as OnAttached, recording a removal command built from the same kind of
        /// indexed args.
        /// </summary>
        protected override void OnDetached(IndexedItem args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(CreateRemoveCommand(this, args));
            }
            base.OnDetached(args);
        }

        /// <summary>
        /// The ranged args carry both the start and the end position of the move, so the command
        /// can replay it in either direction.
        /// </summary>
        protected override void OnMoved(RangedItem args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(CreateMoveCommand(this, args));
            }
            base.OnMoved(args);
        }

        /// <summary>
        /// The group-open action is recorded before the base clearing hook, so anything recorded
        /// while the list clears comes after it.
        /// </summary>
        protected override void OnClearing(EventArgs args)
        {
            if (recorder.CanRecord()) {
                recorder.Record(new GroupOpenAction("Clearing the name list"));
            }
            base.OnClearing(args);
        }

        /// <summary>
        /// The order is reversed here: the base hook runs first and the close action is recorded
        /// last, so the group encloses everything recorded during the clear.
        /// </summary>
        protected override void OnCleared(EventArgs args)
        {
            base.OnCleared(args);
            if (recorder.CanRecord()) {
                recorder.Record(new GroupCloseAction());
            }
        }

        /// <summary>
        /// This overload reads the recorder from the list itself. The overload below takes it as a
        /// parameter so that a plain NodeList can get the same command.
        /// </summary>
        public static IDataSession CreateAddCommand(NameList list,
            IndexedItem args)
        {
            return new AddNameCommand(list, list.recorder, args);
        }

        public static IDataSession CreateAddCommand(NodeList list,
            IColumnInfo recorder,
            IndexedItem args)
        {
            return new AddNameCommand(list, recorder, args);
        }

        /// <summary>
        /// Same split as the add factories: take the list's own recorder, or take one explicitly.
        /// </summary>
        public static IDataSession CreateRemoveCommand(NameList list,
            IndexedItem args)
        {
            return new RemoveNameCommand(list, list.recorder, args);
        }

        public static IDataSession CreateRemoveCommand(NodeList list,
            IColumnInfo recorder,
            IndexedItem args)
        {
            return new RemoveNameCommand(list, recorder, args);
        }

        /// <summary>
        /// Builds a move command from the ranged args, with the recorder taken from the list.
        /// </summary>
        public static IDataSession CreateMoveCommand(NameList list,
            RangedItem args)
        {
            return new MoveNameCommand(list, list.recorder, args);
        }

        public static IDataSession CreateMoveCommand(NodeList list,
            IColumnInfo recorder,
            RangedItem args)
        {
            return new MoveNameCommand(list, recorder, args);
        }

        /// <summary>
        /// item.Node() serves as the index, and the NodeEventArgs view of the same args supplies
        /// the name. For example, index 3 and name N give Insert(3, N) on redo and RemoveAt(3) on
        /// undo.
        /// </summary>
        private class AddNameCommand : EditAction
        {
            private NodeList list;
            private IColumnInfo recorder;
            private IndexedItem item;

            public AddNameCommand(NodeList list,
                IColumnInfo recorder,
                IndexedItem item)
            {
                this.list = list;
                this.recorder = recorder;
                this.item = item;
            }

            public override void Redo()
            {
                base.Redo();
                // The list's own hooks check this same recorder, so they see it suspended while
                // the insert is replayed.
                recorder.Suspend();
                list.Insert(item.Node(), ((NodeEventArgs)item).Node());
                recorder.Resume();
            }

            public override void Undo()
            {
                base.Undo();
                // Trace.Assert, active when TRACE is defined, reports a failure if the slot at the
                // recorded index no longer holds the recorded name. That means the list has
                // drifted from the state in which the command was recorded.
                System.Diagnostics.Trace.Assert(list.GetItem(item.Node()) == ((NodeEventArgs)item).Node(), "list [args.Index] == args.Named");
                recorder.Suspend();
                list.RemoveAt(item.Node());
                recorder.Resume();
            }

            public override string Description {
                get { return "Add a new name to the list"; }
            }

            public override string ToString()
            {
                return "Add new name " + ((NodeEventArgs)item).Node() + " at index " + item.Node();
            }
        }

        /// <summary>
        /// Mirror of AddNameCommand: Redo removes at the recorded index after the same slot check,
        /// and Undo puts the recorded name back at that index.
        /// </summary>
        private class RemoveNameCommand : EditAction
        {
            private NodeList list;
            private IColumnInfo recorder;
            private IndexedItem item;

            public RemoveNameCommand(NodeList list,
                IColumnInfo recorder,
                IndexedItem item)
            {
                this.list = list;
                this.recorder = recorder;
                this.item = item;
            }

            public override void Redo()
            {
                base.Redo();
                System.Diagnostics.Trace.Assert(list.GetItem(item.Node()) == ((NodeEventArgs)item).Node(), "list [args.Index] == args.Named");
                recorder.Suspend();
                list.RemoveAt(item.Node());
                recorder.Resume();
            }

            public override void Undo()
            {
                base.Undo();
                recorder.Suspend();
                list.Insert(item.Node(), ((NodeEventArgs)item).Node());
                recorder.Resume();
            }

            public override string Description {
                get { return "Remove the name from the list"; }
            }

            public override string ToString()
            {
                return "Remove name " + ((NodeEventArgs)item).Node() + " at index " + item.Node();
            }
        }

        /// <summary>
        /// The start index comes from item.Node() and the end index from GetEnd(). Moving name N
        /// from 2 to 5 redoes as MoveItem(2, 5) and undoes as MoveItem(5, 2).
        /// </summary>
        private class MoveNameCommand : EditAction
        {
            private NodeList list;
            private IColumnInfo recorder;
            private RangedItem item;

            public MoveNameCommand(NodeList list,
                IColumnInfo recorder,
                RangedItem item)
            {
                this.list = list;
                this.recorder = recorder;
                this.item = item;
            }

            public override void Redo()
            {
                base.Redo();
                System.Diagnostics.Trace.Assert(list.GetItem(item.Node()) == ((NodeEventArgs)item).Node(), "list [args.OldIndex] == args.Named");
                recorder.Suspend();
                list.MoveItem(item.Node(), item.GetEnd());
                recorder.Resume();
            }

            public override void Undo()
            {
                base.Undo();
                // Before moving back, the name must be at the end index, which is where Redo left
                // it.
                System.Diagnostics.Trace.Assert(list.GetItem(item.GetEnd()) == ((NodeEventArgs)item).Node(), "list [args.NewIndex] == args.Named");
                recorder.Suspend();
                list.MoveItem(item.GetEnd(), item.Node());
                recorder.Resume();
            }

            public override string Description {
                get { return "Move the name within the list"; }
            }

            public override string ToString()
            {
                return "Move name " + ((NodeEventArgs)item).Node() + " from index " + item.Node() + " to " + item.GetEnd();
            }
        }
    }
}
