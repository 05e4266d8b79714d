/*
 * Style node that applies a ControlStyleAction bound to itself to a composite node and writes its
 * abg field as the XML value. It exposes one static abh as both its instance Value and
 * DefaultValue, and both reads throw until static setup has advanced abi to at least 3.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.FSharp.Core;


namespace App.Xml
{
    /// <summary>
    /// A control style that applies its action to composite nodes.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class IControlStyle : global::Graph.XmlNodeBase
    {
        /// <inheritdoc />
        public override void Apply(A.Element element)
        {
            // The element is unboxed to CompositeNode, so any other element kind fails here before
            // c.A runs.
            global::EventHandlers.c.A(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::Graph.CompositeNode>(element), new global::EventHandlers.DocumentEventBinder.ControlStyleAction(this));
        }

        /// <inheritdoc />
        public override void WriteValue(System.Xml.XmlWriter writer)
        {
            writer.WriteValue(abg);
        }

        /// <inheritdoc />
        public override A.EditNode Value
        {
            get
            {
                // This guards against reading abh before static initialization completes;
                // FailStaticInit throws instead of returning it.
                if (abi < 3)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return abh;
            }
        }

        /// <summary>
        /// Gets the value shared by all control styles.
        /// </summary>
        public static A.EditNode DefaultValue
        {
            get
            {
                if (abi < 3)
                {
                    LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                }

                return abh;
            }
        }

        /// <summary>
        /// Writing DocumentEventBinder.abn makes that type's static initializer run first, and the
        /// value read back is discarded.
        /// </summary>
        static IControlStyle()
        {
            global::EventHandlers.DocumentEventBinder.abn = 0;
            _ = global::EventHandlers.DocumentEventBinder.abn;
        }
    }
}
