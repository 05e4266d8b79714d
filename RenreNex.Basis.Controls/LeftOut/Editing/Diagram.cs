/*
 * Records editing operations in an edit history, using edits, begin and end markers, and history
 * wrappers. EditBase supplies default edit behaviour. BeginEdit and EndMarker act as factories
 * that turn a marker into a serializable operation (TextEdit, EndEdit) or a runnable edit
 * (PlainEdit, PrependEdit). Markers reach the histories through Record: GroupRecorder holds back
 * nested begin markers before passing them to its base NotifyingEditor, which raises Changing and
 * Changed around the wrapped history. ScopedEditor filters markers against counters of open begins
 * and ends that Undo raises and Redo lowers, and EditCounter keeps two balance counters chosen by
 * the context's LbDepthCounter.
 */
using System;
using System.Xml;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;

using A;
using D;
using f;
using G;
using Editing;
using Graph;

namespace Editing
{
    [Serializable]
    public abstract partial class EditBase : IEdit, IDisposable
    {
        /// <summary>
        /// Pairs with Merge: the base class refuses every merge here and throws
        /// InvalidOperationException there, so a subclass that supports merging has to override
        /// both.
        /// </summary>
        public virtual bool CanMerge(IEdit d)
        {
            return false;
        }

        public virtual IEdit Merge(IEdit d)
        {
            throw new InvalidOperationException();
        }

        public virtual bool IsRoot
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsLocked
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsComposite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Each edit counts as one unit by default; ScopedEditor.Record sends Weight minus one
        /// ScopeBreak messages after an edit's summary, so the default of 1 adds none.
        /// </summary>
        public virtual int Weight
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Only a true argument marks the object disposed; false leaves the flag as it was. Close
        /// and IDisposable.Dispose both pass true, so they have the same effect.
        /// </summary>
        public virtual void SetDisposed(bool disposing)
        {
            if (disposing)
            {
                disposed = true;
            }
        }

        public void Close()
        {
            this.SetDisposed(true);
        }

        #region irp:edit

        /// <summary>
        /// The explicit interface members forward to the virtual members, so overrides in
        /// subclasses such as PlainEdit take effect when the edit is used through IEdit.
        /// </summary>
        void IEdit.Run(IEditContext context, IEditScope scope)
        {
            this.Run(context, scope);
        }

        void IEdit.Revert(IEditContext context, IEditScope scope)
        {
            this.Revert(context, scope);
        }

        bool IEdit.CanMerge(IEdit d)
        {
            return this.CanMerge(d);
        }

        IEdit IEdit.Merge(IEdit d)
        {
            return this.Merge(d);
        }

        bool IEdit.IsRoot
        {
            get
            {
                return this.IsRoot;
            }
        }

        bool IEdit.IsLocked
        {
            get
            {
                return this.IsLocked;
            }
        }

        bool IEdit.IsComposite
        {
            get
            {
                return this.IsComposite;
            }
        }

        int IEdit.Weight
        {
            get
            {
                return this.Weight;
            }
        }

        #endregion irp:edit

        #region irp:disposable

        void IDisposable.Dispose()
        {
            this.SetDisposed(true);
        }

        #endregion irp:disposable
    }
}

namespace Graph
{
    [Serializable]
    public partial class TextEdit : Operation
    {
        /// <summary>
        /// Running this operation does nothing; its state is only written out by WriteXml and shown
        /// by ToString.
        /// </summary>
        public override void Run(Context c, IEditContext d)
        {
        }

        /// <summary>
        /// Writes one self-closing op element; XmlConvert.ToString renders the flag as true or
        /// false regardless of culture.
        /// </summary>
        public override void WriteXml(XmlWriter c)
        {
            c.WriteStartElement("op");
            c.WriteAttributeString("name", _name);
            c.WriteAttributeString("text", _text);
            c.WriteAttributeString("append", XmlConvert.ToString(_append));
            c.WriteEndElement();
        }

        /// <summary>
        /// The static SharedNode returns this same field, so _node is static and every TextEdit
        /// reports one shared node.
        /// </summary>
        public override EditNode Node
        {
            get
            {
                return _node;
            }
        }

        public override string ToString()
        {
            if (_append)
            {
                return _text + " (append)";
            }
            else
            {
                return _text;
            }
        }

        public static EditNode SharedNode
        {
            get
            {
                return _node;
            }
        }
    }

    [Serializable]
    public partial class PlainEdit : EditBase
    {
        /// <summary>
        /// Run and Revert are empty, so applying or reverting a PlainEdit changes nothing; it is
        /// recorded for its name and append flag.
        /// </summary>
        public override void Run(IEditContext b, IEditScope d)
        {
        }

