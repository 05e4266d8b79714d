/*
 * Returns the source's target cast to Model.Domain, so callers need no cast.
 */
namespace Contracts {
    public class ShapeSource : SfmElements.SourceBase {
        
        [System.Runtime.CompilerServices.SpecialName]
        public Model.Domain GetDomain() {
            return ((Model.Domain)(this.GetTarget()));
        }
    }
}
