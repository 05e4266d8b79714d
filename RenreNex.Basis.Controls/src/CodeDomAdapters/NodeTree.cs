/*
 * Keeps a tree of named scopes addressed by dotted paths, where every segment but the last names a
 * nested NodeTree and the last names a leaf entry. Each tree keeps its leaves in `entries` and its
 * nested trees in `childTrees`, both Hashtables keyed by a single segment. NodeCollection lookups
 * search this tree first and then each NodeTree ancestor reached through GetParent; its create
 * operations build any missing intermediate trees and then a new leaf. A NodeEntry adds itself to
 * its owner's `entries` in Start and removes itself in Dispose, so it can be found only between
 * those two calls. ChildCollection exposes the nested trees directly, and PathNode builds an
 * entry's dotted path from its parent's path.
 */
using System;
using System.Collections;
using App.Expressions;
using ModelGraph;
using Model;

namespace CodeDomAdapters
{
	using Domain = App.Expressions.Domain;

	public class NodeTree : ChangeArgs
	{
		private NodeTree.NodeCollection terms;
		private NodeTree.ChildCollection childTable;
		private string treeName;
		/// <summary>
		/// Maps a final path segment to its NodeEntry; only NodeEntry.Start adds to it, so an entry
		/// that was created but not started cannot be found.
		/// </summary>
		private IDictionary entries = new Hashtable ();
		/// <summary>
		/// Maps an intermediate segment to a nested NodeTree; GetOrCreateEntry and
		/// ChildCollection.GetOrCreateChild add to it and share the same instances.
		/// </summary>
		private IDictionary childTrees = new Hashtable ();

		public NodeTree (Domain context)
			: base (context)
		{
			terms = new NodeTree.NodeCollection (this);
			childTable = new NodeTree.ChildCollection (this);
			treeName = "";
		}

		public NodeTree (NodeTree context, string name)
			: base (context)
		{
			terms = new NodeTree.NodeCollection (this);
			childTable = new NodeTree.ChildCollection (this);
			treeName = name;
		}

