/*
 * Exposes a graph node's layers through a property sheet. GetPropertySheet wraps the node in a
 * NodePropertySheet. Once bound, the sheet passes on the node's rectangle changes and its
 * description layer's changes as its own changing and changed events. Its Description property
 * reads and writes the description layer directly, so the sheet keeps no copy of the text.
 */
namespace NodeSheets
{
	public class GraphNode : global::Nodes.ExperimentNodeBase, global::RenreNex.Sheets.IPropertySheetProvider
	{
		[System.Runtime.CompilerServices.SpecialName]
		public override global::Model.BoundsLayer Bounds() => (global::Model.BoundsLayer)Components()[0];
		[System.Runtime.CompilerServices.SpecialName]
		public override global::Annotations.DescriptionLayer DescriptiveLayer() => (global::Annotations.DescriptionLayer)Components()[1];
		
		public global::RenreNex.Sheets.IPropertySheet GetPropertySheet()
		{
			// A new sheet is built on every call, so callers never share one sheet instance.
			return new global::NodeSheets.GraphNode.NodePropertySheet(this);
		}
		
		[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : global::RenreNex.Diagrams.Charts.Sheets.GraphPropertySheet
		{
			private readonly global::Nodes.ExperimentNodeBase node;
			
			public NodePropertySheet(global::Nodes.ExperimentNodeBase node)
			{
				this.node = node;
			}
			
			[global::RenreNex.Sheets.PropertyName("Description")]
			[global::System.ComponentModel.Category("Graph")]
			[global::System.ComponentModel.Description("The graph description")]
			[global::System.ComponentModel.TypeConverterAttribute(typeof(global::RenreNex.Sheets.TextPropertyConverter))]
			public string Description
			{
				get => node.DescriptiveLayer().Description();
				set => node.DescriptiveLayer().SetDescription(value);
			}
			
			protected override void Bind()
			{
				// Base binding runs first, and each subscription here is paired with a removal in
				// Unbind.
				base.Bind();
				((global::Shapes.IShapeNode)node).AddRectangleChanging(new global::Layout.RectangleChangeHandler(GraphRectangleChanging));
				node.AddRectangleChanged(new global::Layout.RectangleChangeHandler(GraphRectangleChanged));
				node.DescriptiveLayer().AddChanging(new global::Components.LayerChangeHandler(DescriptiveLayerChanging));
				node.DescriptiveLayer().AddChanged(new global::Components.LayerChangeHandler(DescriptiveLayerChanged));
			}
			
			protected override void Unbind()
			{
				base.Unbind();
				((global::Shapes.IShapeNode)node).RemoveRectangleChanging(new global::Layout.RectangleChangeHandler(GraphRectangleChanging));
				node.RemoveRectangleChanged(new global::Layout.RectangleChangeHandler(GraphRectangleChanged));
				node.DescriptiveLayer().RemoveChanging(new global::Components.LayerChangeHandler(DescriptiveLayerChanging));
				node.DescriptiveLayer().RemoveChanged(new global::Components.LayerChangeHandler(DescriptiveLayerChanged));
			}
			
			private void GraphRectangleChanging(global::Shapes.IShapeNode node, global::Layout.RectangleMember member)
			{
				// Each source notification maps one to one: changing events are raised before the
				// change and changed events after it.
				OnPropertySheetChanging(System.EventArgs.Empty);
			}
			
			private void GraphRectangleChanged(global::Shapes.IShapeNode node, global::Layout.RectangleMember member)
			{
				OnPropertySheetChanged(System.EventArgs.Empty);
			}
			
			private void DescriptiveLayerChanging(global::Annotations.DescriptionLayer layer, global::Components.LayerMember member)
			{
				OnPropertySheetChanging(System.EventArgs.Empty);
			}
			
			private void DescriptiveLayerChanged(global::Annotations.DescriptionLayer layer, global::Components.LayerMember member)
			{
				OnPropertySheetChanged(System.EventArgs.Empty);
			}
		}
	}
}
