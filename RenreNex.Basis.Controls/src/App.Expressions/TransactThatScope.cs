using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;

using global::System.Runtime.CompilerServices;

namespace App.Expressions
{
	/// <summary>
	/// This is the transactional implementation of the attribute resolver
	/// for the specific simulation computation.
	/// 
	/// In the transactional to do-model, it is assumed that usually the dependent
	/// attributes, called transactional attributes, do not need to be substituted.
	/// 
	/// In the transactional that-model, it is assumed that the dependent attributes
	/// never need to be substituted.
	/// </summary>
	public class TransactThatScope : global::CodeDomAdapters.ChangeNotice
	{
		/// <summary>
		/// Names starting with these prefixes are handled in transactTable. The match uses the
		/// current culture and is case-sensitive, since ignoreCase is false. All other names go to
		/// amo.
		/// </summary>
		private const string TransactPrefix = "transact.";
		private const string ThatPrefix = "that.";

		private global::ModelGraph.ITermCollection units, hiddenUnits;
        private IDictionary transactTable;
        private IDictionary hiddenTable;
        private string prefix;

		/// <summary>
		/// Initializes a new resolver for the specified model and its parent.
		/// </summary>
		public TransactThatScope(global::ModelGraph.ChangeArgs model, string prefix) : this(model, model.GetOwner(), prefix)
		{
		}

		/// <summary>
		/// Initializes a new resolver for the specified model and its parent.
		/// </summary>
        public TransactThatScope(global::ModelGraph.ChangeArgs model, global::ModelGraph.ChangeArgs parent, string prefix) : base(model, parent)
		{
            this.units = new TransactThatScope.TransactThatView(this);
            this.hiddenUnits = new TransactThatScope.HiddenView(this);
            // A Hashtable is used for the transactional units, which may be many. A ListDictionary
            // is used for the hidden units, which are kept in a short list.
            this.transactTable = new Hashtable();
            this.hiddenTable = new ListDictionary();
            this.prefix = prefix;
		}

		/// <summary>
		/// Whether the resolver creates the new transactional calculation units
		/// only dynamically and never proposes old (used) units for re-usage.
		/// 
		/// In the transactional that-model, the dynamically created units
		/// must never be a fragment of a computation.
		/// </summary>
        [SpecialName]
        public override bool IsCollapsed()
        {
            return true;
        }

		/// <summary>
		/// Whether the resolver prohibits the re-usage of units by other dispatchers,
		/// when there is no means to allocate the new unit locally. So that,
		/// it represents an input border of outer models.
		/// 
		/// In the transactional to do-model, the prohibiting dispatchers lead to 
		/// the isolation of the model with a dynamic transactional reference
		/// of its output. The prohibition is disabled if the calculation
		/// unit is spawned explicitly within this model as a fragment of a computation
		/// defined with the estimate primitive.
		/// 
		/// In the transactional that-model, it is impossible to enable this property.
		/// </summary>
        [SpecialName]
        public override bool IsTransactSpace()
        {
            return true;
        }

		/// <summary>
		/// Return a dictionary of simulation units, which must cache internally all units.
		/// </summary>
        [SpecialName]
        public override global::ModelGraph.ITermCollection Children()
        {
            return this.units;
        }

		/// <summary>
		/// Return a dictionary of local units, which must cache internally all the units.
		/// </summary>
        [SpecialName]
        public override global::ModelGraph.ITermCollection Value()
        {
            return this.hiddenUnits;
        }

        /// <summary>
        /// Return the fully qualified prefix.
        /// </summary>
        [SpecialName]
        public override string SegmentName()
        {
            return this.prefix;
        }

		/// <summary>
		/// Represents a dictionary of simulation units.
		/// </summary>
		[DefaultMember("Item")]
		public class TransactThatView : global::ModelGraph.ITermCollection, ICollection, IEnumerable
		{
            private TransactThatScope owner;

