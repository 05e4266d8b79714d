/*
 * Gives an auxiliary node typed access to its shape, image and description children, and supplies
 * a property sheet for editing the auxiliary's name and description. The sheet caches the node's
 * NamedNode at construction and uses its LabelLayer3 as the name. Bind subscribes to that label
 * and to the node's rectangle and description events, and Unbind removes handlers built from the
 * same methods; both run after the base. Each notification is reported as a property-sheet
 * changing or changed event, and label events are passed on only for Sizing.A.
 */
namespace Auxiliaries;

using System;
using System.ComponentModel;
using System.Reflection;

using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

using Abstractions;
using App.Layout;
using App.Overlays;
using Captions;
using Flows;
using Model;
using SfmNodes;
using NamedNode = SfmNodes.NamedNode;
using RectangularNodeEventHandler = Abstractions.RectangleChangedEventHandler;

public class AuxiliaryNodeView : LabeledAuxiliaryNode, IPropertySheetProvider
{
    public AuxiliaryNodeView(String name)
        : base(name)
    {
    }

    public override ShapeElement GetShapeLayer()
    {
        // Children are read by fixed position: 0 is the shape, 1 the image and 2 the description.
        // A child of another type makes the cast throw.
        return (ShapeElement)this.Children()[0];
    }

    public override ImageItem GetImageLayer()
    {
        return (ImageItem)this.Children()[1];
    }

    private DescribedItem GetDescriptionLayer()
    {
        return (DescribedItem)this.Children()[2];
    }

    public IPropertySheet GetPropertySheet()
    {
        // Each call builds a new sheet.
        return new AuxiliaryNodeView.NodePropertySheet(this);
    }

    [Obfuscation(Exclude=true, ApplyToMembers=true)]
    protected class NodePropertySheet : AuxiliaryPropertySheet
    {
        private AuxiliaryNode auxiliaryNode;

        /// <summary>
        /// Taken once from the node at construction, so a NamedNode replaced later is not seen by
        /// this sheet's name property or by its Bind and Unbind.
        /// </summary>
        private NamedNode namedNode;

        public NodePropertySheet(AuxiliaryNode auxiliaryNode)
        {
            this.auxiliaryNode = auxiliaryNode;
            namedNode = auxiliaryNode.NamedNode();
        }

        protected override ShapeElement ShapeLayer
        {
            get
            {
                return auxiliaryNode.GetShapeLayer();
            }
        }

        protected override ImageItem ImageLayer
        {
            get
            {
                return auxiliaryNode.GetImageLayer();
            }
        }

        /// <summary>
        /// The name text is read from and written to the cached named node's LabelLayer3 directly.
        /// </summary>
        [Category("SFM Auxiliary")]
        [PropertyName("Auxiliary Name")]
        [Description("The auxiliary name")]
        [TypeConverter(typeof(TextPropertyConverter))]
        public String AuxiliaryName
        {
            get
            {
                return namedNode.LabelLayer3().GetText();
            }

            set
            {
                namedNode.LabelLayer3().SetText(value);
            }
        }

        [Category("SFM Auxiliary")]
        [PropertyName("Description")]
        [Description("The auxiliary description")]
        [TypeConverter(typeof(TextPropertyConverter))]
        public String Description
        {
            get
            {
                // The description goes through the auxiliary node itself, not through its
                // description child.
                return auxiliaryNode.Description();
            }

            set
            {
                auxiliaryNode.SetDescription(value);
            }
        }

        /// <summary>
        /// Base binding runs first. The label handlers attach to the label layer fetched at this
        /// moment, so Unbind must find the same layer to detach them.
        /// </summary>
        protected override void Bind()
        {
            base.Bind();
            LabelElement layer = namedNode.LabelLayer3();
            layer.AddRenderedHandler(
                new FocusHandler(NameLabelLayerChanging));
            layer.AddMeasuredHandler(
                new FocusHandler(NameLabelLayerChanged));
            auxiliaryNode.AddValueChanged(
                new RectangularNodeEventHandler(AuxiliaryRectangleChanging));
            auxiliaryNode.AddStateChanged(
                new RectangularNodeEventHandler(AuxiliaryRectangleChanged));
            auxiliaryNode.AddDescriptionChanging(
                new EventHandler(AuxiliaryDescriptionChanging));
            auxiliaryNode.AddDescriptionChanged(
                new EventHandler(AuxiliaryDescriptionChanged));
        }

        /// <summary>
        /// Mirrors Bind in the same order, removing handlers built from the same methods.
        /// </summary>
        protected override void Unbind()
        {
            base.Unbind();
            LabelElement layer = namedNode.LabelLayer3();
            layer.RemoveRenderedHandler(
                new FocusHandler(NameLabelLayerChanging));
            layer.RemoveMeasuredHandler(
                new FocusHandler(NameLabelLayerChanged));
            auxiliaryNode.RemoveValueChanged(
                new RectangularNodeEventHandler(AuxiliaryRectangleChanging));
            auxiliaryNode.RemoveStateChanged(
                new RectangularNodeEventHandler(AuxiliaryRectangleChanged));
            auxiliaryNode.RemoveDescriptionChanging(
                new EventHandler(AuxiliaryDescriptionChanging));
            auxiliaryNode.RemoveDescriptionChanged(
                new EventHandler(AuxiliaryDescriptionChanged));
        }

        /// <summary>
        /// Label notifications for any member other than Sizing.A are ignored, so only that member
        /// of the name label marks the sheet as changing or changed.
        /// </summary>
        private void NameLabelLayerChanging(LabelElement layer,
            Sizing member)
        {
            if (member == Sizing.A)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }
        }

        private void NameLabelLayerChanged(LabelElement layer,
            Sizing member)
        {
            if (member == Sizing.A)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rectangle and description events are forwarded for every member, without filtering.
        /// </summary>
        private void AuxiliaryRectangleChanging(RectangleBase node,
            Options member)
        {
            OnPropertySheetChanging(EventArgs.Empty);
        }

        private void AuxiliaryRectangleChanged(RectangleBase node,
            Options member)
        {
            OnPropertySheetChanged(EventArgs.Empty);
        }

        private void AuxiliaryDescriptionChanging(Object sender,
            EventArgs e)
        {
            OnPropertySheetChanging(EventArgs.Empty);
        }

        private void AuxiliaryDescriptionChanged(Object sender,
            EventArgs e)
        {
            OnPropertySheetChanged(EventArgs.Empty);
        }
    }
}
