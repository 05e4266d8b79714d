/*
 * Takes a PolygonFigure into the LayerObserver base and offers RecordOldValue and RecordNewValue
 * for a Model.Pivot, both of which do nothing.
 */
namespace Flows {
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using RenreNex.Diagrams;
    
    
    public class PolygonLayerStub : Factories.LayerObserver {
        
        public PolygonLayerStub(Flows.PolygonFigure ob) : 
                base(ob) {
        }
        
        public void RecordOldValue(Model.Pivot eventArg) {
        }
        
        public void RecordNewValue(Model.Pivot eventArg) {
        }
    }
}
