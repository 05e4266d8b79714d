using System;

using App.Selection;
using Collections;
using Diagrams.Styles;
using Modifications;

namespace App.Diagrams.Nodes
{
	/// <summary>
	/// The layers of a graph are made in GraphStyle's order: each of its layer types makes its
	/// node, and the description, which its type holds none of, is the graph's own. The plot plots
	/// the graph's parameters, and each parameter has its y axis at its index.
	/// </summary>
	public partial class GraphNode
	{
		public GraphNode(string name) : base(name)
		{
			foreach (App.Selection.IContainer type in GraphStyle.GetInstance().GetLayerTypes())
			{
				IProjectNode layer = type.GetNode();
				GetLayers().Add(layer != null ? layer : new DescriptionLayer());
			}
			GetPlot().SetSource(GetParameters());
			GetParameters().NodeInserted += OnParameterInserted;
			GetParameters().NodeRemoved += OnParameterRemoved;
			GetParameters().NodesMoved += OnParametersMoved;
		}

		private void OnParameterInserted(object sender, NodeIndexArgs e)
		{
			ISegmentList axes = GetYAxes();
			axes.Insert(Math.Min(e.Index(), axes.Count), axes.Owner.Create());
		}

		private void OnParameterRemoved(object sender, NodeIndexArgs e)
		{
			ISegmentList axes = GetYAxes();
			if (e.Index() < axes.Count)
			{
				axes.RemoveAt(e.Index());
			}
		}

		/// <summary>
		/// Two parameters exchanged: their axes are exchanged too.
		/// </summary>
		private void OnParametersMoved(object sender, NodeMoveArgs e)
		{
			ISegmentList axes = GetYAxes();
			int low = Math.Min(e.First(), e.Second());
			int high = Math.Max(e.First(), e.Second());
			if (high < axes.Count)
			{
				axes.Move(low, high);
				axes.Move(high - 1, low);
			}
		}
	}
}
