using Modeling;
using Options;

namespace App.Kinds {
    /// <summary>
    /// Describes the model of the stock.
    /// </summary>
    public class StockModelDescriptor : ModelDescriptorBase {

        /// <summary>
        /// Get the instance of this class.
        /// </summary>
        public static StockModelDescriptor Instance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// Get the key that uniquely identifies the model.
        /// </summary>
        public override string Identifier {
            get {
                return "RenreNex.SFM.Stock";
            }
        }

        /// <summary>
        /// Get the title that identifies the model in UI.
        /// </summary>
        public override string DisplayName {
            get {
                return "SFM Stock";
            }
        }

        /// <summary>
        /// Get the related models.
        /// </summary>
        public override IModelDescriptor[] Palette {
            get {
                return palette;
            }
        }

        /// <summary>
        /// Describe the model for the specified mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <returns>No description.</returns>
        public string Describe (StockMode mode) {
            // Always returns null, for every mode.
            return null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StockModelDescriptor" /> class.
        /// </summary>
        public StockModelDescriptor () {
        }

        // Initialize the static data
        static StockModelDescriptor () {
            // The instance and palette are built once when the type is first used; the palette
            // lists the kinds offered alongside the stock.
            instance = new StockModelDescriptor();
            palette = new IModelDescriptor[] {
                StockFlow.Labels.ValueLabelKind.Instance,
                StockFlow.Labels.UnitLabelKind.Instance,
                Switching.SwitchKind.Instance,
                App.Containers.ContainerKind.Instance
            };
        }

        private static StockModelDescriptor instance;
        private static IModelDescriptor[] palette;
    }
}
