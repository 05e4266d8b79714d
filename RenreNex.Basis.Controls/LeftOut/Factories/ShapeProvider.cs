/*
 * Builds a Model.Domain by wrapping a new SfmElements.ConnectorEnds, made from the source, clone
 * and context members, in a DomainLogger.
 */
namespace Factories {
    using System.Windows;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using RenreNex.Diagrams;
    
    
    public class ShapeProvider : Model.Template {
        
        public override Model.Domain Create() {
            return new DomainLogger(new SfmElements.ConnectorEnds(source, clone, context), context);
        }
    }
}
