/*
 * Keeps a display name for a host CompositeGraphElement, apart from the host's key, which the base
 * node is built with. SetName is the path for changes: it raises a cancellable Changing event,
 * then PreChanged, then stores the name. After that it records a NameChange on the host through
 * Notify, raises Changed and lets the host commit. The name is written as a "name" element and
 * read back by a parser placed in front of the base reader; Attach and ClearCache set the field
 * directly, without events.
 */
using App.Bases;
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using App.Abstractions;
using App.Contracts;
using Shapes;
using XmlParsing;

namespace App.Model;

[Serializable]
public partial class NamedItem : GraphNode
{
    /// <summary>The node this item names; it records the name's changes.</summary>
    internal readonly CompositeGraphElement host;

    /// <summary>The name shown for the host node; the node's key stays as it is.</summary>
    internal string itemName;

    /// <summary>
    /// Handlers get the old and new name and can set Cancel to stop the change before anything is
    /// stored.
    /// </summary>
    internal readonly FSharpEvent<NameChangingEventHandler, NameChangingEventArgs> changing;

    internal readonly FSharpEvent<NameChangedEventHandler, NameChangedEventArgs> preChanged;

    internal readonly FSharpEvent<NameChangedEventHandler, NameChangedEventArgs> changed;

    /// <summary>
    /// An element of the host node, under the host's key, with an empty name.
    /// </summary>
    public NamedItem(CompositeGraphElement host) : base(host.GetName())
    {
        this.host = host;
        this.itemName = "";
        this.changing = new FSharpEvent<NameChangingEventHandler, NameChangingEventArgs>();
        this.preChanged = new FSharpEvent<NameChangedEventHandler, NameChangedEventArgs>();
        this.changed = new FSharpEvent<NameChangedEventHandler, NameChangedEventArgs>();
    }

    [SpecialName]
    public IEvent<NameChangingEventHandler, NameChangingEventArgs> Changing() => changing.Publish;

    [SpecialName]
    public IEvent<NameChangedEventHandler, NameChangedEventArgs> PreChanged() => preChanged.Publish;

    [SpecialName]
    public IEvent<NameChangedEventHandler, NameChangedEventArgs> Changed() => changed.Publish;

    [SpecialName]
    public string Name() => itemName;

    [SpecialName]
    public void SetName(string newName)
    {
        NamedItem item = this;
        // An equal name ends the call with no events, no record and no commit.
        if (!string.Equals(itemName, newName))
        {
            string oldName = itemName;
            NameChangingEventArgs changingArgs = new NameChangingEventArgs(oldName, newName);
            changing.Trigger(this, changingArgs);
            // A cancel leaves the name, the host's record and PreChanged untouched.
            if (changingArgs.Cancel) { return; }
            NameChangedEventArgs changedArgs = new NameChangedEventArgs(oldName, newName);
            preChanged.Trigger(this, changedArgs);
            itemName = newName;
            // Notify runs after the field is set and before Changed, so Changed handlers run once
            // the change has already been applied to the host.
            item.Notify(oldName, newName);
            changed.Trigger(this, changedArgs);
            host.Commit();
        }
    }

    [SpecialName]
    public virtual string ElementName() => "";

    public override void Attach(GraphNode source)
    {
        base.Attach(source);
        // Copies the source's name straight into the field, skipping events and the host record.
        itemName = ((NamedItem)source).itemName;
    }

    public override void Link(GraphNode source, ChangeSet changes, ChangeMode mode)
    {
        base.Link(source, changes, mode);
        // Only a backward change set (tag 1) copies the name; a forward one leaves it as the base
        // class left it.
        if (changes.Tag != 1) { return; }
        // Goes through SetName, so the copy fires events and is recorded unless it equals the
        // current name.
        this.SetName(((NamedItem)source).itemName);
    }

    public override void WriteXml(XmlWriter writer)
    {
        base.WriteXml(writer);
        writer.WriteElementString("name", itemName);
    }

    [SpecialName]
    public override FSharpFunc<XmlReader, ParseResult<Unit>> CreateReaderFunction()
    {
        return XmlCombinators.op_PlusPlusPlus<Unit>(XmlParser.Element<Unit>("name", XmlParser.Map<string, Unit>(new ChangeRegistry.NameSetter(this), XmlParser.Text)), base.CreateReaderFunction());
    }

    public override void ClearCache()
    {
        base.ClearCache();
        // ElementName returns an empty string here, so the name resets to that unless a derived
        // class overrides it.
        itemName = ElementName();
    }

    internal void Notify(string oldName, string newName)
    {
        host.Apply(new NameChange(host, oldName, newName));
    }
}
