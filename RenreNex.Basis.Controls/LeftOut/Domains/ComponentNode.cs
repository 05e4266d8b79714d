/*
 * Gives a view host an array of components that is built once in the constructor and then used in
 * reset and XML persistence. When the object from u() is a ComponentSource whose D() result is not
 * null, one component is made per descriptor, in the same order. Otherwise the array stays null
 * and each override only runs the base behavior. Writing emits the base content and then each
 * component in turn. Reading offers the reader to each component before the base sees it.
 */
using System.Xml;

namespace Domains
{
    public abstract class ComponentNode : global::App.Views.ViewHost
    {
        /// <summary>
        /// Null when the constructor found no descriptors; slot i holds the component built from
        /// descriptor i.
        /// </summary>
        private global::Component[] components;

        /// <summary>
        /// Returns the field itself, so callers share the same array, or get null.
        /// </summary>
        public global::Component[] GetComponents()
        {
            return components;
        }

        protected ComponentNode(string name)
            : base(name)
        {
            global::ComponentSource source = u() as global::ComponentSource;
            global::ComponentDescriptor[] descriptors = source == null ? null : source.D();
            if (descriptors != null)
            {
                // Example: three descriptors give a three-slot array filled at indexes 0, 1 and 2.
                components = new global::Component[descriptors.Length];
                for (int i = 0; i < descriptors.Length; i++)
                {
                    components[i] = descriptors[i].A();
                }
            }
        }

        public override void ResetComponents()
        {
            // The base reset runs before each component's F() call.
            base.ResetComponents();
            if (components != null)
            {
                foreach (global::Component component in components)
                {
                    component.F();
                }
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            if (components != null)
            {
                foreach (global::Component component in components)
                {
                    component.A(writer);
                }
            }
        }

        public override bool ReadXml(XmlReader reader)
        {
            if (components != null)
            {
                foreach (global::Component component in components)
                {
                    // The first component that returns true consumes the element, and the later
                    // components and base.ReadXml are then skipped.
                    if (component.A(reader))
                    {
                        return true;
                    }
                }
            }

            return base.ReadXml(reader);
        }
    }
}
