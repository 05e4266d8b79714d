using System;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Model
{
    /// <summary>
    /// A step that puts an element of the document into something and takes it out again: redoing
    /// includes the element found under the step's key, undoing excludes it.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class ItemOperation : ElementStep
    {
        public abstract void Include(INamedItem item);

        public abstract void Exclude(INamedItem item);

        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new global::XmlParsing.GraphSerializerSetup.IncludeAction(this); }
        }

        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new global::XmlParsing.GraphSerializerSetup.ExcludeAction(this); }
        }
    }

    /// <summary>
    /// A step that follows an element of the document: redoing and undoing both track the element
    /// found under the step's key.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class ItemTracker : ElementStep
    {
        public abstract void Track(INamedItem item);

        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new global::XmlParsing.GraphSerializerSetup.TrackAction(this); }
        }

        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new global::XmlParsing.GraphSerializerSetup.TrackAction(this); }
        }
    }
}
