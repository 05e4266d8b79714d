/*
 * Holds a node's ordered parameter list in a nested handler that turns each add, remove and move
 * into a call to an overridable hook on the node. When recording is possible, the hook's own edits
 * are grouped into one undo transaction. Loading from XML replaces the list with the "ref-node"
 * children of a "ref-nodes" element. Shape and label updates are skipped while the node reports
 * that it is loading.
 */
using System;
using System.Collections;
using System.Xml;

using Collections;
using Diagrams.Parameters;
using ShapeRendering;

namespace App.Diagrams.Bases
{
    public abstract partial class ParameterListNode : EditableNodeBase
    {
        /// <summary>
        /// Created once in the constructor and handed out by GetParameters, so every caller sees
        /// the same list object.
        /// </summary>
        private readonly ParameterListHandler parameters;
        private bool parametersChanging;
        private bool parametersChanged;

        protected ParameterListNode(string name) : base(name)
        {
            parameters = new ParameterListHandler(this);
            parametersChanging = false;
            parametersChanged = false;
        }

        public override ChangingSourceBase GetParameters()
        {
            return parameters;
        }

        /// <summary>
        /// The base handling always runs first; UpdateShape is left out while IsLoading is true.
        /// </summary>
        public override void OnShapeChanged(EventArgs e)
        {
            base.OnShapeChanged(e);
            if (!base.IsLoading())
            {
                UpdateShape();
            }
        }

        public override void Refresh(EventArgs e)
        {
            base.Refresh(e);
            if (!base.IsLoading())
            {
                UpdateLabel();
            }
        }

        /// <summary>
        /// Emits one "ref-node" element per entry, in enumeration order, and leaves the content of
        /// each to WriteParameter; an empty list writes nothing.
        /// </summary>
        private static void WriteParameters(XmlWriter writer, ChangingSourceBase parameters)
        {
            foreach (IBindingSource parameter in (IEnumerable)parameters)
            {
                writer.WriteStartElement("ref-node");
                WriteParameter(writer, parameter);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Claims only a "ref-nodes" element and returns true for it; any other element goes to the
        /// base reader.
        /// </summary>
        public override bool ReadXml(XmlReader reader)
        {
            if (reader.IsStartElement("ref-nodes"))
            {
                // The list is cleared even for an empty element, so <ref-nodes/> loads as no
                // parameters.
                parameters.Clear();
                if (!reader.IsEmptyElement)
                {
                    int depth = reader.Depth;
                    // Reads until the reader comes back to the element's own depth (its end tag)
                    // or the input ends; only direct "ref-node" children at depth+1 are passed on,
                    // and deeper nodes are stepped over.
                    while (reader.Read() && reader.Depth > depth)
                    {
                        if (reader.Depth == 1 + depth && reader.IsStartElement("ref-node"))
                        {
                            ReadParameter(reader, parameters);
                        }
                    }
                }
                return true;
            }
            return base.ReadXml(reader);
        }

        /// <summary>
        /// Empty by default; called after the list has handled an addition, with the new entry and
        /// its index.
        /// </summary>
        protected virtual void OnParameterAdded(IBindingSource source, int index)
        {
        }

        protected virtual void OnParameterRemoved(IBindingSource source, int index)
        {
        }

        protected virtual void OnParameterMoved(IBindingSource source, int oldIndex, int newIndex)
        {
        }

        /// <summary>
        /// Sits between the list and the node: each change notification runs the list's own
        /// handling first and then the node's hook.
        /// </summary>
        private class ParameterListHandler : ObservableParameterList
        {
            private readonly ParameterListNode owner;

            public ParameterListHandler(ParameterListNode owner) : base(owner)
            {
                this.owner = owner;
            }

            protected override void OnAdded(IBindingSource source, int index)
            {
                base.OnAdded(source, index);
                // Post-processing is wrapped only when undo is on, a template is set and the list
                // can record; the calls close in reverse order of opening (EndUpdate, Resume,
                // CommitTransaction), so the hook's edits land in one committed transaction.
                if (owner.IsUndoEnabled() && owner.GetTemplate() != null && base.CanRecord())
                {
                    owner.BeginTransaction("Post-processing of adding the parameter", true);
                    owner.Suspend();
                    owner.BeginUpdate();
                    owner.OnParameterAdded(source, index);
                    owner.EndUpdate();
                    owner.Resume();
                    owner.CommitTransaction();
                    return;
                }
                // Without recording the hook still runs, just with no transaction or update
                // bracket.
                owner.OnParameterAdded(source, index);
            }

            protected override void OnRemoved(IBindingSource source, int index)
            {
                base.OnRemoved(source, index);
                if (owner.IsUndoEnabled() && owner.GetTemplate() != null && base.CanRecord())
                {
                    owner.BeginTransaction("Post-processing of removing the parameter", true);
                    owner.Suspend();
                    owner.BeginUpdate();
                    owner.OnParameterRemoved(source, index);
                    owner.EndUpdate();
                    owner.Resume();
                    owner.CommitTransaction();
                    return;
                }
                owner.OnParameterRemoved(source, index);
            }

            protected override void OnMoved(IBindingSource source, int oldIndex, int newIndex)
            {
                base.OnMoved(source, oldIndex, newIndex);
                if (owner.IsUndoEnabled() && owner.GetTemplate() != null && base.CanRecord())
                {
                    owner.BeginTransaction("Post-processing of moving the parameter", true);
                    owner.Suspend();
                    owner.BeginUpdate();
                    owner.OnParameterMoved(source, oldIndex, newIndex);
                    owner.EndUpdate();
                    owner.Resume();
                    owner.CommitTransaction();
                    return;
                }
                owner.OnParameterMoved(source, oldIndex, newIndex);
            }
        }
    }
}
