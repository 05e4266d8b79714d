/*
 * A record node that, when visited, sends a text-select action for itself to the dispatcher. It
 * writes its Payload to XML through XmlEmitter and exposes one static default node behind an
 * initialization-phase check.
 */
namespace App.Xml {
    using System;
    using Microsoft.FSharp.Core;
    using EventHandlers;
    using Graph;

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class XmlRecord : XmlNodeBase {
        public override void Accept(A.Element u) {
            // The element is unboxed to CompositeNode, so it must be one.
            Dispatcher.Dispatch(((CompositeNode)LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<CompositeNode>(u)), new DocumentEventBinder.TextSelectAction(this));
        }
        public override void WriteXml(System.Xml.XmlWriter u) {
            XmlEmitter.Write(Payload, u);
        }
        public override A.EditNode Default() {
            // Below phase 3, it fails instead of returning defaultNode.
            if (initPhase < 3) {
                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultNode;
        }
        public static A.EditNode SharedDefault() {
            if (initPhase < 3) {
                LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
            }
            return defaultNode;
        }
        static XmlRecord() {
            // Resets the binder's shared InitState to 0 when this type is first initialized.
            DocumentEventBinder.InitState = 0;
            _ = DocumentEventBinder.InitState;
        }
    }
}
