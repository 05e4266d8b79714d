/*
 * Adds a list of reference nodes to a plot control. The list attaches when children change and a
 * document is present, detaches when children are removed, and is written to XML only when it has
 * entries.
 */
namespace Presentation {
    public abstract partial class ReferencePlotControl : PlotControl {
        protected ReferencePlotControl(string name) : base(name) {
            refNodes = new ReferencePlotControl.RefNodeList(this);
            refNodesInitialized = false;
            refNodesAttached = false;
        }

        /// <summary>
        /// This is skipped while loading, so attachment waits for a later children change.
        /// </summary>
        public override void OnChildrenChanged(System.EventArgs e) {
            base.OnChildrenChanged(e);
            if (!IsLoading()) {
                AttachReferences();
            }
        }

        public override void OnChildrenRemoved(System.EventArgs e) {
            base.OnChildrenRemoved(e);
            if (!IsLoading()) {
                DetachReferences();
            }
        }

        /// <summary>
        /// Initializes the list once per control and attaches only while detached, so repeated
        /// calls do nothing further.
        /// </summary>
        private void AttachReferences() {
            if (GetDocument() != null && !refNodesAttached) {
                if (!refNodesInitialized) {
                    refNodes.Initialize();
                    refNodesInitialized = true;
                }
                refNodes.Attach();
                refNodesAttached = true;
            }
        }

        private void DetachReferences() {
            if (refNodesAttached) {
                refNodes.Detach();
                refNodesAttached = false;
            }
        }

        /// <summary>
        /// An empty list writes no ref-nodes element.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer) {
            base.WriteXml(writer);
            if (refNodes.Count > 0) {
                writer.WriteStartElement("ref-nodes");
                WriteNodes(writer, refNodes);
                writer.WriteEndElement();
            }
        }
        partial class RefNodeList : global::App.Series.InteractivePlot {
            /// <summary>
            /// The list keeps a reference to its owning control.
            /// </summary>
            public RefNodeList(ReferencePlotControl control) : base((control)) {
                owner = control;
            }
        }
    }
}