            public TransactThatView(TransactThatScope owner)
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
                    if (owner.GetParent() != null)
                    {
                        // Both local tables are counted together with the parent units only when
                        // g() exists; otherwise only the two tables are counted.
                        return owner.transactTable.Count + owner.hiddenTable.Count + owner.GetParent().Children().Count;
                    }
                    return (owner.transactTable.Count + this.owner.hiddenTable.Count);
                }
            }

			[SpecialName]
            public global::ModelGraph.DataUnit Item(string name)
			{
                if (name.StartsWith(TransactPrefix, false, Thread.CurrentThread.CurrentCulture) || name.StartsWith(ThatPrefix, false, Thread.CurrentThread.CurrentCulture))
                {
                    // A name that starts with a prefix always contains a dot, so Split gives at
                    // least 2 parts and this check never fires. For example, "that." splits into 2
                    // parts, with an empty second part.
                    if (name.Split('.').Length < 2)
                    {
                        throw new InvalidOperationException("The transact attribute " + name + " must have at least one sub-level name");
                    }
                    // Prefixed names are read only from transactTable, so a missing one gives null
                    // rather than falling back to the parent.
                    return (global::ModelGraph.DataUnit)owner.transactTable[name];
                }
                return owner.parent.Children().Item(name);
			}

			[SpecialName]
            public global::ModelGraph.DataUnit Item(global::ModelGraph.UnitKey key)
			{
				return this.Item(key.ToString());
			}

            public bool ContainsName(string name)
            {
                // Item can throw on a badly formed prefixed name, so ContainsName can throw as
                // well instead of returning false.
                return this.Item(name) != null;
            }

            public bool Contains(global::ModelGraph.UnitKey key)
			{
				return this.Item(key) != null;
			}

