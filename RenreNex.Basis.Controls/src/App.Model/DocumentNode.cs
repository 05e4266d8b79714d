/*
 * Keeps a document's key and two name-keyed maps, children and attributes, both created empty by
 * the constructor. AddChild and AddAttribute overwrite an existing entry of the same name instead
 * of throwing. RemoveChild and RemoveAttribute ignore an absent name, and Clear empties both maps
 * but keeps the key. Children and Attributes hand out the live dictionaries, so edits made through
 * them act on this node.
 */
using System;
using System.Collections.Generic;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Model
{
    /// <summary>
    /// The document that operations are replayed on: its graphs and nodes as children by key, and
    /// the items that recorded steps look up as attributes by key.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class DocumentNode : IDocumentNode
    {
        internal readonly string key;

        internal readonly Dictionary<string, INamedItem> children;

        internal readonly Dictionary<string, INamedItem> attributes;

        public DocumentNode(string key)
        {
            this.key = key;
            this.children = new Dictionary<string, INamedItem>();
            this.attributes = new Dictionary<string, INamedItem>();
        }

        public string Key()
        {
            return this.key;
        }

        public IDictionary<string, INamedItem> Children()
        {
            return this.children;
        }

        public IDictionary<string, INamedItem> Attributes()
        {
            return this.attributes;
        }

        public void AddChild(string name, INamedItem item)
        {
            // Indexer assignment replaces silently: adding name x twice leaves only the second
            // item, and a null name throws ArgumentNullException.
            this.children[name] = item;
        }

        public void AddAttribute(string name, INamedItem item)
        {
            this.attributes[name] = item;
        }

        public void RemoveChild(string name)
        {
            // Dictionary.Remove just returns false for a missing name, so removing twice is
            // harmless.
            this.children.Remove(name);
        }

        public void RemoveAttribute(string name)
        {
            this.attributes.Remove(name);
        }

        public void Clear()
        {
            this.children.Clear();
            this.attributes.Clear();
        }
    }
}
