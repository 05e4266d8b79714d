namespace App.Domain {

///<summary>
///It is a model.
///</summary>
///
public partial class SfmBoundaryDefinition: global::App.Model.ModelDefinition {

		private SfmBoundaryDefinition() {
		}

		public static SfmBoundaryDefinition GetInstance() {
			return instance;
		}

		///<summary>
		///Gets the name of model.
		///</summary>
		///
		public override string GetNamespaceName() {
			return "RenreNex.SFM.Boundary";
		}

		///<summary>
		///Gets the display name of model.
		///</summary>
		///
		public override string GetDisplayName() {
			return "SFM Boundary";
		}


			/// <summary>
			/// Created once by the static constructor, and GetInstance always returns that
			/// instance. Children follow this order: the source slot first, then the target slot.
			/// </summary>
			static SfmBoundaryDefinition() {
				instance = new SfmBoundaryDefinition();
				definitions = new global::App.Model.ChildDefinition[] { global::App.Support.SourceSlot.Instance, global::App.Support.TargetSlot.Instance };
			}

		public override global::App.Model.ChildDefinition[] GetDefinitions() {
			return definitions;
		}
}
}
