/*
 * Resolves attribute names for one scope of a model: names that begin with "transact." are served
 * by units the scope creates on demand, and every other name on the simulation side is passed to
 * the parent scope's collection. The scope keeps its own units in two dictionaries, transactTable
 * for transact units and hiddenTable for local units; in this code entries are added only by a
 * unit's Start and removed only by its Dispose. TransactView, returned by Children, routes each
 * request by prefix and, on the first request for a transact name, builds a TransactOnlyUnit whose
 * value is a TransactFunction over the text after the first dot. ScopeHiddenView, returned by
 * Value, never consults the parent and creates one ScopeHiddenUnit per new local name, refusing to
 * create a second.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;

using global::System.Runtime.CompilerServices;

namespace App.Expressions
{
	/// <summary>
	/// This is the input implementation of the attribute resolver
	/// for the specific simulation computation.
	/// 
	/// This resolver uses the computation by default to calculate
	/// the attribute values.
	/// 
	/// The input attributes are dynamically defined and
	/// have the <c>transact.</c> prefix.
	/// This resolver dynamically creates the units with the concrete
	/// names when such an attribute is requested.
	/// </summary>
	public class TransactScope : global::CodeDomAdapters.ChangeNotice
	{
		/// <summary>
		/// Matched case-sensitively under the current thread's culture, so "Transact.x" is not
		/// treated as a transact name and is sent to the parent scope.
		/// </summary>
		private const string TransactPrefix = "transact.";

		/// <summary>
		/// The views hold no units of their own; they reach the tables below through this scope
		/// each time they are called.
		/// </summary>
		private global::ModelGraph.ITermCollection units;
		private global::ModelGraph.ITermCollection hiddenUnits;

        /// <summary>
        /// Keyed by the full name including the prefix, such as "transact.price", and filled with
        /// TransactOnlyUnit instances by their Start.
        /// </summary>
        private IDictionary transactTable;
        /// <summary>
        /// Keyed by the plain local name; a ListDictionary, so each lookup scans its entries one by
        /// one.
        /// </summary>
        private IDictionary hiddenTable;
        private string prefix;

		/// <summary>
		/// Initializes a new resolver for the specified model and its parent.
		/// </summary>
		public TransactScope(global::ModelGraph.ChangeArgs model, string prefix) : this(model, model.GetOwner(), prefix)
		{
		}
		
		/// <summary>
		/// Initializes a new resolver for the specified model and its parent.
		/// </summary>
        public TransactScope(global::ModelGraph.ChangeArgs model, global::ModelGraph.ChangeArgs parent, string prefix) : base(model, parent)
		{
            // The views keep only a reference to this scope and touch the tables when called, so
            // they can be built before the tables are assigned.
            units = new TransactScope.TransactView(this);
            this.hiddenUnits = new TransactScope.ScopeHiddenView(this);
            transactTable = new Hashtable();
            hiddenTable = new ListDictionary();
            this.prefix = prefix;
		}

		/// <summary>
		/// Whether the resolver creates the new transactional calculation units
		/// only dynamically and never proposes old (used) units for re-usage.
		/// </summary>
        [SpecialName]
        public override bool IsCollapsed()
        {
            // Constant for every instance; TransactView.Lookup never hands back an existing
            // transact unit and throws instead.
            return true;
        }

		/// <summary>
		/// Return a dictionary of simulation units, which must cache internally all units.
		/// </summary>
        [SpecialName]
        public override global::ModelGraph.ITermCollection Children()
        {
            return units;
        }

		/// <summary>
		/// Return a dictionary of local units, which must cache internally all the units.
		/// </summary>
        [SpecialName]
        public override global::ModelGraph.ITermCollection Value()
        {
            // Local names resolve through ScopeHiddenView, which never falls back to the parent
            // scope.
            return this.hiddenUnits;
        }

        /// <summary>
        /// Return the fully qualified prefix.
        /// </summary>
        [SpecialName]
        public override string SegmentName()
        {
            return prefix;
        }

		/// <summary>
		/// Represents a dictionary of simulation units.
		/// </summary>
		[DefaultMember("Item")]
        public class TransactView : global::ModelGraph.ITermCollection, ICollection, IEnumerable
		{
            private TransactScope owner;

            public TransactView(TransactScope owner)
			{
                this.owner = owner;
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
                    // Sums both tables and the parent's Children count without checking for shared
                    // names; for example 3 transact units, 1 hidden unit and a parent reporting 10
                    // give 14. With no parent only the two tables are counted.
                    if (owner.GetParent() != null)
                    {
                        return owner.transactTable.Count + owner.hiddenTable.Count + owner.GetParent().Children().Count;
                    }
                    return (owner.transactTable.Count + owner.hiddenTable.Count);
                }
            }

			[SpecialName]
            public global::ModelGraph.DataUnit Item(string name)
			{
                // Only transact names are answered from transactTable; a missing one gives null
                // from the Hashtable indexer, and no unit is created here, unlike in Find and
                // Lookup.
                if (name.StartsWith(TransactPrefix, false, Thread.CurrentThread.CurrentCulture))
                {
                    if (name.Split('.').Length < 2)
                    {
                        throw new InvalidOperationException("The transact attribute " + name + " must have at least one sub-level name");
                    }
                    return (global::ModelGraph.DataUnit)owner.transactTable[name];
                }
                // Any other name, such as "rate", is looked up in the parent scope's Children
                // collection.
                return owner.parent.Children().Item(name);
			}

			[SpecialName]
            public global::ModelGraph.DataUnit Item(global::ModelGraph.UnitKey key)
			{
				// Keys are resolved by their ToString text, so a key and its string form reach the
				// same unit.
				return this.Item(key.ToString());
			}

            public bool ContainsName(string name)
            {
                // For a transact name this is true only when the unit already sits in
                // transactTable, whatever the parent holds.
                return this.Item(name) != null;
            }

            public bool Contains(global::ModelGraph.UnitKey key)
			{
				return this.Item(key) != null;
			}

            public global::ModelGraph.DataUnit Find(string name)
			{
                // An existing transact unit is reused and a missing one is created through Lookup,
                // so repeated Find calls for one name return the same unit instead of reaching
                // Lookup's duplicate check.
                if (name.StartsWith(TransactPrefix, false, Thread.CurrentThread.CurrentCulture))
                {
					global::ModelGraph.DataUnit unit = this.Item(name);
                    if (unit == null)
                    {
                        unit = this.Lookup(name);
                    }
                    return unit;
                }
                return owner.parent.Children().Find(name);
			}

            public global::ModelGraph.DataUnit Find(global::ModelGraph.UnitKey key)
			{
				return this.Find(key.ToString());
			}

			public global::ModelGraph.DataUnit Lookup(string name)
			{
                if (name.StartsWith(TransactPrefix, false, Thread.CurrentThread.CurrentCulture))
                {
					if (name.Split('.').Length < 2)
					{
                        throw new InvalidOperationException("The transact attribute " + name + " must have at least one sub-level name");
					}
					// term is everything after the first dot: "transact.price.net" gives
					// "price.net", which becomes the argument of the TransactFunction.
					string term = name.Substring(1 + name.IndexOf('.'));
                    global::ModelGraph.DataUnit unit = (global::ModelGraph.DataUnit)owner.transactTable[name];
                    if (unit == null)
					{
						// Start registers the unit in transactTable under its full name before its
						// value is set, so Item and Find return it from then on.
						unit = new TransactScope.TransactOnlyUnit(owner, name);
						unit.Start();
						unit.SetValue(new global::ModelExpressions.TransactFunction(term));
					}
					else
                    {
                        // Lookup only allocates: asking it for a transact name that already exists
                        // is an error, and callers wanting reuse go through Find.
                        throw new InvalidOperationException("The transact attribute " + name + " cannot be allocated twice");
                    }
					return unit;
				}
                // Non-transact names are allocated or resolved by the parent scope's collection.
                return owner.parent.Children().Lookup(name);
			}

			public global::ModelGraph.DataUnit Lookup(global::ModelGraph.UnitKey key)
			{
				return this.Lookup(key.ToString());
			}

            public void CopyTo(Array array, int index)
            {
                // Writes units one after another from index in the order of the context
                // enumerator, the same order IEnumerable enumeration gives; the array needs room
                // for every unit it yields or SetValue throws.
                global::ModelGraph.ITermEnumerator enumerator = this.GetTermEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        global::ModelGraph.DataUnit unit = enumerator.Current();
                        array.SetValue(unit, index++);
                    }
                }
                finally
                {
                    // The enumerator is released in the finally block even when SetValue fails
                    // part way through.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

			public global::ModelGraph.ITermEnumerator GetTermEnumerator()
			{
                return new global::ModelGraph.ChangeArgs.ContextEnumerator(owner);
			}

            public IEnumerator GetEnumerator2()
			{
                // Unlike GetTermEnumerator and IEnumerable.GetEnumerator, which use the context
                // enumerator, this yields only the units stored in transactTable.
                return owner.transactTable.Values.GetEnumerator();
			}

            IEnumerator IEnumerable.GetEnumerator()
			{
                return new global::ModelGraph.ChangeArgs.ContextEnumerator(owner);
			}
		}

		/// <summary>
		/// Represents a simulation unit.
		/// </summary>
		protected class TransactOnlyUnit : global::ModelGraph.ChangeArgs.ContextUnit
		{
            private string unitName;
            private TransactScope owner;

			/// <summary>
			/// Initializes a new unit with the specified parent and name.
			/// </summary>
            public TransactOnlyUnit(TransactScope owner, string unitName) : base(new global::Scoping.PlainNode(owner, "(calc)"))
			{
                // The base unit is attached to a new PlainNode named "(calc)" under this scope
                // rather than to the scope itself, while owner keeps the scope for the table
                // updates in Start and Dispose.
                this.unitName = unitName;
                this.owner = owner;
			}

			[SpecialName]
			public override string Name()
			{
                return this.unitName;
			}

			/// <summary>
			/// Assign the unit with the current model or submodel.
			/// </summary>
            public override void Start()
			{
                // Hashtable.Add throws ArgumentException for a name already registered, so while
                // the unit is in the table it cannot be started again.
                owner.transactTable.Add(this.Name(), this);
				base.Start();
			}

			/// <summary>
			/// Remove the unit from the current model or submodel.
			/// </summary>
            public override void Dispose()
			{
                // Removing a name that is not present does nothing, so disposing after the entry
                // is gone leaves the table unchanged.
                owner.transactTable.Remove(this.Name());
				base.Dispose();
			}

			protected override global::CodeDomAdapters.CodeGenerator ComputeValue(bool flag)
			{
                return this.ReadValue(flag);
			}
		}
		
		/// <summary>
		/// Represents a local unit dictionary.
		/// </summary>
		[DefaultMember("Item")]
        protected class ScopeHiddenView : global::ModelGraph.ITermCollection, ICollection, IEnumerable
		{
            private TransactScope owner;

            public ScopeHiddenView(TransactScope owner)
			{
                this.owner = owner;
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
                    // Counts only this scope's local units; unlike TransactView it adds nothing
                    // from the parent.
                    return owner.hiddenTable.Count;
                }
            }

            [SpecialName]
            public global::ModelGraph.DataUnit Item(string name)
			{
                // ListDictionary returns null for a missing name, which Lookup treats as free to
                // allocate.
                return (global::ModelGraph.DataUnit)owner.hiddenTable[name];
			}

            [SpecialName]
            public global::ModelGraph.DataUnit Item(global::ModelGraph.UnitKey key)
			{
                return (global::ModelGraph.DataUnit)owner.hiddenTable[key.ToString()];
			}

            public bool ContainsName(string name)
			{
                return owner.hiddenTable.Contains(name);
			}

            public bool Contains(global::ModelGraph.UnitKey key)
			{
                return owner.hiddenTable.Contains(key.ToString());
			}

            public global::ModelGraph.DataUnit Find(string name)
			{
                // Find is the same as Lookup here: it always allocates, so a second Find for a
                // name already in the table throws instead of returning the existing unit.
                return this.Lookup(name);
			}

            public global::ModelGraph.DataUnit Find(global::ModelGraph.UnitKey key)
			{
                return this.Lookup(key);
			}

			public global::ModelGraph.DataUnit Lookup(string name)
			{
                global::ModelGraph.DataUnit unit = (global::ModelGraph.DataUnit)owner.hiddenTable[name];
                if (unit == null)
				{
					unit = new TransactScope.ScopeHiddenUnit(owner, name);
                    unit.Start();
				}
				else
				{
                    throw new InvalidOperationException("Hidden unit " + name + " cannot be allocated or resolved twice!");
				}
				return unit;
			}

            public global::ModelGraph.DataUnit Lookup(global::ModelGraph.UnitKey key)
			{
                // Keyed by the key's ToString text, so Item with that text as a name finds a unit
                // created here from the key.
                global::ModelGraph.DataUnit unit = (global::ModelGraph.DataUnit)owner.hiddenTable[key.ToString()];
                if (unit == null)
                {
                    unit = new TransactScope.ScopeHiddenUnit(owner, key.ToString());
                    unit.Start();
                }
                else
                {
                    string left = "Hidden unit ";
                    global::ModelGraph.UnitKey right = key;
                    string text;
                    if (key == null)
                    {
                        text = null;
                    }
                    else
                    {
                        text = right.ToString();
                    }
                    throw new InvalidOperationException(left + text + " cannot be allocated or resolved twice!");
                }
                return unit;
			}

            public void CopyTo(Array array, int index)
            {
                // Copies only the hidden units, in the order hiddenTable holds them.
                global::ModelGraph.ITermEnumerator enumerator = this.GetTermEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        global::ModelGraph.DataUnit unit = enumerator.Current();
                        array.SetValue(unit, index++);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

			public global::ModelGraph.ITermEnumerator GetTermEnumerator()
			{
                return new TransactScope.ScopeHiddenEnumerator(owner);
			}

            public IEnumerator GetEnumerator2()
			{
                return new TransactScope.ScopeHiddenEnumerator(owner);
			}

            IEnumerator IEnumerable.GetEnumerator()
			{
                return new TransactScope.ScopeHiddenEnumerator(owner);
			}
		}

		/// <summary>
		/// Represents a local unit in the parent.
		/// </summary>
		protected class ScopeHiddenUnit : global::ModelGraph.ChangeArgs.ContextUnit
		{
            /// <summary>
            /// The parent dispatcher.
            /// </summary>
            protected readonly TransactScope owner;
            /// <summary>
            /// The name of the unit.
            /// </summary>
            protected readonly string unitName;

			/// <summary>
			/// Initializes a new unit with the specified parent and name.
			/// </summary>
            public ScopeHiddenUnit(TransactScope owner, string unitName) : base(owner)
			{
                // Attached directly to the scope, unlike TransactOnlyUnit, which sits under a
                // "(calc)" node.
                this.owner = owner;
                this.unitName = unitName;
			}

            [SpecialName]
            public override string Name() {
                return this.unitName;
            }

			/// <summary>
			/// Assign the unit with the current model or submodel.
			/// </summary>
            public override void Start()
			{
                // ListDictionary.Add throws ArgumentException for a name already present, so the
                // table holds at most one unit per name.
                owner.hiddenTable.Add(this.Name(), this);
				base.Start();
			}

			/// <summary>
			/// Remove the unit from the current model or submodel.
			/// </summary>
			public override void Dispose()
            {
                // The table entry is removed before base disposal, so Item and Count stop seeing
                // the unit first.
                owner.hiddenTable.Remove(this.Name());
				base.Dispose();
			}
		}

		/// <summary>
		/// Represents an enumerator over the dictionary of local units.
		/// </summary>
		protected class ScopeHiddenEnumerator : global::ModelGraph.ITermEnumerator, IEnumerator
		{
            private IEnumerator inner;

            public ScopeHiddenEnumerator(TransactScope owner)
			{
                // Takes a live enumerator over hiddenTable's values; adding or removing an entry
                // afterwards makes the next MoveNext throw InvalidOperationException, as
                // ListDictionary enumerators do.
                inner = owner.hiddenTable.Values.GetEnumerator();
			}

            public void Reset() {
				this.inner.Reset();
			}

            public bool MoveNext() {
				return this.inner.MoveNext();
			}

			[SpecialName]
            public global::ModelGraph.DataUnit Current()
            {
                // Each value is cast to DataUnit; in this code hiddenTable receives only
                // ScopeHiddenUnit instances. Reading before the first MoveNext or after the last
                // throws InvalidOperationException.
                return (global::ModelGraph.DataUnit)this.inner.Current;
            }

            object IEnumerator.Current
			{
				get
                {
                    return this.inner.Current;
				}
			}
        }
	}
}
