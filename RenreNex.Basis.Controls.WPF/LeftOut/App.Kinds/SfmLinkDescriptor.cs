/*
 * Singleton descriptor for the SFM link kind. It lists two item attribute definitions, curve layer
 * then coordinate, built once in the private constructor. GetItemTypes returns that same array on
 * every call.
 */
using Modeling;
using Switching;
using StockFlow.Labels;

namespace App.Kinds {
    public class SfmLinkDescriptor : GraphBase {
		private SfmLinkDescriptor () {
			this.itemTypes = new AttributeDefinition [] {
				CurveLayerKind.Definition,
				CoordinateKind.Definition
			};
		}

		public static SfmLinkDescriptor Instance () {
			return SfmLinkDescriptor.instance;
		}

		/// <summary>
		/// Created during static initialization. The constructor is private, so Instance hands out
		/// only this object.
		/// </summary>
		private static SfmLinkDescriptor instance = new SfmLinkDescriptor ();

		public override string GetFullName () {
			return "RenreNex.SFM.Link";
		}

		public override string GetShortName () {
			return "SFM Link";
		}

		private AttributeDefinition [] itemTypes;

		public override AttributeDefinition [] GetItemTypes () {
			return this.itemTypes;
		}
	}
}
