using System;
using System.Reflection;

using a;
using e;
using Diagrams.Arrows;
using Diagrams.Nodes;
using Diagrams.Styles;

namespace Diagrams.Core
{
	/// <summary>
	/// Represents an arrow node for the connected diagram of feedback loops
	/// for the corresponding model.
	/// </summary>
	public class ArrowDiagramNode : DiagramNode, RenreNex.Sheets.IPropertySheetProvider
	{
		/// <summary>
		/// Gets the descriptor.
		/// </summary>
		public override Descriptor GetDescriptor() { return ArrowDescriptor.Instance; }

		/// <summary>
		/// Gets the default descriptor.
		/// </summary>
		public override Descriptor GetDefaultDescriptor() { return ArrowDescriptor.Instance; }
		
		/// <summary>
		/// Gets the polarity descriptor.
		/// </summary>
		public override Descriptor GetPolarityDescriptor() { return PolarityDescriptor.Instance; }
		
		/// <summary>
		/// Gets the curve layer.
		/// </summary>
		public override Layer GetCurveLayer() { return (Layer) ((ItemWithLayers) this).Layers[0]; }
		
		/// <summary>
		/// Gets the descriptive layer.
		/// </summary>
		public override DescriptionLayer GetDescriptiveLayer() { return (DescriptionLayer) ((ItemWithLayers) this).Layers[1]; }
		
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
		protected class NodePropertySheet : RenreNex.Diagrams.CLD.Sheets.ArrowPropertySheet
		{
			/// <summary>
			/// Initializes an instance of the class.
			/// </summary>
			public NodePropertySheet (DiagramNode node)
			{
				this.node = node;
			}
			
			private DiagramNode node;
			
			/// <summary>
			/// Gets an object name.
			/// </summary>
			public override string GetObjectName()
			{
				// The sheet name always comes from the arrow descriptor, whatever descriptor the
				// node reports.
				return ((Descriptor) ArrowDescriptor.Instance).GetDisplayName();
			}
			
			/// <summary>
			/// Gets the curve layer.
			/// </summary>
			protected override Layer CurveLayer
			{
				// Read through the node on every access, so the sheet follows whichever layer the
				// node holds at that moment.
				get { return node.GetCurveLayer(); }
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
			[System.ComponentModel.Category("Arrow")]
			[System.ComponentModel.Description("The arrow description")]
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
				
				// Both description events are forwarded, so the sheet raises its own changing and
				// changed events around each description edit.
				DescriptiveLayer.DescriptionChanging += DescriptiveLayerChanging;
				DescriptiveLayer.DescriptionChanged += DescriptiveLayerChanged;
			}
			
			/// <summary>
			/// Unbinds the entity sheet from the node.
			/// </summary>
			protected override void Unbind()
			{
				base.Unbind();
				
				// Unsubscribes the same handlers that Bind added; skipping this keeps the layer
				// holding a reference to the sheet.
				DescriptiveLayer.DescriptionChanging -= DescriptiveLayerChanging;
				DescriptiveLayer.DescriptionChanged -= DescriptiveLayerChanged;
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
