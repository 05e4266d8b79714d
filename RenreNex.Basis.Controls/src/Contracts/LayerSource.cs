/*
 * Hands out the arc's target, cast to Model.Domain, through GetDomain.
 */
namespace Contracts {
    public class LayerSource : Arcs.ArcBase {
        
        [System.Runtime.CompilerServices.SpecialName]
        public Model.Domain GetDomain() {
            return ((Model.Domain)(this.GetTarget()));
        }
    }
}
