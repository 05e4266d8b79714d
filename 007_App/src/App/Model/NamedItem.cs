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
    [SpecialName]
    public IEvent<NameChangingEventHandler, NameChangingEventArgs> Changing() => changing.Publish;

    [SpecialName]
    public IEvent<NameChangedEventHandler, NameChangedEventArgs> PreChanged() => preChanged.Publish;

    [SpecialName]
    public IEvent<NameChangedEventHandler, NameChangedEventArgs> Changed() => changed.Publish;

    [SpecialName]
    public string Name() => name;

    /// <summary>
    /// Order matters: Changing may cancel, PreChanged fires before the field changes, the undo
    /// entry is recorded, then Changed fires and the history commits.
    /// </summary>
    [SpecialName]
    public void SetName(string newName)
    {
        NamedItem item = this;
        // Setting the same name again is a no-op, so no events fire and no history entry is added.
        if (!string.Equals(name, newName))
        {
            string oldName = name;
            NameChangingEventArgs changingArgs = new NameChangingEventArgs(oldName, newName);
            changing.Trigger(this, changingArgs);
            // If a Changing handler cancels, nothing is recorded and the name keeps its old value.
            if (changingArgs.Cancel) { return; }
            NameChangedEventArgs changedArgs = new NameChangedEventArgs(oldName, newName);
            preChanged.Trigger(this, changedArgs);
            name = newName;
            // The old and new names are recorded so the step can later be undone or redone.
            item.Notify(oldName, newName);
            changed.Trigger(this, changedArgs);
            history.Commit();
        }
    }

    /// <summary>
    /// An empty element name is the default that Reset assigns to the name.
    /// </summary>
    [SpecialName]
    public override string ElementName() => "";

    public override void CopyFrom(GraphNode source)
    {
        base.CopyFrom(source);
        name = ((NamedItem)source).name;
    }

    public override void ApplyChange(GraphNode source, ChangeSet changes, ChangeMode mode)
    {
        base.ApplyChange(source, changes, mode);
        // Only a change set of kind 1 copies the name; other kinds leave it as the base class left
        // it.
        if (changes.Kind != 1) { return; }
        // Going through SetName means a copied name still raises events and records history.
        this.SetName(((NamedItem)source).name);
    }

    public override void WriteXml(XmlWriter writer)
    {
        base.WriteXml(writer);
        writer.WriteElementString("name", name);
    }

    [SpecialName]
    public override FSharpFunc<XmlReader, ParseResult<Unit>> ParseXml()
    {
        // The name element is parsed first, then the base parser runs on what follows.
        return XmlCombinators.op_PlusPlusPlus<Unit>(XmlParser.Element<Unit>("name", XmlParser.Map<string, Unit>(new ChangeRegistry.NameSetter(this), XmlParser.Text)), base.ParseXml());
    }

    public override void Reset()
    {
        base.Reset();
        // After Reset the name equals ElementName, which is empty here.
        name = ElementName();
    }

    internal void Notify(string oldName, string newName)
    {
        history.Add(new ValueSettingFactory(id, oldName, newName));
    }
}
