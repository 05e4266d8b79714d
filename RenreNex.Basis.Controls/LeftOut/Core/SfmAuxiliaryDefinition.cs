/*
 * Catalog items read their channel, units and restriction from fixed child positions. The
 * SfmAuxiliaryDefinition singleton lists three child definitions: expression, units and
 * restriction slots.
 */
namespace Core {

public abstract class CatalogEntry: ElementBase {

		public CatalogEntry(string name):
			base(name) {
		}

}

public class CatalogItem: CatalogEntry {

		/// <summary>
		/// Child positions are fixed: index 0 must be a ChannelElement and index 1 a UnitsElement,
		/// or the cast throws. Fewer children cause an index error.
		/// </summary>
		public override App.Simulation.ChannelElement GetPrimaryValue() {
			return (App.Simulation.ChannelElement) GetChildren()[0];
		}

		public override App.Simulation.UnitsElement GetSecondaryValue() {
			return (App.Simulation.UnitsElement) GetChildren()[1];
		}

		private App.Simulation.RestrictionElement GetRestriction() {
			return (App.Simulation.RestrictionElement) GetChildren()[2];
		}

}

}

namespace App.Domain {

///<summary>
///It is a model.
///</summary>
///
public partial class SfmAuxiliaryDefinition: global::App.Model.ModelDefinition {

		private SfmAuxiliaryDefinition() {
		}

		///<summary>
		///Gets the name of model.
		///</summary>
		///
		public override string GetNamespaceName() {
			return "RenreNex.SFM.Auxiliary";
		}

		///<summary>
		///Gets the display name of model.
		///</summary>
		///
		public override string GetDisplayName() {
			return "SFM Auxiliary";
		}


			/// <summary>
			/// The static constructor fills instance and definitions before any GetInstance or
			/// GetDefinitions call. Every caller receives the same array of three definitions.
			/// </summary>
			static SfmAuxiliaryDefinition() {
				instance = new SfmAuxiliaryDefinition();
				definitions = new global::App.Model.ChildDefinition[] { global::App.Support.ExpressionSlot.Instance, global::App.Simulation.UnitsSlot.Instance, global::App.Simulation.RestrictionSlot.Instance };
			}

		public override global::App.Model.ChildDefinition[] GetDefinitions() {
			return definitions;
		}
}
}
