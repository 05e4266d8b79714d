using System;
using Microsoft.FSharp.Control;
using App.Axes;
using App.Panels;
using App.Tree;
using Presentation;
using PanelElement = Presentation.ResizableBase;

namespace SfmNodes
{
    /// <summary>
    /// Defines the base type for node editors.
    /// </summary>
    public abstract class SelectableLink : EditableNode, INodeEditor
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="id">the node identifier</param>
        public SelectableLink(string id) : base(id)
        {
        }

        /// <summary>
        /// Creates the state.
        /// </summary>
        protected override NodeState CreateState()
        {
            // Each node owns one LinkBinding, which hooks this editor to the host's activation
            // events as soon as it is built.
            return new LinkBinding(this);
        }

        /// <summary>
        /// Holds the node accepted by the last press check until the release clears it. Null means
        /// there is no pending candidate.
        /// </summary>
        private BoundaryNode nodeOfPressPossible;

        private event EventHandler<EventArgs> NodePress;
        private event EventHandler<EventArgs> NodeSlide;
        private event EventHandler<EventArgs> NodeRelease;

        /// <summary>
        /// The interface events forward to private events, so only this class can raise them while
        /// outside code can still subscribe through INodeEditor.
        /// </summary>
        event EventHandler<EventArgs> INodeEditor.NodePress
        {
            add { this.NodePress += value; }
            remove { this.NodePress -= value; }
        }

        event EventHandler<EventArgs> INodeEditor.NodeSlide
        {
            add { this.NodeSlide += value; }
            remove { this.NodeSlide -= value; }
        }

        event EventHandler<EventArgs> INodeEditor.NodeRelease
        {
            add { this.NodeRelease += value; }
            remove { this.NodeRelease -= value; }
        }

        /// <summary>
        /// With no subscribers the event is null, so raising it does nothing.
        /// </summary>
        private void RaiseNodePress(EventArgs e)
        {
            if (NodePress != null) {
                NodePress(this, e);
            }
        }

        private void RaiseNodeSlide(EventArgs e)
        {
            if (NodeSlide != null) {
                NodeSlide(this, e);
            }
        }

        private void RaiseNodeRelease(EventArgs e)
        {
            if (NodeRelease != null) {
                NodeRelease(this, e);
            }
        }

        /// <summary>
        /// Accepts a press only on a BoundaryNode, and only when that node cannot be dropped, slid
        /// or released as part of a group. The candidate is cleared first, so a rejected check
        /// never leaves an earlier node pending.
        /// </summary>
        bool INodeEditor.IsNodePressPossible(PanelElement source)
        {
            nodeOfPressPossible = null;
            if (source is BoundaryNode) {
                BoundaryNode node = source as BoundaryNode;
                bool q =
                    !this.IsNodeDropPossible(node) && 
                    !this.IsNodeSlidePossible(node) && 
                    !IsNodeGroupReleasePossible(node);
                // Remembers the node only on success, so the release step can act on the same
                // node.
                if (q) {
                    nodeOfPressPossible = node;
                }
                return q;
            } else {
                return false;
            }
        }
        
        /// <summary>
        /// Once the press is taken, the subscribers are told. The candidate stays set, so a later
        /// release drops this node.
        /// </summary>
        void INodeEditor.NodeIsPressed(PanelElement source)
        {
            RaiseNodePress(EventArgs.Empty);
        }

        /// <summary>
        /// The order matters. The node is read before the field is cleared, subscribers see the
        /// release while the candidate is still set, and the drop runs last on the saved reference.
        /// </summary>
        private void RaiseNodeIsReleased()
        {
            BoundaryNode node = this.nodeOfPressPossible;
            RaiseNodeRelease(EventArgs.Empty);
            this.nodeOfPressPossible = null;
            this.DropNode(node);
        }

        /// <summary>
        /// Represents the state of the node.
        /// </summary>
        protected class LinkBinding : ResizableNode.ResizableNodeBounds, IEditorState
        {
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public LinkBinding(SelectableLink editor) : base(editor)
            {
                // Handlers are attached to the host here and nowhere in this class are they
                // detached, so each state built adds another pair.
                this.editor = editor;
                GetHost().Deactivated().AddHandler(
                    new EventHandler(editor.OnDeactivated));
                GetHost().Activated().AddHandler(
                    new EventHandler(editor.OnActivated));
            }

            /// <summary>
            /// Gets the node editor.
            /// </summary>
            public INodeEditor GetObserver()
            {
                // Returns the owning editor as the observer for this state.
                return this.editor;
            }
        
            /// <summary>
            /// Represents the node editor.
            /// </summary>
            protected readonly SelectableLink editor;
        }

        /// <summary>
        /// Represents the decorator of the node.
        /// </summary>
        protected class LinkNotifier : ResizableNode.ResizeHandleDecorator
        {
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="editor">the node editor</param>
            public LinkNotifier(SelectableLink editor) : base(editor)
            {
                this.editor = editor;
            }

            private readonly SelectableLink editor;

            /// <summary>
            /// The base decorator updates first, then the editor syncs to the same synchronizer.
            /// </summary>
            public override void NotifyChange(NodeSynchronizer synchronizer)
            {
                base.NotifyChange(synchronizer);
                editor.SyncSelection(synchronizer);
            }
        }
    }
}
