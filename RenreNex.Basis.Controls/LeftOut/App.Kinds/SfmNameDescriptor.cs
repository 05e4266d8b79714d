/*
 * Singleton descriptor for the SFM name kind. Its item types, shape layer then name label, sit in
 * one static array. GetItemTypes returns that array itself, not a copy.
 */
using Modeling;
using App.Containers;
using StockFlow.Labels;

namespace App.Kinds {
    public class SfmNameDescriptor : GraphBase {
		private SfmNameDescriptor () {
		}

		public static SfmNameDescriptor Instance () {
			return SfmNameDescriptor.instance;
		}

		/// <summary>
		/// Created at static initialization. The constructor is private, so Instance returns only
		/// this object.
		/// </summary>
		private static SfmNameDescriptor instance = new SfmNameDescriptor ();

		public override string GetFullName () {
			return "RenreNex.SFM.Name";
		}

		public override string GetShortName () {
			return "SFM Name";
		}

		private static AttributeDefinition [] itemTypes = new AttributeDefinition [] {
			ShapeLayerKind.Definition,
			NameLabelKind.Definition
		};

		public override AttributeDefinition [] GetItemTypes () {
			return SfmNameDescriptor.itemTypes;
		}
	}
}
