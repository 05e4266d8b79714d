using System.Xml;
using Factories;
using Model;

namespace App.Layout
{
    /// <summary>
    /// Represents an element with a description text.
    /// </summary>
    public class DescribedItem: ElementBase
    {
        private string description;
        private event ResizeHandler changing;
        private event ResizeHandler changed;

        /// <summary>
        /// Adds a handler called when a member is changing.
        /// </summary>
        public void AddChanging(ResizeHandler handler)
        {
            changing += handler;
        }

        /// <summary>
        /// Removes a handler called when a member is changing.
        /// </summary>
        public void RemoveChanging(ResizeHandler handler)
        {
            changing -= handler;
        }

        /// <summary>
        /// Adds a handler called when a member has been changed.
        /// </summary>
        public void AddChanged(ResizeHandler handler)
        {
            changed += handler;
        }

        /// <summary>
        /// Removes a handler called when a member has been changed.
        /// </summary>
        public void RemoveChanged(ResizeHandler handler)
        {
            changed -= handler;
        }

        /// <summary>
        /// Gets a description text.
        /// </summary>
        public string GetDescription()
        {
            return description;
        }

        /// <summary>
        /// Sets a description text.
        /// </summary>
        public void SetDescription(string value)
        {
            // Unchanged text raises no events, so no empty journal entry is made.
            if (description != value) {
                OnChanging (Item.Description);
                description = value;
                OnChanged (Item.Description);
            }
        }

        /// <summary>
        /// Returns the default description text.
        /// </summary>
        protected virtual string GetDefaultDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// Creates a new item.
        /// </summary>
        public DescribedItem()
        {
            description = GetDefaultDescription();
        }

        /// <summary>
        /// Invokes when the member is changing.
        /// </summary>
        /// <param name="member">The event member.</param>
        protected virtual void OnChanging(Item member)
        {
            // The order here is handlers, then view, then recorder; OnChanged runs in the reverse
            // order so notifications are properly nested.
            if (changing != null) {
                changing(this, member);
            }
            if (cachedView != null) {
                ((DescriptionLayerSink)cachedView).OnChanging(member);
            }
            if (cachedLayer != null) {
                ((DescriptionLayer)cachedLayer).OnChanging(member);
            }
        }

        /// <summary>
        /// Invokes after the member was changed.
        /// </summary>
        /// <param name="member">The event member.</param>
        protected virtual void OnChanged(Item member)
        {
            // The recorder hears about the change first, before the view and the handlers.
            if (cachedLayer != null) {
                ((DescriptionLayer)cachedLayer).OnChanged(member);
            }
            if (cachedView != null) {
                ((DescriptionLayerSink)cachedView).OnChanged(member);
            }
            if (changed != null) {
                changed(this, member);
            }
        }

        /// <summary>
        /// Creates a view for the item.
        /// </summary>
        protected override ShapeView CreateView()
        {
            return new DescriptionLayerSink(this);
        }

        /// <summary>
        /// Creates a recorder for the item.
        /// </summary>
        protected override ShapePart CreateLayer()
        {
            return new DescriptionLayer(this);
        }

        /// <summary>
        /// Resets the item.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // The description is reset directly, without events, so a reset is not recorded as an
            // undoable edit.
            description = GetDefaultDescription();
        }

        /// <summary>
        /// Copies state from another item to this one.
        /// </summary>
        /// <param name="layer">The item from which we copy.</param>
        public override void Assign(IShape layer)
        {
            base.Assign(layer);
            DescribedItem layer2 = (DescribedItem)layer;
            // The text is copied without events, so Assign is not recorded either.
            description = layer2.description;
        }

        /// <summary>
        /// Serializes the context to the XML.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            
            // write the description property
            if (description != GetDefaultDescription()) {
                writer.WriteElementString("description", description);
            }
        }

        /// <summary>
        /// Reads the context from the XML.
        /// </summary>
        public override bool ReadXml(XmlReader reader)
        {
            if (reader.IsStartElement("description"))
            {
                // Returning true tells the caller this element was consumed; other elements go on
                // to the base reader.
                description = reader.ReadString();
                return true;
            }
            else
            {
                return base.ReadXml(reader);
            }
        }
    }
}
