/*
 * Supplies one shared loader for elements named Chart with type name RenreNex.Graphs.Graph.
 */
namespace App.Charts
{
	/// <summary>
	/// Provides custom load/save operations
	/// of the graph.
	/// </summary>
	public class ChartGraph : a.Loader
	{
		private ChartGraph()
		{
		}

		private static ChartGraph instance = new ChartGraph ();

		public static ChartGraph Instance {
			get {
				return instance;
			}
		}

		public override string TypeName {
			get {
				return "RenreNex.Graphs.Graph";
			}
		}

		public override string ElementName {
			get {
				return "Chart";
			}
		}

		public override a.LoaderPart[] Parts {
			get {
				return parts;
			}
		}

		/// <summary>
		/// Parts returns this same array each time, so changing an entry changes it for every user
		/// of the loader.
		/// </summary>
		private static a.LoaderPart[] parts = new a.LoaderPart[] {
			App.Containers.DescriptiveLayerPart.Instance,
			Switching.ChartPart.Instance
		};
	}
}
