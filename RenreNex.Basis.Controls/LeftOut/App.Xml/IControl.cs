using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.FSharp.Core;


namespace App.Xml
{
    /// <summary>
    /// A named component whose name can be changed, written to and read from XML.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class IControl : global::Nodes.Component
    {
        /// <summary>
        /// Notifies when the name is about to change.
        /// </summary>
        public global::Microsoft.FSharp.Control.IEvent<global::EventHandlers.B, global::EventHandlers.a> NameChanging
        {
            get { return abd.Publish; }
        }

        /// <summary>
        /// Notifies when the new name is about to be assigned.
        /// </summary>
        public global::Microsoft.FSharp.Control.IEvent<global::EventHandlers.C, global::EventHandlers.b> NameChanged
        {
            get { return abe.Publish; }
        }

        /// <summary>
        /// Notifies when the name has been changed.
        /// </summary>
        public global::Microsoft.FSharp.Control.IEvent<global::EventHandlers.C, global::EventHandlers.b> NameCommitted
        {
            get { return abf.Publish; }
        }

        /// <summary>
        /// Gets the current name.
        /// </summary>
        public string CurrentName
        {
            get
            {
                return abc;
            }
        }

        /// <summary>
        /// Changes the name unless the change is cancelled.
        /// </summary>
        public void ChangeName(string value)
        {
            IControl currentThis = this;
            // Setting the current name again raises no event and records no change. string.Equals
            // compares ordinally and treats two nulls as equal.
            if (!string.Equals(abc, value))
            {
                string oldName = abc;
                global::EventHandlers.a args = new global::EventHandlers.a(oldName, value);
                abd.Trigger(this, args);
                // If a NameChanging handler set aax, the name stays as it was and no later event
                // fires.
                if (!args.aax)
                {
                    global::EventHandlers.b changed = new global::EventHandlers.b(oldName, value);
                    // NameChanged fires before the assignment, so its handlers still see the old
                    // CurrentName. NameCommitted fires only after the change is recorded.
                    abe.Trigger(this, changed);
                    abc = value;
                    // Records both the old and the new name so the rename can be undone.
                    currentThis.RecordChange(oldName, value);
                    abf.Trigger(this, changed);
                    wv.BC();
                }
            }
        }

        /// <inheritdoc />
        public override string TypeTag
        {
            get { return ""; }
        }

        // write the XML fragment
        /// <inheritdoc />
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            base.WriteXml(writer);
            // The name goes after the base content, as a "name" element.
            writer.WriteElementString("name", abc);
        }

        // return the parsing graph
        /// <inheritdoc />
        public override FSharpFunc<XmlReader, A.Result<Unit>> ReadXml
        {
            get
            {
                return global::EventHandlers.n.op_PlusPlusPlus(global::EventHandlers.XmlFactory.A("name", global::EventHandlers.XmlFactory.A<string, Unit>(new global::EventHandlers.DocumentEventBinder.ag(this), global::EventHandlers.XmlFactory.b)), base.ReadXml);
            }
        }

        /// <inheritdoc />
        public override void Reset()
        {
            base.Reset();
            // The name goes back to TypeTag so that a type overriding TypeTag gets its own
            // default.
            abc = TypeTag;
        }

        /// <inheritdoc />
        public override void CopyFrom(global::Nodes.Component source)
        {
            base.CopyFrom(source);
            // Throws InvalidCastException unless source is an IControl. The field is copied
            // directly, so no events fire and nothing is recorded.
            abc = (LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<IControl>(source)).abc;
        }

        /// <inheritdoc />
        public override void ApplyNameChange(global::Nodes.Component source, A.EdgeKind kind, A.Direction direction)
        {
            base.ApplyNameChange(source, kind, direction);
            // Only kind.A equal to 1 carries the name across. Going through ChangeName keeps the
            // events and the undo record.
            if (kind.A != 1)
            {
                return;
            }

            this.ChangeName((LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<IControl>(source)).abc);
        }

        internal void RecordChange(string oldName, string newName)
        {
            wv.a((A.Decoration)new OptionFactory(abb, oldName, newName));
        }
    }
}
