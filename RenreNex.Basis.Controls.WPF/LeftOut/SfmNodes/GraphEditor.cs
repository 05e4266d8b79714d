/*
 * Editor node whose first two layers are a plot and a described graph, with a property sheet for
 * the graph. Each sheet edits the graph description. Between Bind and Unbind it turns rectangle
 * and graph change events into its own changing and changed notifications.
 */
using System;
using System.ComponentModel;
using System.Reflection;

using RenreNex.Sheets;
using RenreNex.Diagrams.Charts.Sheets;

using Abstractions;
using App.Layout;
using Captions;
using Flows;
using Model;

namespace SfmNodes
{
	public class GraphEditor : EditorBase, IPropertySheetProvider
	{
		public GraphEditor(string name)
			: base(name)
		{
		}

		/// <summary>
		/// The casts throw InvalidCastException unless layer 0 is a Plot and layer 1 is a
		/// DescribedItem.
		/// </summary>
		public override Plot Model
		{
			get
			{
				return (Plot)GetLayers()[0];
			}
		}

		public override DescribedItem Graph
		{
			get
			{
				return (DescribedItem)GetLayers()[1];
			}
		}

		#region IPropertySheetProvider

		/// <summary>
		/// Returns a new sheet on every call.
		/// </summary>
		public IPropertySheet GetPropertySheet()
		{
			return new NodePropertySheet(this);
		}

		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : GraphPropertySheet
		{
			public NodePropertySheet(EditorBase node)
			{
				this.node = node;
			}

			/// <summary>
			/// Reads and writes through node.Graph, so an edit here changes the editor's second
			/// layer directly.
			/// </summary>
			[PropertyName("Description")]
			[Category("Graph")]
			[Description("The graph description")]
			[TypeConverterAttribute(typeof(TextPropertyConverter))]
			public string Description
			{
				get
				{
					return node.Graph.GetDescription();
				}
				set
				{
					node.Graph.SetDescription(value);
				}
			}

			/// <summary>
			/// Unbind removes the same four handlers, so the two calls must come in pairs.
			/// </summary>
			protected override void Bind()
			{
				base.Bind();
				((RectangleBase)node).AddValueChanged(GraphRectangleChanging);
				((RectangleBase)node).AddStateChanged(GraphRectangleChanged);
				node.Graph.AddChanging(DescriptiveLayerChanging);
				node.Graph.AddChanged(DescriptiveLayerChanged);
			}

			protected override void Unbind()
			{
				base.Unbind();
				((RectangleBase)node).RemoveValueChanged(GraphRectangleChanging);
				node.RemoveStateChanged(GraphRectangleChanged);
				node.Graph.RemoveChanging(DescriptiveLayerChanging);
				node.Graph.RemoveChanged(DescriptiveLayerChanged);
			}

			/// <summary>
			/// All four handlers drop their arguments and only relay, so any rectangle or graph
			/// change is reported as a change of the whole sheet.
			/// </summary>
			private void GraphRectangleChanging(RectangleBase node, Options member)
			{
				OnPropertySheetChanging(EventArgs.Empty);
			}

			private void GraphRectangleChanged(RectangleBase node, Options member)
			{
				OnPropertySheetChanged(EventArgs.Empty);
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

		#endregion
	}
}