        public override void Revert(IEditContext b, IEditScope d)
        {
        }

        /// <summary>
        /// The append flag doubles as the root flag: an appending edit is a root, any other is not.
        /// </summary>
        public override bool IsRoot
        {
            get
            {
                return _append;
            }
        }

        public override string ToString()
        {
            if (_append)
            {
                return _name + " (append)";
            }
            else
            {
                return _name;
            }
        }
    }

    [Serializable]
    public partial class BeginEdit : Factory
    {
        /// <summary>
        /// Both flags are fixed to true, so ScopedEditor.Record accepts a begin marker when either
        /// no begins or no ends are open.
        /// </summary>
        public override bool IsBegin
        {
            get
            {
                return true;
            }
        }

        public override bool IsOpen
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Both conversions copy the marker's name and append flag, one into a serializable
        /// TextEdit, one into a runnable PlainEdit; ToPlainEdit does not use the context it
        /// receives.
        /// </summary>
        public override EntryTemplate ToTextEdit()
        {
            return new TextEdit(_name, _append);
        }

        public override IEdit ToPlainEdit(Context ps)
        {
            return new PlainEdit(_name, _append);
        }

        public string Label
        {
            get
            {
                return _name;
            }
        }

        public bool Append
        {
            get
            {
                return _append;
            }
        }

        public override string ToString()
        {
            if (_append)
            {
                return _name + " (append)";
            }
            else
            {
                return _name;
            }
        }
    }

    [Serializable]
    public partial class EndEdit : Operation
    {
        public override void Run(Context c, IEditContext d)
        {
        }

        /// <summary>
        /// Same element layout as TextEdit.WriteXml but carrying only the name and the prepend
        /// flag.
        /// </summary>
        public override void WriteXml(XmlWriter c)
        {
            c.WriteStartElement("op");
            c.WriteAttributeString("name", _name);
            c.WriteAttributeString("prepend", XmlConvert.ToString(_prepend));
            c.WriteEndElement();
        }

        /// <summary>
        /// SharedNode returns this same field statically, so all EndEdit instances share one node.
        /// </summary>
        public override EditNode Node
        {
            get
            {
                return _node;
            }
        }

        public override string ToString()
        {
            if (_prepend)
            {
                return "End (prepend)";
            }
            else
            {
                return "End";
            }
        }

        public static EditNode SharedNode
        {
            get
            {
                return _node;
            }
        }
    }

    [Serializable]
    public partial class EndMarker : Factory
    {
        /// <summary>
        /// Reports true for both flags like BeginEdit, so ScopedEditor applies the same
        /// open-counter test to end markers.
        /// </summary>
        public override bool IsBegin
        {
            get
            {
                return true;
            }
        }

        public override bool IsOpen
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Maps the marker onto EndEdit for serialization and PrependEdit for execution, passing
        /// only the prepend flag.
        /// </summary>
        public override EntryTemplate ToTextEdit()
        {
            return new EndEdit(_prepend);
        }

        public override IEdit ToPlainEdit(Context ps)
        {
            return new PrependEdit(_prepend);
        }

        public bool Prepend
        {
            get
            {
                return _prepend;
            }
        }

        public override string ToString()
        {
            if (_prepend)
            {
                return "End (prepend)";
            }
            else
            {
                return "End";
            }
        }
    }

    [Serializable]
    public partial class NotifyingEditor : EditHistory, IChangeNotifier
    {
        /// <summary>
        /// Handlers subscribe through Publish while Record fires the events with Trigger; the
        /// explicit IChangeNotifier members return the same Publish objects.
        /// </summary>
        public IEvent<EditChangeSource, EditChangeArgs> Changed
        {
            get
            {
                return _changed.Publish;
            }
        }

        public IEvent<EditChangeSource, EditChangeArgs> Changing
        {
            get
            {
                return _changing.Publish;
            }
        }

        /// <summary>
        /// The wrapped history is itself the snapshot, so this always returns Some holding
        /// _subject.
        /// </summary>
        public override FSharpOption<EditSnapshot> Snapshot
        {
            get
            {
                return FSharpOption<EditSnapshot>.Some(_subject);
            }
        }

        public override bool CanApply(IEditContext d)
        {
            return _subject.CanApply(d);
        }

        public override bool CanRedo
        {
            get
            {
                return _subject.CanRedo;
            }
        }

        /// <summary>
        /// Undo, Redo, CanApply and CanRedo pass straight to the wrapped history; this class adds
        /// behaviour only around Record.
        /// </summary>
        public override void Undo(IEditContext d)
        {
            _subject.Undo(d);
        }

        public override void Redo(IEditContext d)
        {
            _subject.Redo(d);
        }

