using App.Arrows;
using StockFlow.Labels;

namespace StockFlow.Connectors {
    /// <summary>
    /// Represents a connector of the flows.
    /// </summary>
    public abstract partial class FlowConnectorBase : LabeledShapeBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowConnectorBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public FlowConnectorBase (string key) : base(key) {
        }

        protected override ShapeView CreateModel () {
            return new FlowConnectorView(this);
        }

        private void SyncSource () {
            BeginUpdate();
            // Equal to the last source clears the modified flag; a different one sets it. The work
            // is bracketed by BeginUpdate and EndUpdate so IsUpdating reports true meanwhile.
            if (lastSource == GetSource()) {
                ClearModified();
            } else {
                SetModified();
            }
            EndUpdate();
        }

        private void SyncTarget () {
            BeginUpdate();
            if (lastTarget == GetTarget()) {
                ClearModified();
            } else {
                SetModified();
            }
            EndUpdate();
        }

        protected void BeginUpdate () {
            // Updates nest by depth; every BeginUpdate must be paired with an EndUpdate, or
            // IsUpdating stays true.
            updateDepth++;
        }

        protected void EndUpdate () {
            updateDepth--;
        }

        protected bool IsUpdating () {
            return updateDepth != 0;
        }

        protected bool HasChanges () {
            return hasChanges;
        }

        /// <summary>
        /// Represents the view of the connector.
        /// </summary>
        protected class FlowConnectorView : LabeledShapeBase.LabeledShapeView {

            public FlowConnectorView (FlowConnectorBase connector) : base(connector) {
                this.connector = connector;
            }

            private FlowConnectorBase connector;
        }

        /// <summary>
        /// The depth of the nested updates.
        /// </summary>
        private int updateDepth;
    }
}
