/*
 * Defines a curved link whose children are a curve shape at position 0 and a described item at
 * position 1, and hands out a property sheet for it. The sheet passes the curve layer to its base
 * sheet and adds one editable description stored on the described child. While bound, it turns
 * that child's changing and changed events into sheet notifications.
 */
using System;
using App.Layout;
using App.Overlays;
using Model;

namespace SfmNodes
{
    /// <summary>
    /// Represents the curved link.
    /// </summary>
    public class CurvedLink : LinkElement, RenreNex.Sheets.IPropertySheetProvider
    {
        public CurvedLink(string id) : base(id)
        {
        }

        /// <summary>
        /// Children are read by position; a child of another type at 0 or 1 fails on the cast, and
        /// a shorter list fails on the index.
        /// </summary>
        public override CurveShape CurveLayer2()
        {
            return (CurveShape)this.Children()[0];
        }

        public override DescribedItem DescriptiveLayer3()
        {
            // LinkMetadata likewise lists its described item factory second.
            return (DescribedItem)this.Children()[1];
        }

        /// <summary>
        /// A new sheet per call; it stores only the node and fetches both layers from it on each
        /// access.
        /// </summary>
        public RenreNex.Sheets.IPropertySheet GetPropertySheet()
        {
            return new NodePropertySheet(this);
        }

        /// <summary>
        /// Represents the link property sheet.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : RenreNex.Diagrams.SFM.Sheets.LinkPropertySheet
        {
            /// <summary>
            /// Typed as LinkNodeBase, so the sheet reaches its layers through the CurveLayer2 and
            /// DescriptiveLayer3 members that this class overrides.
            /// </summary>
            private readonly LinkNodeBase node;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="node">the link node</param>
            public NodePropertySheet(LinkNodeBase node)
            {
                this.node = node;
            }
        
            /// <summary>
            /// Gets the curve layer.
            /// </summary>
            protected override CurveShape CurveLayer
            {
                get { return this.node.CurveLayer2(); }
            }
		
            /// <summary>
            /// Gets the descriptive layer.
            /// </summary>
            protected DescribedItem DescriptiveLayer
            {
                get { return this.node.DescriptiveLayer3(); }
            }

            /// <summary>
            /// Gets or sets the node description.
            /// </summary>
            [RenreNex.Sheets.PropertyName("Description")]
            [System.ComponentModel.Category("SFM Link")]
            [System.ComponentModel.Description("The link description")]
            [System.ComponentModel.TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
            public string Description
            {
                // Get and set both go to the descriptive child at position 1, which is re-fetched
                // each time.
                get { return this.DescriptiveLayer.GetDescription(); }
                set { this.DescriptiveLayer.SetDescription(value); }
            }

            /// <summary>
            /// Binds the node.
            /// </summary>
            protected override void Bind()
            {
                // After the base binding, only the descriptive child is watched here.
                base.Bind();
                this.node.DescriptiveLayer3().AddChanging(
                    new ResizeHandler(
                        this.DescriptiveLayerChanging));
                this.node.DescriptiveLayer3().AddChanged(
                    new ResizeHandler(
                        this.DescriptiveLayerChanged));
            }

            /// <summary>
            /// Unbinds the node.
            /// </summary>
            protected override void Unbind()
            {
                // Detaches the same two handlers after the base unbinding, looking the descriptive
                // child up again.
                base.Unbind();
                this.node.DescriptiveLayer3().RemoveChanging(
                    new ResizeHandler(
                        this.DescriptiveLayerChanging));
                this.node.DescriptiveLayer3().RemoveChanged(
                    new ResizeHandler(
                        this.DescriptiveLayerChanged));
            }

            /// <summary>
            /// Any member change on the descriptive child is reported; the arguments are not
            /// examined.
            /// </summary>
            private void DescriptiveLayerChanging(DescribedItem layer, Item member)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }
        
            private void DescriptiveLayerChanged(DescribedItem layer, Item member)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