        /// <summary>
        /// _states tracks begin nesting depth. Trace: a BeginEdit from depth 0 raises it to 1 and
        /// sets the first flag; the matching EndMarker lowers it to 0 and sets the second; an
        /// ordinary edit at depth 0 sets both flags, inside a group neither.
        /// </summary>
        public override void Record(Decoration p)
        {
            EditChangeArgs args;
            if (p is BeginEdit)
            {
                _states += 1;
                args = new EditChangeArgs(p, _states == 1, false);
            }
            else
            {
                if (p is EndMarker || p is FinalEdit)
                {
                    _states -= 1;
                    args = new EditChangeArgs(p, false, _states == 0);
                }
                else
                {
                    args = new EditChangeArgs(p, _states == 0, _states == 0);
                }
            }
            // The extra increment lasts only while the events fire and the inner history records,
            // so any Record reached during that span sees a depth one higher and is not treated as
            // depth zero.
            _states += 1;
            // Changing fires before the inner Record and Changed after it, so a handler on Changing
            // still sees the history as it was before this edit.
            _changing.Trigger(this, args);
            _subject.Record(p);
            _changed.Trigger(this, args);
            _states -= 1;
        }

        #region irp:notifier

        IEvent<EditChangeSource, EditChangeArgs> IChangeNotifier.Changed
        {
            get
            {
                return _changed.Publish;
            }
        }

        IEvent<EditChangeSource, EditChangeArgs> IChangeNotifier.Changing
        {
            get
            {
                return _changing.Publish;
            }
        }

        #endregion irp:notifier
    }

    [Serializable]
    public partial class EditCounter : EditHistory
    {
        /// <summary>
        /// LbDepthCounter of 1 selects _lbdlevel and any other value selects _level; Increment and
        /// Decrement make the same choice, so calls under one setting touch only one counter.
        /// </summary>
        internal bool IsBalanced(IEditContext d)
        {
            if (d.LbDepthCounter == 1)
            {
                return _lbdlevel.contents == 0;
            }
            else
            {
                return _level.contents == 0;
            }
        }

        internal void Increment(IEditContext d)
        {
            if (d.LbDepthCounter == 1)
            {
                _lbdlevel.contents++;
            }
            else
            {
                _level.contents++;
            }
        }

        internal void Decrement(IEditContext d)
        {
            if (d.LbDepthCounter == 1)
            {
                _lbdlevel.contents--;
            }
            else
            {
                _level.contents--;
            }
        }
    }
}

namespace App.Xml
{
    [Serializable]
    public partial class GroupRecorder : NotifyingEditor
    {
        /// <summary>
        /// _expectedEnds is a stack of open BeginEdit markers; only the outermost begin and its
        /// matching end reach the base. Trace with Begin A, Begin B, then edit X: A is pushed and
        /// recorded, B is only pushed, X replays B, clears the stack and records X.
        /// </summary>
        public override void Record(Decoration p)
        {
            // With an empty stack an EndMarker falls through to the final branch and is recorded
            // directly, which is how the ends after a replay get through.
            if (p is EndMarker pf && _expectedEnds.Count > 0)
            {
                _expectedEnds.RemoveAt(_expectedEnds.Count - 1);
                if (_expectedEnds.Count == 0)
                {
                    base.Record(pf);
                    return;
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (p is BeginEdit ee)
                {
                    _expectedEnds.Add(ee);
                    if (_expectedEnds.Count == 1)
                    {
                        base.Record(ee);
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Starting at 1 skips the outermost begin, which was already recorded when it
                    // was pushed.
                    for (int i = 1; i < _expectedEnds.Count; i++)
                    {
                        base.Record(_expectedEnds[i]);
                    }
                    _expectedEnds.Clear();
                    base.Record(p);
                    return;
                }
            }
        }
    }
}

namespace Graph
{
    [Serializable]
    public partial class ScopedEditor : EditHistory, IGraphElement
    {
        /// <summary>
        /// F# represents None for FSharpOption as null, so this history offers no snapshot.
        /// </summary>
        public override FSharpOption<EditSnapshot> Snapshot
        {
            get
            {
                return null;
            }
        }

        public IGraphElement Inner
        {
            get
            {
                return _subject.Inner;
            }
        }

        /// <summary>
        /// With LbDepthCounter at 1 no ends may be open either; otherwise the inner history's
        /// balance and the absence of open begins are enough.
        /// </summary>
        public override bool CanApply(IEditContext d)
        {
            if (d.LbDepthCounter == 1)
            {
                return _subject.IsBeginBalanced && HasNoOpenBegins() && HasNoOpenEnds();
            }
            else
            {
                return _subject.IsBeginBalanced && HasNoOpenBegins();
            }
        }

