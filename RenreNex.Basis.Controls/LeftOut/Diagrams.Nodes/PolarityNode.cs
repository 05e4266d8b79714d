using System;
using System.Reflection;

using a;
using b;
using e;
using App.Text;
using Diagrams.Shapes;
using Diagrams.Styles;

namespace Diagrams.Nodes
{
	/// <summary>
	/// Represents an arrow polarity node for the connected diagram of feedback loops
	/// for the corresponding model.
	/// </summary>
	public class PolarityNode : LabeledNodeBase, RenreNex.Sheets.IPropertySheetProvider
	{
		/// <summary>
		/// Gets the descriptor.
		/// </summary>
		public override Descriptor GetDescriptor() { return PolarityDescriptor.Instance; }

		/// <summary>
		/// Gets the default descriptor.
		/// </summary>
		public override Descriptor GetDefaultDescriptor() { return PolarityDescriptor.Instance; }
		
		/// <summary>
		/// Gets the shape layer.
		/// </summary>
		public override ShapeLayer GetShapeLayer() { return (ShapeLayer) ((ItemWithLayers) this).Layers[0]; }
		
		/// <summary>
		/// Gets the label layer.
		/// </summary>
		public override LabelLayer GetLabelLayer() { return (LabelLayer) ((ItemWithLayers) this).Layers[1]; }
		
		/// <summary>
		/// Gets the descriptive layer.
		/// </summary>
		public override DescriptionLayer GetDescriptiveLayer() { return (DescriptionLayer) ((ItemWithLayers) this).Layers[2]; }
		
		#region IPropertySheetProvider Members
		
		/// <summary>
		/// Gets an entity sheet.
		/// </summary>
		public RenreNex.Sheets.IPropertySheet GetPropertySheet()
		{
			// A new sheet is built on each call, so each caller binds its own sheet.
			return new NodePropertySheet (this);
		}
		
		/// <summary>
		/// Represents a node property sheet.
		/// </summary>
		[Obfuscation(Exclude=true, ApplyToMembers=true)]
		protected class NodePropertySheet : RenreNex.Diagrams.CLD.Sheets.PolarityPropertySheet
		{
			/// <summary>
			/// Initializes an instance of the class.
			/// </summary>
			public NodePropertySheet (LabeledNodeBase node)
			{
				this.node = node;
			}
			
			private LabeledNodeBase node;
			
			/// <summary>
			/// Gets an object name.
			/// </summary>
			public override string GetObjectName()
			{
				// The sheet name always comes from the polarity descriptor.
				return ((Descriptor) PolarityDescriptor.Instance).GetDisplayName();
			}
			
			/// <summary>
			/// Gets the shape layer.
			/// </summary>
			protected override ShapeLayer ShapeLayer
			{
				get { return node.GetShapeLayer(); }
			}
			
			/// <summary>
			/// Gets the label layer.
			/// </summary>
			protected override LabelLayer LabelLayer
			{
				get { return node.GetLabelLayer(); }
			}
			
			/// <summary>
			/// Gets the descriptive layer.
			/// </summary>
			protected DescriptionLayer DescriptiveLayer
			{
				get { return node.GetDescriptiveLayer(); }
			}
			
			/// <summary>
			/// Gets or sets the description.
			/// </summary>
			[RenreNex.Sheets.PropertyName("Description")]
			[System.ComponentModel.Category("Label")]
			[System.ComponentModel.Description("The label description")]
			[System.ComponentModel.TypeConverterAttribute(typeof(RenreNex.Sheets.TextPropertyConverter))]
			public string Description
			{
				get { return DescriptiveLayer.Description; }
				set { DescriptiveLayer.Description = value; }
			}
			
			/// <summary>
			/// Binds the entity sheet to the node.
			/// </summary>
			protected override void Bind()
			{
				base.Bind();
				
				((RectangleHost) node).RectangleChanging += PolarityRectangleChanging;
				// Rectangle events are forwarded as sheet changes, so position and size edits
				// refresh the sheet too.
				node.RectangleChanged += PolarityRectangleChanged;
				
				// Description edits are forwarded in the same way as rectangle edits.
				DescriptiveLayer.DescriptionChanging += DescriptiveLayerChanging;
				DescriptiveLayer.DescriptionChanged += DescriptiveLayerChanged;
			}
			
			/// <summary>
			/// Unbinds the entity sheet from the node.
			/// </summary>
			protected override void Unbind()
			{
				base.Unbind();
				
				((RectangleHost) node).RectangleChanging -= PolarityRectangleChanging;
				// Removes exactly the handlers that Bind added, so the node keeps no reference to
				// the sheet after it is unbound.
				node.RectangleChanged -= PolarityRectangleChanged;
				
				DescriptiveLayer.DescriptionChanging -= DescriptiveLayerChanging;
				DescriptiveLayer.DescriptionChanged -= DescriptiveLayerChanged;
			}
			
			/// <summary>
			/// The event arguments are ignored, and every rectangle change is reported as a change
			/// of the whole sheet.
			/// </summary>
			private void PolarityRectangleChanging (RectangleHost node, RectangleChangeMember member)
			{
				OnPropertySheetChanging (EventArgs.Empty);
			}
			
			private void PolarityRectangleChanged (RectangleHost node, RectangleChangeMember member)
			{
				OnPropertySheetChanged (EventArgs.Empty);
			}

			private void DescriptiveLayerChanging (DescriptionLayer layer, ChangeMember member)
			{
				OnPropertySheetChanging (EventArgs.Empty);
			}
			
			private void DescriptiveLayerChanged (DescriptionLayer layer, ChangeMember member)
			{
				OnPropertySheetChanged (EventArgs.Empty);
			}
		}
		
		#endregion
	}
}
