using Factories;

using Presentation;

using System.Xml;
using System;

namespace Model
{
    /// <summary>
    /// Represents a diagram element that hosts child shapes.
    /// </summary>
    public abstract class ElementHost: TextEditorBase
    {
        private IShape[] shapes;
        private bool isAttached;

        /// <summary>
        /// Returns the child shapes of this element.
        /// </summary>
        /// <returns>The shapes, or <c>null</c> if there are none.</returns>
        /// <remarks>Whether this member is thread safe depends on the concrete implementation of the class.</remarks>
        public IShape[] Children()
        {
            // This returns the internal array, so changing an entry changes this element's shapes.
            return shapes;
        }

        /// <summary>
        /// Creates the element and the shapes described by its descriptor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <remarks>Whether this member is thread safe depends on the concrete implementation of the class.</remarks>
        protected ElementHost(string name): base(name)
        {
            NodeDescriptor descriptor = this.GetDescriptor();
            // If the descriptor is not a NodeDescriptor or has no child descriptors, shapes stays
            // null.
            IDescribable[] descriptions = descriptor == null ? null : descriptor.Components();
            if (descriptions != null)
            {
                // There is one shape per child descriptor, in the same order.
                shapes = new IShape[descriptions.Length];
                for (int i = 0; i < descriptions.Length; i++)
                {
                    shapes[i] = descriptions[i].CreateElement();
                }
            }
        }

        /// <summary>
        /// Resets this element and its shapes.
        /// </summary>
        /// <returns>Nothing.</returns>
        /// <remarks>Whether this member is thread safe depends on the concrete implementation of the class.</remarks>
        public override void Reset()
        {
            base.Reset();
            if (shapes != null)
            {
                foreach (IShape shape in shapes)
                {
                    shape.Reset();
                }
            }
        }

        /// <summary>
        /// Save this object as an XML element.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <returns>Nothing.</returns>
        /// <remarks>Whether this member is thread safe depends on the concrete implementation of the class.</remarks>
        public override void WriteXml(XmlWriter writer)
        {
            // The base content is written first, then each shape in array order; ReadXml relies on
            // that same order.
            base.WriteXml(writer);
            if (shapes != null)
            {
                foreach (IShape shape in shapes)
                {
                    shape.WriteXml(writer);
                }
            }
        }

        /// <summary>
        /// Load this object from the XML element.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns><c>true</c> if the reader has been processed, otherwise, <c>false</c>.</returns>
        /// <remarks>Whether this member is thread safe depends on the concrete implementation of the class.</remarks>
        public override bool ReadXml(XmlReader reader)
        {
            // The shapes are offered the reader in array order and the first that accepts it ends
            // the search, so the base class sees only content that no shape claimed.
            if (shapes != null)
            {
                foreach (IShape shape in shapes)
                {
                    if (shape.ReadXml(reader))
                    {
                        return true;
                    }
                }
            }
            return base.ReadXml(reader);
        }

        /// <summary>
        /// Invokes this method when the element is detached; stops listening to the shapes.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <returns>Nothing.</returns>
        /// <remarks>Whether this member is thread safe depends on the concrete implementation of the class.</remarks>
        public override void OnDetached(EventArgs e)
        {
            base.OnDetached(e);
            // Handlers are removed only if the element was attached, and the flag is cleared
            // afterwards, so a second detach removes nothing.
            if (isAttached && shapes != null)
            {
                foreach (IShape shape in shapes)
                {
                    ((Recorder)shape.GetStyle()).RemoveListener(new ValueChangedHandler(OnValueChanged));
                }
            }
            isAttached = false;
        }

        /// <summary>
        /// Invokes this method when the element is attached; starts listening to the shapes.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <returns>Nothing.</returns>
        /// <remarks>Whether this member is thread safe depends on the concrete implementation of the class.</remarks>
        public override void OnAttached(EventArgs e)
        {
            base.OnAttached(e);
            isAttached = true;
            if (isAttached && shapes != null)
            {
                // Each shape's style must be a Recorder, or the cast throws while the element is
                // being attached.
                foreach (IShape shape in shapes)
                {
                    ((Recorder)shape.GetStyle()).AddListener(new ValueChangedHandler(OnValueChanged));
                }
            }
        }

        // Passes the changed value of a shape on to this element.
        private void OnValueChanged(object sender, ValueChangedArgs args)
        {
            // Calling base.Update runs the base implementation directly, so an override of Update
            // in a subclass is not used for shape value changes.
            base.Update(args.Change());
        }
    }
}