        public override bool CanRedo
        {
            get
            {
                return _subject.CanRedo;
            }
        }

        public bool IsBeginBalanced
        {
            get
            {
                return HasNoOpenBegins();
            }
        }

        public bool IsEndReady
        {
            get
            {
                return _subject.IsEndReady;
            }
        }

        /// <summary>
        /// Undo only raises the open counters and Redo only lowers them, touching the end counter
        /// only when LbDepthCounter is 1, so calls under one setting cancel out. Example at depth
        /// 1: Undo takes both counters from 0 to 1, Record then accepts nothing, and Redo returns
        /// both to 0.
        /// </summary>
        public override void Undo(IEditContext d)
        {
            if (d.LbDepthCounter == 1)
            {
                OpenEnd();
                OpenBegin();
            }
            else
            {
                OpenBegin();
            }
        }

        public override void Redo(IEditContext d)
        {
            if (d.LbDepthCounter == 1)
            {
                CloseEnd();
                CloseBegin();
            }
            else
            {
                CloseBegin();
            }
        }

        /// <summary>
        /// Shorthands that use the ambient IEditContext.Current; the explicit IGraphElement members
        /// do the same.
        /// </summary>
        public void UndoCurrent()
        {
            Undo(IEditContext.Current);
        }

        public void RedoCurrent()
        {
            Redo(IEditContext.Current);
        }

        /// <summary>
        /// Markers are ignored unless the inner history is begin-balanced and the marker passes the
        /// open-counter test. Begin, end and root markers become records sent through Submit, which
        /// checks open begins again; any other marker is converted with ToPlainEdit and sent
        /// straight to the inner history.
        /// </summary>
        public override void Record(Decoration d)
        {
            if (_subject.IsBeginBalanced)
            {
                bool accept = (d.IsBegin && HasNoOpenBegins()) || (d.IsOpen && HasNoOpenEnds());
                if (accept)
                {
                    if (d is BeginEdit begin)
                    {
                        Submit(new BeginRecord(begin.Label, begin.Append));
                    }
                    else if (d is EndMarker end)
                    {
                        Submit(new EndRecord(end.Prepend));
                    }
                    else if (d is FinalEdit)
                    {
                        Submit(new RootRecord());
                    }
                    else
                    {
                        EditSummary summary = new EditSummary(d.ToPlainEdit(_context), d.IsBegin, d.IsOpen);
                        _subject.Submit(summary);
                        // Sends Weight minus one ScopeBreak messages: weight 3 runs i = 2 and 3
                        // and sends two, weight 1 sends none.
                        for (int i = 2; i <= summary.Edit.Weight; i++)
                        {
                            _subject.Submit(new ScopeBreak());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Messages are dropped, not queued, while any begin is open.
        /// </summary>
        public void Submit(IEditMessage d)
        {
            if (HasNoOpenBegins())
            {
                _subject.Submit(d);
            }
        }

        #region irp:element

        /// <summary>
        /// These explicit members read the same state as the public ones, so IGraphElement callers
        /// see the same answers.
        /// </summary>
        IGraphElement IGraphElement.Inner
        {
            get
            {
                return _subject.Inner;
            }
        }

        bool IGraphElement.IsBeginBalanced
        {
            get
            {
                return HasNoOpenBegins();
            }
        }

        bool IGraphElement.IsEndReady
        {
            get
            {
                return _subject.IsEndReady;
            }
        }

        bool IGraphElement.CanRedo
        {
            get
            {
                return CanRedo;
            }
        }

        void IGraphElement.Submit(IEditMessage d)
        {
            Submit(d);
        }

        void IGraphElement.UndoCurrent()
        {
            Undo(IEditContext.Current);
        }

        void IGraphElement.RedoCurrent()
        {
            Redo(IEditContext.Current);
        }

        #endregion irp:element

        /// <summary>
        /// The counters have no lower bound: a CloseBegin without a matching OpenBegin leaves the
        /// count at -1, and HasNoOpenBegins reports false until it returns to 0.
        /// </summary>
        internal void OpenBegin()
        {
            _openBegins = 1 + _openBegins;
        }

        internal void OpenEnd()
        {
            _openEnds = 1 + _openEnds;
        }

        internal void CloseBegin()
        {
            _openBegins = _openBegins - 1;
        }

        internal void CloseEnd()
        {
            _openEnds = _openEnds - 1;
        }

        internal bool HasNoOpenBegins()
        {
            return _openBegins == 0;
        }

        internal bool HasNoOpenEnds()
        {
            return _openEnds == 0;
        }
    }
}
