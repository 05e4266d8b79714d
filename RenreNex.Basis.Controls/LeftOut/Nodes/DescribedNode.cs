using System;
using RenreNex.Diagrams.Equations.Nodes;
using System.Xml;

namespace Nodes {
   /// <summary>
   /// The basis for computational nodes.
   /// </summary>
   public abstract class DescribedNode: ComputationalNode {
      string description;
      event EventHandler descriptionChanging;
      event EventHandler descriptionChanged;

      /// <summary>
      /// Create a new node.
      /// </summary>
      /// <param name="name">The node name</param>
      public DescribedNode(string name): base(name) {
         description = "";
      }

      /// <summary>
      /// Get the description of the model.
      /// </summary>
      public string GetDescription() {
         return description;
      }

      /// <summary>
      /// Set the description of the model.
      /// </summary>
      public void SetDescription(string value) {
         // Equal values produce no events and no undo step.
         if (description!=value) {
            // The undo entry captures the old description, so it must be recorded before the field
            // is assigned.
            RegisterDescriptionUndo();
            OnDescriptionChanging(EventArgs.Empty);
            description = value;
            OnDescriptionChanged(EventArgs.Empty);
            // Records the new value and commits the step opened by the undo registration; both
            // calls check the same recording flag, so a step is always closed when it was opened.
            RegisterDescriptionRedo();
         }
      }

      /// <summary>
      /// Adds a handler raised when the description is to be changed.
      /// </summary>
      public void AddDescriptionChanging(EventHandler handler) {
         descriptionChanging += handler;
      }

      public void RemoveDescriptionChanging(EventHandler handler) {
         descriptionChanging -= handler;
      }

      /// <summary>
      /// Adds a handler raised when the description has been changed.
      /// </summary>
      public void AddDescriptionChanged(EventHandler handler) {
         descriptionChanged += handler;
      }

      public void RemoveDescriptionChanged(EventHandler handler) {
         descriptionChanged -= handler;
      }

      /// <summary>
      /// Initiates the DescriptionChanging event.
      /// </summary>
      /// <param name="e">The event arguments</param>
      protected virtual void OnDescriptionChanging(EventArgs e) {
         if (descriptionChanging!=null)
            descriptionChanging(this, e);
      }

      /// <summary>
      /// Initiates the DescriptionChanged event.
      /// </summary>
      /// <param name="e">The event arguments</param>
      protected virtual void OnDescriptionChanged(EventArgs e) {
         if (descriptionChanged!=null)
            descriptionChanged(this, e);
      }

      /// <summary>
      /// Registers a undoable operation related to modifying a description.
      /// </summary>
      void RegisterDescriptionUndo() {
         // Opens a named undo step only while recording; outside recording the change is not
         // undoable.
         if (base.IsUndoRecording()) {           
            base.BeginUndo("Changing the description");
            base.AddUndo(new global::b.DescriptionChange(GetDescription(), this));
         }
      }

      /// <summary>
      /// Registers a redoable operation related to modifying a description.
      /// </summary>
      void RegisterDescriptionRedo() {
         // Pairs with the undo entry above and commits the step.
         if (base.IsUndoRecording()) {
            base.AddUndo(new global::b.DescriptionChange(this, GetDescription()));
            base.CommitUndo();
         }
      }

      /// <summary>
      /// An empty description writes nothing, and reading then leaves the default empty string.
      /// </summary>
      public override void WriteDescription(XmlWriter writer) {
         base.WriteDescription(writer);
         if (description!="") {
            writer.WriteElementString("description", description);
         }
      }

      /// <summary>
      /// Consumes the description element when it is current; any other element is passed to the
      /// base reader.
      /// </summary>
      public override bool ReadDescription(XmlReader reader) {
         if (reader.IsStartElement("description")) {
	        description = reader.ReadString();
	        return true;
         } else {
            return base.ReadDescription(reader);
         }
      }
   }
}
