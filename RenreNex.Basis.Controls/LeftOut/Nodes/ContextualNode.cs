namespace Nodes {
   /// <summary>
   /// Defines a node that owns a context.
   /// </summary>
   public abstract partial class ContextualNode: App.Elements.ExpressionNode {
      /// <summary>
      /// Refreshes the context.
      /// </summary>
      /// <param name="e">The event arguments</param>
      public override void RefreshContext(System.EventArgs e) {
         base.RefreshContext(e);
         // Signals readiness only when the context is enabled and the node is attached.
         if (contextEnabled && base.IsAttached()) {
            OnContextReady();
         }
      }

      /// <summary>
      /// Create a new node.
      /// </summary>
      /// <param name="name">The node name</param>
      public ContextualNode(string name): base(name) {
         // Called from the constructor, so an override runs before the derived constructor's body.
         context = CreateContext();
      }

      /// <summary>
      /// Called when the context is ready.
      /// </summary>
      protected virtual void OnContextReady() {
      }

      /// <summary>
      /// Creates the context of the node.
      /// </summary>
      protected virtual ContextHandle CreateContext() {
         // Derived nodes may supply another context; by default the handle refers back to this
         // node.
         return new ContextHandle(this);
      }

      /// <summary>
      /// The context that refers to its node.
      /// </summary>
      protected class ContextHandle: global::StockFlow.Labels.ContextBase {
         public ContextHandle(ContextualNode node) {
            this.Node = node;
         }
      }
   }
}
