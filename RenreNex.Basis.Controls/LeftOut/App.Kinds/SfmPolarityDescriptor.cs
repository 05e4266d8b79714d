/*
 * Singleton descriptor for the SFM link polarity kind. It lists shape layer, polarity label and
 * coordinate definitions in one static array, which GetItemTypes returns itself on each call.
 */
using Modeling;
using Switching;
using App.Containers;
using StockFlow.Labels;

namespace App.Kinds {
    public class SfmPolarityDescriptor : GraphBase {
		private SfmPolarityDescriptor () {
		}

		public static SfmPolarityDescriptor Instance () {
			return SfmPolarityDescriptor.instance;
		}

		private static SfmPolarityDescriptor instance = new SfmPolarityDescriptor ();

		public override string GetFullName () {
			return "RenreNex.SFM.Polarity";
		}

		public override string GetShortName () {
			return "SFM Link Polarity";
		}

		/// <summary>
		/// Held statically here, unlike the link descriptor's array, which is built per instance in
		/// its constructor.
		/// </summary>
		private static AttributeDefinition [] itemTypes = new AttributeDefinition [] {
			ShapeLayerKind.Definition,
			PolarityLabelKind.Definition,
			CoordinateKind.Definition
		};

		public override AttributeDefinition [] GetItemTypes () {
			return SfmPolarityDescriptor.itemTypes;
		}
	}
}
