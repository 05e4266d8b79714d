namespace App.Elements {
   /// <summary>
   /// An element that is linked with the simulation.
   /// </summary>
   public abstract class LinkedElement: BindingBase {
      /// <summary>
      /// Create a new element with the specified unique tag.
      /// </summary>
      /// <param name="name">The unique tag</param>
      public LinkedElement (string name): base(name) {
      }

      /// <summary>
      /// Connects to the simulation only when the base attach has produced a link; the link is
      /// looked up after the base call so that it sees the new descriptor.
      /// </summary>
      protected override void Attach(global::App.Kinds.SfmLinkDescriptor descriptor) {
         base.Attach(descriptor);
         this.link = base.FindLink();
         if (this.link!=null) {
            ((global::B.SimulationBridge)this.link.GetBridge()).Connect();
         }
      }

      /// <summary>
      /// Disconnects after the base detach and clears the link, so a second detach does nothing.
      /// </summary>
      protected override void Detach(global::App.Kinds.SfmLinkDescriptor descriptor) {
         base.Detach(descriptor);
         if (this.link!=null) {
            ((global::B.SimulationBridge)this.link.GetBridge()).Disconnect();
            this.link = null;
         }
      }
   }
}