		[System.Runtime.CompilerServices.SpecialName]
        public override ITermCollection Children ()
		{
			return terms;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public NodeTree.ChildCollection GetChildTable ()
		{
			return childTable;
		}

		[System.Runtime.CompilerServices.SpecialName]
        public override string SegmentName ()
		{
			return treeName;
		}

		private DataUnit FindLocal (string[] names)
		{
			return FindLocal (names, 0);
		}

		/// <summary>
		/// Resolves names[index..] below this tree: each segment but the last picks a child tree,
		/// and the last is read from entries. For example, "a.b.c" goes to childTrees["a"], then
		/// that tree's childTrees["b"], then its entries["c"]; a missing child gives null.
		/// </summary>
		private DataUnit FindLocal (string[] names, int index)
		{
			if (index == names.Length) {
				return null;
			}
			if (index == names.Length - 1) {
				return (DataUnit)entries [names [index]];
			}
			NodeTree context = (NodeTree)childTrees [names [index]];
			if (context == null) {
				return null;
			} else {
				return context.FindLocal (names, index + 1);
			}
		}

		/// <summary>
		/// Tries the whole path here first and then repeats it in the parent, so a name in an inner
		/// scope hides the same name further out; the climb stops at the first parent that is not a
		/// NodeTree.
		/// </summary>
		private DataUnit FindInScope (string[] names)
		{
			DataUnit result =
				FindLocal (names);
			if (result == null) {
				NodeTree parentObj = GetParent () as NodeTree;
				if (parentObj != null) {
					result = parentObj.FindInScope (names);
				}
			}
			return result;
		}

		private DataUnit GetOrCreateEntry (string[] names)
		{
			return GetOrCreateEntry (names, 0);
		}
     
		/// <summary>
		/// Unlike FindLocal, this never checks for an existing leaf: it always creates and starts
		/// one, and Start's Hashtable.Add throws if that name is already registered. An empty path
		/// throws InvalidOperationException.
		/// </summary>
		private DataUnit GetOrCreateEntry (string[] names, int index)
		{
			if (index == names.Length) {
				throw new InvalidOperationException ();
			}
			if (index == names.Length - 1) {
				DataUnit item = 
					CreateEntry (names [index]);
				item.Start ();
				return item;
			}
			NodeTree context = (NodeTree)childTrees [names [index]];
			if (context == null) {
				context = new NodeTree (this, names [index]);
				childTrees.Add (names [index], context);
			}
			return context.GetOrCreateEntry (names, index + 1);
		}

        /// <summary>
        /// Subclasses can return another DataUnit here, but it must support Start, because
        /// GetOrCreateEntry calls Start on it right away.
        /// </summary>
        protected virtual DataUnit CreateEntry (string name)
		{
            return new NodeTree.NodeEntry (this, name);
		}

		[System.Reflection.DefaultMember("Item")]
		public class NodeCollection : ITermCollection, global::System.Collections.ICollection, global::System.Collections.IEnumerable
		{
			private NodeTree owner;

			public NodeCollection (NodeTree context)
			{
				owner = context;
			}

			public bool IsSynchronized
			{
				get
				{
					return false;
				}
			}

			public object SyncRoot
			{
				get
				{
					return owner;
				}
			}

			/// <summary>
			/// Adds the parent's full Children count to this tree's own entries; with a NodeTree
			/// parent this recurses to the root, and entries of child trees are not counted.
			/// </summary>
			public int Count
			{
				get
				{
                    if (owner.GetParent () != null) {
						return owner.entries.Count + 
							owner.GetParent ().Children ().Count;
					} else {
						return owner.entries.Count;
					}
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public DataUnit Item (string name)
			{
				return owner.FindInScope (name.Split ('.'));
			}

			[System.Runtime.CompilerServices.SpecialName]
			public DataUnit Item (UnitKey name)
			{
				return Item (name.ToString ());
			}

			public bool ContainsName (string name)
			{
				return Item (name) != null;
			}

			public bool Contains (UnitKey name)
			{
				return Item (name) != null;
			}

			/// <summary>
			/// Searches the scope first and creates only on a miss, so Find("x.y") returns an outer
			/// scope's x.y instead of adding a local one.
			/// </summary>
			public DataUnit Find (string name)
			{
				string[] names = name.Split ('.');
				DataUnit result = 
					owner.FindInScope (names);
				if (result == null) {
					result = owner.GetOrCreateEntry (names);
				}
				return result;
			}
	
			public DataUnit Find (UnitKey name)
			{
				return Find (name.ToString ());
			}

			/// <summary>
			/// Skips the scope search and always creates, so calling it twice with the same name
			/// fails on the second registration.
			/// </summary>
			public DataUnit Lookup (string name)
			{
				return owner.GetOrCreateEntry (name.Split ('.'));
			}
	
			public DataUnit Lookup (UnitKey name)
			{
				return Lookup (name.ToString ());
			}

			/// <summary>
			/// The enumerator is disposed in the finally block, so this also happens when SetValue
			/// throws, for example when the array is too short.
			/// </summary>
			public void CopyTo (Array array, int index)
			{
				ITermEnumerator e = this.GetTermEnumerator ();
				try {
					while (e.MoveNext ()) {
						DataUnit item = e.Current ();
						array.SetValue (item, index ++);
					}
				} finally {
					IDisposable disposable = e as IDisposable;
					if (disposable != null) {
						disposable.Dispose ();
					}
				}
			}

			public ITermEnumerator GetTermEnumerator ()
			{
				return new ChangeArgs.ContextEnumerator (owner);
			}

			/// <summary>
			/// Yields only this tree's own started entries, with no parent entries.
			/// </summary>
			public IEnumerator GetEnumerator2 ()
			{
				return owner.entries.Values.GetEnumerator ();
			}

			IEnumerator IEnumerable.GetEnumerator ()
			{
				return new ChangeArgs.ContextEnumerator (owner);
			}
		}

		protected class NodeEntry : ChangeArgs.ContextUnit
		{
			private string entryName;
			private NodeTree owner;

			public NodeEntry (NodeTree context, string name)
				: base (new NodeTree.PathNode (context, name))
			{
				entryName = name;
				owner = context;
			}

			[System.Runtime.CompilerServices.SpecialName]
            public override string Name ()
			{
				return entryName;
			}

            /// <summary>
            /// Registration comes before base.Start, so a duplicate name throws before the base
            /// start logic runs.
            /// </summary>
            public override void Start ()
			{
				owner.entries.Add (Name (), this);
				base.Start ();
			}

            public override void Dispose ()
			{
				owner.entries.Remove (Name ());
				base.Dispose ();
			}

            protected override CodeGenerator ComputeValue (bool asTranslated)
			{
				return ReadValue (asTranslated);
			}
		}

		[System.Reflection.DefaultMember("Item")]
		public class ChildCollection : global::System.Collections.ICollection, global::System.Collections.IEnumerable
		{
			private NodeTree owner;

			public ChildCollection (NodeTree context)
			{
				owner = context;
			}

			public bool IsSynchronized
			{
				get
				{
					return false;
				}
			}

			public object SyncRoot
			{
				get
				{
					return owner;
				}
			}

			public int Count
			{
				get
				{
					return owner.childTrees.Count;
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public NodeTree GetChild (string name)
			{
				return (NodeTree)owner.childTrees [name];
			}

			public bool HasChild (string name)
			{
				return owner.childTrees.Contains (name);
			}

			/// <summary>
			/// Shares the create-on-miss rule that GetOrCreateEntry uses for intermediate segments,
			/// so either route returns the same child for a given name.
			/// </summary>
			public NodeTree GetOrCreateChild (string name)
			{
				NodeTree result = (NodeTree)owner.childTrees [name];
				if (result == null) {
					result = new NodeTree (owner, name);
					owner.childTrees.Add (name, result);
				}
				return result;
			}

			public void CopyTo (Array array, int index)
			{
				foreach (NodeTree item in this) {
					array.SetValue (item, index ++);
				}
			}

			public IEnumerator GetEnumerator ()
			{
				return owner.childTrees.Values.GetEnumerator ();
			}
		}

		protected class PathNode : ChangeArgs, IPathProvider
		{
			private readonly string nodeName;

			public PathNode (ChangeArgs context, string name)
				: base (context)
			{
				nodeName = name;
			}

			[System.Runtime.CompilerServices.SpecialName]
            public override ITermCollection Children ()
			{
				return parent.Children ();
			}

			[System.Runtime.CompilerServices.SpecialName]
            public override string SegmentName ()
			{
				// For example, a node named x reports the segment "(x)".
				return "(" + nodeName + ")";
			}

			/// <summary>
			/// For example, if the parent builds "a.b" and nodeName is "c", the result is "a.b.c".
			/// If the parent builds an empty string, no leading dot is added and the result is "c".
			/// </summary>
			public string GetPath ()
			{
				if (parent != null) {
					System.Text.StringBuilder b = parent.BuildPath ();
					if (b.Length > 0) {
						b.Append ('.');
					}
					b.Append (nodeName);
					return b.ToString ();
				} else {
					return nodeName;
				}
			}
		}
	}
}
