/*
 * A single shared descriptor for chart graph nodes that gives the node type name, its "Chart"
 * category and the two descriptor kinds it registers.
 */
using App.Layout;
using Flows;
using Model;

namespace App.Graphing
{
	public class ChartGraphKind : NodeDescriptor
	{
		private static ChartGraphKind instance = new ChartGraphKind();

		private static IDescribable[] registeredKinds = new IDescribable[]
		{
			PlotDescriptor.Instance,
			DescribedItemFactory.Instance
		};

		private ChartGraphKind()
		{
		}

		public static ChartGraphKind Instance
		{
			get
			{
				return instance;
			}
		}

		public override string GetName()
		{
			return "RenreNex.Graphs.Graph";
		}

		public override string GetCategory()
		{
			return "Chart";
		}

		/// <summary>
		/// Returns the same array on every call, so a change to one of its elements is seen by
		/// every caller.
		/// </summary>
		public override IDescribable[] GetRegisteredKinds()
		{
			return registeredKinds;
		}
	}
}
