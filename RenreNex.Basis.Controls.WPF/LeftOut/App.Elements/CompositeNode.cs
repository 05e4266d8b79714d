namespace App.Elements {
   /// <summary>
   /// Base class for composite nodes.
   /// </summary>
   public abstract class CompositeNode: ComponentNode, global::App.Kinds.ModuleInstanceType, global::ShapeParameters.INodeSource {
      public CompositeNode(string name): base(name) {
      }
   }
   
   /// <summary>
   /// Base class for component nodes.
   /// </summary>
   public abstract class ComponentNode: global::App.Boundaries.ComponentBase, global::ShapeParameters.INodeSource {
      public ComponentNode(string name): base(name) {
      }
   }
   
   /// <summary>
   /// Base class for reference nodes.
   /// </summary>
   public abstract class ReferenceNode: global::App.Boundaries.ReferenceBase, global::App.Kinds.ModuleInstanceType, global::ShapeParameters.INodeSource {
      public ReferenceNode(string name): base(name) {
      }
   }
}
