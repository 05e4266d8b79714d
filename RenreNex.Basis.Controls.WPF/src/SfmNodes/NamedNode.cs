/*
 * Defines a name node with a shape element at position 0 and a label at position 1, in the same
 * order as the layer kinds listed by NameMetadata. Its property sheet hands both layers to the
 * base name sheet and, while bound, reports the node's rectangle value and state changes as sheet
 * changing and changed notifications.
 */
using System;
using Abstractions;
using Captions;
using Flows;
using Model;

namespace SfmNodes
{
    /// <summary>
    /// Represents the name node.
    /// </summary>
    public class NamedNode : NamedShapeNode, RenreNex.Sheets.IPropertySheetProvider
    {
        public NamedNode(string name) : base(name)
        {
        }

        public override ShapeElement ShapeLayer4()
        {
            // Elements are read by position; a shorter list or a different type at that position
            // makes the access fail.
            return (ShapeElement)this.GetElements()[0];
        }

        public override LabelElement LabelLayer3()
        {
            // The valve sheet reads and writes its valve name through this label on the valve's
            // name node.
            return (LabelElement)this.GetElements()[1];
        }

        public RenreNex.Sheets.IPropertySheet GetPropertySheet()
        {
            // A new sheet per call that fetches the layers from the node on each access.
            return new NodePropertySheet(this);
        }

        /// <summary>
        /// Represents the name property sheet.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : RenreNex.Diagrams.SFM.Sheets.NamePropertySheet
        {
            /// <summary>
            /// Typed as NamedShapeNode, so the sheet goes through the overridable ShapeLayer4 and
            /// LabelLayer3 members.
            /// </summary>
            private readonly NamedShapeNode node;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="node">the node</param>
            public NodePropertySheet(NamedShapeNode node)
            {
                this.node = node;
            }
        
            /// <summary>
            /// Gets the shape layer.
            /// </summary>
            protected override ShapeElement ShapeLayer
            {
                get { return this.node.ShapeLayer4(); }
            }
		
            /// <summary>
            /// Gets the label layer.
            /// </summary>
            protected override LabelElement LabelLayer
            {
                get { return this.node.LabelLayer3(); }
            }

            /// <summary>
            /// Binds the node.
            /// </summary>
            protected override void Bind()
            {
                base.Bind();
                // Subscribed directly on the node without a cast, using
                // RectangleChangedEventHandler. Value changes drive the changing notification and
                // state changes drive the changed notification.
                node.AddValueChanged(
                        new RectangleChangedEventHandler(
                            this.NameRectangleChanging));
                node.AddStateChanged(
                        new RectangleChangedEventHandler(
                            this.NameRectangleChanged));
            }

            /// <summary>
            /// Unbinds the node.
            /// </summary>
            protected override void Unbind()
            {
                base.Unbind();
                // Detaches the two handlers added in Bind, after the base unbinding.
                node.RemoveValueChanged(
                        new RectangleChangedEventHandler(
                            this.NameRectangleChanging));
                node.RemoveStateChanged(
                        new RectangleChangedEventHandler(
                            this.NameRectangleChanged));
            }
        
            /// <summary>
            /// Every rectangle change is forwarded; the node and member arguments are ignored.
            /// </summary>
            private void NameRectangleChanging(RectangleBase node, Options member)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }
        
            private void NameRectangleChanged(RectangleBase node, Options member)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
