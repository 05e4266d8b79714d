/*
 * Defines the arrow node, whose descriptor is the shared ArrowStyle instance; that descriptor
 * lists a curve factory, then a described item factory, matching element positions 0 and 1 read by
 * the layer accessors. Its property sheet keeps its own reference to the node, adds a Description
 * property and, while bound, relays the descriptive layer's changing and changed events as sheet
 * notifications.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using App.Layout;
using Model;
using RenreNex.Diagrams;
using RenreNex.Diagrams.CLD;
using RenreNex.Diagrams.CLD.Sheets;
using RenreNex.Sheets;

namespace App.Overlays
{
    public class ArrowNode : NamedNode, IPropertySheetProvider
    {
        public ArrowNode(string name) : base(name)
        {
        }

        public override NodeDescriptor GetDescriptor()
        {
            // All arrow nodes share one descriptor object, created in ArrowStyle's static
            // constructor.
            return App.Graphing.ArrowStyle.Instance;
        }

        public override CurveShape GetCurveLayer()
        {
            // The cast throws if the element at this position is not of the expected type.
            return (CurveShape)this.GetElements()[0];
        }

        public override DescribedItem GetDescriptiveLayer()
        {
            return (DescribedItem)this.GetElements()[1];
        }

        public IPropertySheet GetPropertySheet()
        {
            return new NodePropertySheet(this);
        }

        // CLD Arrow

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : ArrowPropertySheet
        {
            private readonly NamedNode node;

            public NodePropertySheet(NamedNode node)
            {
                this.node = node;
            }

            protected override CurveShape CurveLayer => this.node.GetCurveLayer();
            /// <summary>
            /// The layer is looked up through the node on each access rather than stored, so the
            /// sheet follows the node's current elements.
            /// </summary>
            protected DescribedItem DescriptiveLayer => this.node.GetDescriptiveLayer();

            [PropertyName("Description")]
            [Category("Arrow")]
            [Description("The arrow description")]
            [TypeConverter(typeof(TextPropertyConverter))]
            public string Description
            {
                get { return DescriptiveLayer.GetDescription(); }
                set { DescriptiveLayer.SetDescription(value); }
            }

            protected override void Bind()
            {
                base.Bind();
                // Only the descriptive layer is hooked here; unlike the text and polarity sheets,
                // no rectangle events are relayed.
                this.DescriptiveLayer.AddChanging(DescriptiveLayerChanging);
                this.DescriptiveLayer.AddChanged(DescriptiveLayerChanged);
            }

            protected override void Unbind()
            {
                base.Unbind();
                // The same handlers are removed after the base unbinds, so no subscription
                // outlives the binding.
                this.DescriptiveLayer.RemoveChanging(DescriptiveLayerChanging);
                this.DescriptiveLayer.RemoveChanged(DescriptiveLayerChanged);
            }

            private void DescriptiveLayerChanging(DescribedItem layer, Item member)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void DescriptiveLayerChanged(DescribedItem layer, Item member)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