            public global::ModelGraph.DataUnit Find(string name)
			{
                if (name.StartsWith(TransactPrefix, false, Thread.CurrentThread.CurrentCulture) || name.StartsWith(ThatPrefix, false, Thread.CurrentThread.CurrentCulture))
                {
					global::ModelGraph.DataUnit unit = this.Item(name);
                    if (unit == null)
                    {
                        // A missing prefixed unit is created on demand, so Find never returns null
                        // for a prefixed name.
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
                if (name.StartsWith(TransactPrefix, false, Thread.CurrentThread.CurrentCulture) || name.StartsWith(ThatPrefix, false, Thread.CurrentThread.CurrentCulture))
                {
					if (name.Split('.').Length < 2)
					{
                        throw new InvalidOperationException("The transact attribute " + name + " must have at least one sub-level name");
					}
					// The term is everything after the first dot. For example, "that.a.b" gives
					// "a.b" and "transact.x" gives "x".
					string term = name.Substring(1 + name.IndexOf('.'));
                    global::ModelGraph.DataUnit unit = (global::ModelGraph.DataUnit)owner.transactTable[name];
                    if (unit == null)
					{
						unit = new TransactThatScope.TransactThatUnit(owner, name);
						// The unit is started, which registers it, before SetValue. Any work
						// SetValue triggers can therefore already find the unit by name.
						unit.Start();
						global::CodeDomAdapters.Expression expression;
						// The prefix decides the expression type: "transact." builds a
						// TransactFunction and "that." builds a ThatExpression, both over the same
						// term.
						if (!name.StartsWith(TransactPrefix, false, Thread.CurrentThread.CurrentCulture))
						{
							expression = new global::ModelExpressions.ThatExpression(term);
						}
						else
						{
							expression = new global::ModelExpressions.TransactFunction(term);
						}
						unit.SetValue(expression);
					}
					else
                    {
                        // Lookup only allocates; a prefixed name that is already in the table
                        // throws, while Find returns the existing unit.
                        throw new InvalidOperationException("The transact attribute " + name + " cannot be allocated twice");
                    }
					return unit;
				}
                return owner.parent.Children().Lookup(name);
			}

			public global::ModelGraph.DataUnit Lookup(global::ModelGraph.UnitKey key)
			{
				return this.Lookup(key.ToString());
			}

            public void CopyTo(Array array, int index)
            {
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
                return new global::ModelGraph.ChangeArgs.ContextEnumerator(owner);
			}

            public IEnumerator GetEnumerator2()
			{
                // GetEnumerator2 yields only the transactional units, unlike the term enumerator,
                // which walks the whole owner context.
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
		protected class TransactThatUnit : global::ModelGraph.ChangeArgs.ContextUnit
		{
            private string unitName;
            private TransactThatScope owner;

			/// <summary>
			/// Initializes a new unit with the specified parent and name.
			/// </summary>
            public TransactThatUnit(TransactThatScope owner, string unitName) : base(new global::Scoping.PlainNode(owner, "(calc)"))
			{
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
                owner.transactTable.Add(this.Name(), this);
				base.Start();
			}

			/// <summary>
			/// Remove the unit from the current model or submodel.
			/// </summary>
            public override void Dispose()
			{
                owner.transactTable.Remove(this.Name());
				base.Dispose();
			}

			protected override global::CodeDomAdapters.CodeGenerator ComputeValue(bool flag)
			{
                // The value is read through the DataUnit base.
                return this.ReadValue(flag);
			}
		}

		/// <summary>
		/// Represents a local units dictionary.
		/// </summary>
		[DefaultMember("Item")]
		protected class HiddenView : global::ModelGraph.ITermCollection, ICollection, IEnumerable
		{
            private TransactThatScope owner;

            public HiddenView(TransactThatScope owner)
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
                    return owner.hiddenTable.Count;
                }
            }

            [SpecialName]
            public global::ModelGraph.DataUnit Item(string name)
			{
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

            /// <summary>
            /// For hidden units Find is the same as Lookup, so looking up an existing name throws
            /// instead of returning the unit.
            /// </summary>
            public global::ModelGraph.DataUnit Find(string name)
			{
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
					unit = new TransactThatScope.HiddenUnit(owner, name);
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
                global::ModelGraph.DataUnit unit = (global::ModelGraph.DataUnit)owner.hiddenTable[key.ToString()];
                if (unit == null)
                {
                    unit = new TransactThatScope.HiddenUnit(owner, key.ToString());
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
                return new TransactThatScope.HiddenEnumerator(owner);
			}

            public IEnumerator GetEnumerator2()
			{
                return new TransactThatScope.HiddenEnumerator(owner);
			}

            IEnumerator IEnumerable.GetEnumerator()
			{
                return new TransactThatScope.HiddenEnumerator(owner);
			}
		}

		/// <summary>
		/// Represents a local unit in the parent.
		/// </summary>
		protected class HiddenUnit : global::ModelGraph.ChangeArgs.ContextUnit
		{
            /// <summary>
            /// The parent dispatcher.
            /// </summary>
            protected readonly TransactThatScope owner;
            /// <summary>
            /// The name of the unit.
            /// </summary>
            protected readonly string unitName;

			/// <summary>
			/// Initializes a new unit with the specified parent and name.
			/// </summary>
            public HiddenUnit(TransactThatScope owner, string unitName) : base(owner)
			{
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
                // This registers the unit in the hidden table, which the owner's unit count
                // includes.
                owner.hiddenTable.Add(this.Name(), this);
				base.Start();
			}

			/// <summary>
			/// Remove the unit from the current model or submodel.
			/// </summary>
			public override void Dispose()
            {
                owner.hiddenTable.Remove(this.Name());
				base.Dispose();
			}
		}

		/// <summary>
		/// Represents an enumerator over the dictionary of local units.
		/// </summary>
		protected class HiddenEnumerator : global::ModelGraph.ITermEnumerator, IEnumerator
		{
            private IEnumerator inner;

            public HiddenEnumerator(TransactThatScope owner)
			{
                // This walks the live hidden table; changing that table while enumerating breaks
                // the enumeration.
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
