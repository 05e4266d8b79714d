/*
 * Exposes a node to a property sheet. The node's core slots supply its root plot layer and its
 * descriptive layer, and the sheet reads and writes the description text through the descriptive
 * layer. While bound, the sheet listens to the node's shape changes and to description text
 * changes, and forwards each as a sheet changing or changed notification. Unbind removes the same
 * handlers that Bind added.
 */
using System;
using System.ComponentModel;

using RenreNex.Sheets;

namespace Nodes
{
	public class NodeSheetProvider : NodeBase, 
	RenreNex.Sheets.IPropertySheetProvider
	{
		public NodeSheetProvider (string name) : base (name)
		{
		}

		#region Identification
		
		/// <summary>
		/// Core slot 0 is cast to the root layer and slot 1 to the descriptive layer; any other
		/// object in a slot makes the cast throw InvalidCastException.
		/// </summary>
		public override VariableNodeBase.PlotController RootLayer { get { return (VariableNodeBase.PlotController)Core[0]; }}
		
		public override NamedLinkBase.DescriptiveLayer DescriptiveLayer { get { return (NamedLinkBase.DescriptiveLayer)Core[1]; }}

		#endregion

		#region Property Sheet
		
		public IPropertySheet GetPropertySheet()
		{
			// Each call builds a new sheet around this node, so two sheets on one node each hold
			// their own subscriptions once bound.
			return new NodePropertySheet (this);
		}
		
		#endregion
		
		#region Property Sheet		
		
		/// <summary>
		/// The element property sheet.
		/// </summary>
		[global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : RenreNex.Diagrams.Charts.Sheets.GraphPropertySheet
		{
			private NodeBase node;

			public NodePropertySheet(NodeBase node)
			{
				this.node = node;
			}

			[PropertyName ("Description")]
			[Category ("Graph")]
			[Description ("The graph description")]
			[TypeConverter (typeof(RenreNex.Sheets.TextPropertyConverter))]
			public string Description {
				get {
					return node.DescriptiveLayer.Text;
				}
				set {
					node.DescriptiveLayer.Text = value;
				}
			}

			protected override void Bind ()
			{
				base.Bind ();
				node.AddChanging (GraphRectangleChanging);
				node.AddChanged (GraphRectangleChanged);
				node.DescriptiveLayer.TextChanging += DescriptiveLayerChanging;
				node.DescriptiveLayer.TextChanged += DescriptiveLayerChanged;
			}

			protected override void Unbind ()
			{
				base.Unbind ();
				node.RemoveChanging (GraphRectangleChanging);
				node.RemoveChanged (GraphRectangleChanged);
				node.DescriptiveLayer.TextChanging -= DescriptiveLayerChanging;
				node.DescriptiveLayer.TextChanged -= DescriptiveLayerChanged;
			}

			/// <summary>
			/// These handlers ignore which node or member changed and pass on every change with
			/// empty arguments.
			/// </summary>
			private void GraphRectangleChanging(StockFlow.Labels.ShapeBase node, ShapeParameters.ShapeProperty member) {
				OnPropertySheetChanging (System.EventArgs.Empty);
			}

			private void GraphRectangleChanged(StockFlow.Labels.ShapeBase node, ShapeParameters.ShapeProperty member) {
				OnPropertySheetChanged (System.EventArgs.Empty);
			}

			private void DescriptiveLayerChanging(NamedLinkBase.DescriptiveLayer layer, a.TextMember member) {
				OnPropertySheetChanging (System.EventArgs.Empty);
			}

			private void DescriptiveLayerChanged(NamedLinkBase.DescriptiveLayer layer, a.TextMember member) {
				OnPropertySheetChanged (System.EventArgs.Empty);
			}
		}
		
		#endregion
	}
}
