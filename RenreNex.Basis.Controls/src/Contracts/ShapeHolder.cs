/*
 * Returns the holder's target cast to Model.Domain; a target of another type throws.
 */
namespace Contracts {
    using RenreNex.Lang;
    
    
    public class ShapeHolder : App.Layout.HolderBase {
        
        [System.Runtime.CompilerServices.SpecialName]
        public Model.Domain GetDomain() {
            return ((Model.Domain)(this.GetTarget()));
        }
    }
}
