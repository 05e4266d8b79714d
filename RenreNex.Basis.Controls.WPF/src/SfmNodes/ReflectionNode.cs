/*
 * Defines a reflection node whose shape, image and descriptive layers sit at fixed positions 0 to
 * 2, and a property sheet for editing it. The sheet pairs this node with the reference node it
 * returns, editing that node's label text as the reference nickname and this node's descriptive
 * layer as the description. Bind subscribes to events from the referenced path, the reference
 * label, this node's rectangle and its descriptive layer, relaying each as PropertySheetChanging
 * or PropertySheetChanged; Unbind removes the same set.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Abstractions;
using App.Layout;
using App.Overlays;
using Captions;
using Flows;
using Model;
using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;
using RectangleEventHandler = Abstractions.RectangleChangedEventHandler;

namespace SfmNodes
{
	/// <summary>
	/// Represents the reflection node.
	/// </summary>
	public class ReflectionNode : ReflectionNodeBase, IPropertySheetProvider
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public ReflectionNode(string nickname) : base(nickname)
		{
		}

		/// <summary>
		/// The shape layer.
		/// </summary>
		public override ShapeElement GetShapeLayer()
		{
			// Positions are fixed: 0 shape, 1 image, 2 descriptive; each cast fails if the layer
			// there has another type.
			return (ShapeElement)GetLayers()[0];
		}

		/// <summary>
		/// The image layer.
		/// </summary>
		public override ImageItem GetImageLayer()
		{
			return (ImageItem)GetLayers()[1];
		}

		/// <summary>
		/// The descriptive layer.
		/// </summary>
		public override DescribedItem GetDescriptiveLayer()
		{
			return (DescribedItem)GetLayers()[2];
		}

		/// <summary>
		/// Gets the property sheet for given model element.
		/// </summary>
		public IPropertySheet GetPropertySheet()
		{
			// A new sheet is built on every call.
			return new NodePropertySheet(this);
		}

		/// <summary>
		/// Represents the local property sheet for the node.
		/// </summary>
		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : ReflectionPropertySheet
		{
			/// <summary>
			/// The reflection node supplies layers and rectangle and description events; the
			/// reference node supplies the path and label events.
			/// </summary>
			private SfmNodeBase reflectionNode;
			private FormulaNodeBase referenceNode;

			/// <summary>
			/// Creates a new property sheet.
			/// </summary>
			/// <param name="reflectionNode">the associated node</param>
			public NodePropertySheet(SfmNodeBase reflectionNode)
			{
				this.reflectionNode = reflectionNode;
				// The reference node is fetched once here and used for the whole life of the
				// sheet.
				referenceNode = reflectionNode.GetReferenceNode();
			}

			/// <summary>
			/// The associated shape layer.
			/// </summary>
			protected override ShapeElement ShapeLayer
			{
				// Shape and image layers come from the reflection node, not the reference node.
				get { return reflectionNode.GetShapeLayer(); }
			}

			/// <summary>
			/// The associated image layer.
			/// </summary>
			protected override ImageItem ImageLayer
			{
				get { return reflectionNode.GetImageLayer(); }
			}

			/// <summary>
			/// The associated descriptive layer.
			/// </summary>
			protected DescribedItem DescriptiveLayer
			{
				get { return reflectionNode.GetDescriptiveLayer(); }
			}

			/// <summary>
			/// Gets or sets the reference nickname.
			/// </summary>
			[PropertyName("Reference Nickname")]
			[Category("SFM Reference")]
			[Description("The reference nickname")]
			[TypeConverter(typeof(TextPropertyConverter))]
			public string ReferenceNickname
			{
				get
				{
					// The nickname is the text of the reference node's label layer, so editing it
					// changes that node's label rather than this one's.
					return referenceNode.GetLabelLayer().GetText();
				}
				set
				{
					referenceNode.GetLabelLayer().SetText(value);
				}
			}

			/// <summary>
			/// Gets or sets the reference description.
			/// </summary>
			[PropertyName("Description")]
			[Category("SFM Reference")]
			[Description("The reference description")]
			[TypeConverter(typeof(TextPropertyConverter))]
			public string Description
			{
				get
				{
					// The description goes to this node's descriptive layer, unlike the nickname.
					return reflectionNode.GetDescriptiveLayer().GetDescription();
				}
				set
				{
					reflectionNode.GetDescriptiveLayer().SetDescription(value);
				}
			}

			/// <summary>
			/// Each before/after pair is wired to one source; the label pair reacts only to the
			/// zero Sizing value, the others to any member.
			/// </summary>
			protected override void Bind()
			{
				base.Bind();
				referenceNode.GetReferencedPath().AddStateChangedHandler(new EventHandler(ReferencedPathChanging));
				referenceNode.GetReferencedPath().AddDataChangedHandler(new EventHandler(ReferencedPathChanged));
				referenceNode.GetLabelLayer().AddRenderedHandler(new FocusHandler(ReferenceLabelChanging));
				referenceNode.GetLabelLayer().AddMeasuredHandler(new FocusHandler(ReferenceLabelChanged));
				reflectionNode.AddValueChanged(new RectangleEventHandler(ReflectionRectangleChanging));
				reflectionNode.AddStateChanged(new RectangleEventHandler(ReflectionRectangleChanged));
				reflectionNode.GetDescriptiveLayer().AddChanging(new ResizeHandler(ReflectionDescriptionChanging));
				reflectionNode.GetDescriptiveLayer().AddChanged(new ResizeHandler(ReflectionDescriptionChanged));
			}

			/// <summary>
			/// Mirrors Bind handler for handler, after base.Unbind.
			/// </summary>
			protected override void Unbind()
			{
				base.Unbind();
				referenceNode.GetReferencedPath().RemoveStateChangedHandler(new EventHandler(ReferencedPathChanging));
				referenceNode.GetReferencedPath().RemoveDataChangedHandler(new EventHandler(ReferencedPathChanged));
				referenceNode.GetLabelLayer().RemoveRenderedHandler(new FocusHandler(ReferenceLabelChanging));
				referenceNode.GetLabelLayer().RemoveMeasuredHandler(new FocusHandler(ReferenceLabelChanged));
				reflectionNode.RemoveValueChanged(new RectangleEventHandler(ReflectionRectangleChanging));
				reflectionNode.RemoveStateChanged(new RectangleEventHandler(ReflectionRectangleChanged));
				reflectionNode.GetDescriptiveLayer().RemoveChanging(new ResizeHandler(ReflectionDescriptionChanging));
				reflectionNode.GetDescriptiveLayer().RemoveChanged(new ResizeHandler(ReflectionDescriptionChanged));
			}

			/// <summary>
			/// Path events forward their own EventArgs; every other relay passes EventArgs.Empty.
			/// </summary>
			private void ReferencedPathChanging(object sender, EventArgs e)
			{
				OnPropertySheetChanging(e);
			}

			private void ReferencedPathChanged(object sender, EventArgs e)
			{
				OnPropertySheetChanged(e);
			}

			private void ReflectionRectangleChanging(RectangleBase node, Options member)
			{
				OnPropertySheetChanging(EventArgs.Empty);
			}

			private void ReflectionRectangleChanged(RectangleBase node, Options member)
			{
				OnPropertySheetChanged(EventArgs.Empty);
			}

			/// <summary>
			/// Description changes are relayed for any Item member.
			/// </summary>
			private void ReflectionDescriptionChanging(DescribedItem layer, Item member)
			{
				OnPropertySheetChanging(EventArgs.Empty);
			}

			private void ReflectionDescriptionChanged(DescribedItem layer, Item member)
			{
				OnPropertySheetChanged(EventArgs.Empty);
			}

			/// <summary>
			/// Other Sizing values are ignored, so only the zero member refreshes the sheet.
			/// </summary>
			private void ReferenceLabelChanging(LabelElement layer, Sizing member)
			{
				if (member == 0)
				{
					OnPropertySheetChanging(EventArgs.Empty);
				}
			}

			private void ReferenceLabelChanged(LabelElement layer, Sizing member)
			{
				if (member == 0)
				{
					OnPropertySheetChanged(EventArgs.Empty);
				}
			}
		}
	}
}
