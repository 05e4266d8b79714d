using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;

using global::System.Runtime.CompilerServices;

namespace App.Expressions
{
	/// <summary>
	/// This is the default implementation of the attribute resolver.
	/// </summary>
	public class SubstitutingScope : global::CodeDomAdapters.ChangeNotice
	{
		private global::ModelGraph.ITermCollection units;
		private global::ModelGraph.ITermCollection localUnits;

        private IDictionary table;
        private string prefix;
        private bool substituting;
		
		/// <summary>
		/// Initializes a new resolver for the specified model and its parent
		/// with the qualified name for all local attributes.
		/// </summary>
		public SubstitutingScope(global::ModelGraph.ChangeArgs model, string prefix) : this(model, model.GetOwner(), prefix, false)
		{
		}

        /// <summary>
        /// Initializes a new resolver for the specified model and its parent
        /// with the qualified name for all local attributes.
        /// </summary>
        public SubstitutingScope(global::ModelGraph.ChangeArgs model, string prefix, bool substituting) : this(model, model.GetOwner(), prefix, substituting)
        {
        }

        /// <summary>
        /// Initializes a new resolver for the specified model and its parent
        /// with the qualified name for all local attributes.
		/// </summary>
		public SubstitutingScope(global::ModelGraph.ChangeArgs model, global::ModelGraph.ChangeArgs parent, string prefix): this(model, parent, prefix, false)
		{
		}

        /// <summary>
        /// Initializes a new resolver for the specified model and its parent
        /// with the qualified name for all local attributes.
        /// </summary>
        public SubstitutingScope(global::ModelGraph.ChangeArgs model, global::ModelGraph.ChangeArgs parent, string prefix, bool substituting) : base(model, parent)
        {
            // Each view holds only a back reference to this scope and reads the live table, so
            // there is no copy of units to keep in sync.
            this.units = new SubstitutingScope.UnitView(this);
            this.localUnits = new SubstitutingScope.EntryView(this);
            // The table must exist before any unit is started, because SubstitutedUnit.Start adds
            // itself to it and would fail on a missing table.
            table = this.CreateTable();
            this.prefix = prefix;
            this.substituting = substituting;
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
        /// Return a dictionary of local units.
        /// </summary>
        [SpecialName]
        public override global::ModelGraph.ITermCollection Value()
        {
            return localUnits;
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
        /// Whether simulation units can dynamically substitute the value factories of the local units.
        /// </summary>
        [SpecialName]
        public bool IsSubstituting()
        {
            return substituting;
        }

        /// <summary>
		/// Create a dictionary that will contain the caching units with unique names.
		/// The dictionary may be sensitive to the case of letters.
		/// </summary>
        protected virtual IDictionary CreateTable()
        {
            // HybridDictionary keeps a small list and switches to a hash table as it grows, and
            // its keys are case-sensitive; override this method to change lookup or case rules.
            return new HybridDictionary();
        }

        /// <summary>
        /// Return a value indicating whether the two units belong to different initialization owners.
        /// </summary>
        protected virtual bool AreDifferent(global::ModelGraph.DataUnit first, global::ModelGraph.DataUnit second)
        {
            // Two units differ only when their init owners are different objects; equal but
            // separate owners still count as different.
            return !object.ReferenceEquals(first.GetInitOwner(), second.GetInitOwner());
        }

        /// <summary>
        /// Return the function call which was left by the simulation unit to restore itself by the parent.
        /// </summary>
        public static string SubstituteName(global::ModelGraph.DataUnit unit)
		{
            // For example, a unit whose id is 42 yields "(substitute-42)".
            return "(substitute-" + unit.GetId().ToString() + ")";
        }

        /// <summary>
        /// Represents a dictionary of simulation units.
        /// </summary>
        [DefaultMember("Item")]
		protected class UnitView : global::ModelGraph.ITermCollection, ICollection, IEnumerable
		{
            private SubstitutingScope owner;

            public UnitView(SubstitutingScope owner)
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
                    // The count adds the local table and the units of g(), while lookups go to
                    // amo, so the count may not match what Item and Find can reach.
                    return owner.Value().Count + owner.GetParent().Children().Count;
                }
            }

            [SpecialName]
            public global::ModelGraph.DataUnit Item(string name)
            {
                // Name and key lookups in this view go to the parent scope; only Find by name
                // reaches a local unit first.
                return owner.parent.Children().Item(name);
            }

            [SpecialName]
            public global::ModelGraph.DataUnit Item(global::ModelGraph.UnitKey key)
            {
                return owner.parent.Children().Item(key);
            }

            public bool ContainsName(string name)
            {
                return owner.parent.Children().ContainsName(name);
            }

            public bool Contains(global::ModelGraph.UnitKey key)
            {
                return owner.parent.Children().Contains(key);
            }

            /// <summary>
            /// A local unit of the name, such as an index of an array that the units beneath
            /// this scope read by its name, is found before a unit of the parent scope.
            /// </summary>
            public global::ModelGraph.DataUnit Find(string name)
            {
                return owner.localUnits.Item(name) ?? owner.parent.Children().Find(name);
            }

            public global::ModelGraph.DataUnit Find(global::ModelGraph.UnitKey key)
            {
                return owner.parent.Children().Find(key);
            }

            public global::ModelGraph.DataUnit Lookup(string name)
            {
                return owner.parent.Children().Lookup(name);
            }

            public global::ModelGraph.DataUnit Lookup(global::ModelGraph.UnitKey key)
            {
                return owner.parent.Children().Lookup(key);
            }

            /// <summary>
            /// Units are written from the given index onward with no check against the array
            /// length, so a short array throws part way through.
            /// </summary>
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
                // Term enumeration walks the owner context, but GetEnumerator2 walks only the
                // local units, so the two can yield different sets.
                return new global::ModelGraph.ChangeArgs.ContextEnumerator(owner);
            }

            public IEnumerator GetEnumerator2()
            {
                return owner.Value().GetTermEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
			{
                return new global::ModelGraph.ChangeArgs.ContextEnumerator(owner);
			}
		}

        /// <summary>
        /// Represents a dictionary of local units.
        /// </summary>
        [DefaultMember("Item")]
		protected class EntryView : global::ModelGraph.ITermCollection, ICollection, IEnumerable
		{
            private SubstitutingScope owner;

            public EntryView(SubstitutingScope owner)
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
                    return owner.table.Count;
                }
            }

            [SpecialName]
            public global::ModelGraph.DataUnit Item(string name)
            {
                // An absent name yields null rather than an exception, and Find and Lookup rely on
                // that.
                return (global::ModelGraph.DataUnit)owner.table[name];
            }

            [SpecialName]
            public global::ModelGraph.DataUnit Item(global::ModelGraph.UnitKey key)
            {
                // Keys are stored and matched by their ToString text, so two keys with equal text
                // name the same local unit.
                return (global::ModelGraph.DataUnit)owner.table[key.ToString()];
            }

            public bool ContainsName(string name)
            {
                return owner.table.Contains(name);
            }

            public bool Contains(global::ModelGraph.UnitKey key)
            {
                return owner.table.Contains(key.ToString());
            }

            /// <summary>
            /// Find returns an existing unit or creates and starts a new one, so repeated calls
            /// with one name yield the same unit.
            /// </summary>
            public global::ModelGraph.DataUnit Find(string name)
            {
                global::ModelGraph.DataUnit unit = this.Item(name);
                if (unit == null)
                {
                    unit = new SubstitutingScope.SubstitutedUnit(owner, name);
                    // Start registers the unit in the table, so a unit that is created but never
                    // started stays invisible to later lookups.
                    unit.Start();
                }
                return unit;
            }

            public global::ModelGraph.DataUnit Find(global::ModelGraph.UnitKey key)
            {
                global::ModelGraph.DataUnit unit = this.Item(key);
                if (unit == null)
                {
                    unit = new SubstitutingScope.SubstitutedUnit(owner, key.ToString());
                    unit.Start();
                }
                return unit;
            }

            /// <summary>
            /// Lookup allocates only; a second request for a name that is already present throws
            /// instead of returning the existing unit.
            /// </summary>
            public global::ModelGraph.DataUnit Lookup(string name)
            {
                global::ModelGraph.DataUnit unit = this.Item(name);
                if (unit == null)
                {
                    unit = new SubstitutingScope.SubstitutedUnit(owner, name);
                    unit.Start();
                }
                else
                {
                    throw new InvalidOperationException("Unit " + name + " cannot be allocated twice!");
                }
                return unit;
            }

            public global::ModelGraph.DataUnit Lookup(global::ModelGraph.UnitKey key)
            {
                global::ModelGraph.DataUnit unit = this.Item(key);
                if (unit == null)
                {
                    unit = new SubstitutingScope.SubstitutedUnit(owner, key.ToString());
                    unit.Start();
                }
                else
                {
                    string left = "Unit ";
                    global::ModelGraph.UnitKey right = key;
                    string text;
                    // The key cannot be null here, since key.ToString() was already called while
                    // looking it up.
                    if (key == null)
                    {
                        text = null;
                    }
                    else
                    {
                        text = right.ToString();
                    }
                    throw new InvalidOperationException(left + text + " cannot be allocated twice!");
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
                return new SubstitutingScope.EntryEnumerator(owner);
            }

            public System.Collections.IEnumerator GetEnumerator2()
            {
                return new SubstitutingScope.EntryEnumerator(owner);
            }

            IEnumerator IEnumerable.GetEnumerator()
			{
                return new SubstitutingScope.EntryEnumerator(owner);
			}
		}

        /// <summary>
        /// Represents a local unit.
        /// </summary>
		protected class SubstitutedUnit : global::ModelGraph.ChangeArgs.ContextUnit
		{
            /// <summary>
            /// The parent dispatcher.
            /// </summary>
            protected readonly SubstitutingScope owner;
            private string unitName;

			/// <summary>
			/// Initializes a new unit with the specified parent and name.
			/// </summary>
            public SubstitutedUnit(SubstitutingScope owner, string unitName) : base(owner)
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
                // The table is filled before base.Start runs, so anything started there can
                // already find this unit by name. A duplicate name makes Add throw before
                // base.Start.
                this.owner.table.Add(this.Name(), this);
                base.Start();
			}

			/// <summary>
			/// Remove the unit from the current model or submodel.
			/// </summary>
            public override void Dispose()
			{
                // The entry is removed before base.Dispose so that no lookup returns a unit that
                // is being torn down.
                this.owner.table.Remove(this.Name());
                base.Dispose();
			}

            /// <summary>
            /// In substituting mode this unit listens for links added to and removed from its init
            /// unit. In the other mode OnLinkAdded and OnLinkRemoved bind value handlers on this
            /// unit's own links instead.
            /// </summary>
            protected override void RaiseInitialized()
            {
                base.RaiseInitialized();
                if (this.owner.substituting)
                {
                    global::ModelGraph.DataUnit initUnit = this.GetInitUnit();
                    initUnit.AddInputAddedHandler(new global::ModelGraph.PairAction(this.HandleLinkAdded));
                    initUnit.AddInputRemovedHandler(new global::ModelGraph.PairAction(this.HandleLinkRemoved));
                }
            }

            /// <summary>
            /// Bind the sensitive state to the new simulation unit.
            /// </summary>
            protected override void OnInputAdded(global::ModelGraph.DataUnit unit)
            {
                if (!this.owner.substituting)
                {
                    // Each new link forwards assigned values into this unit; the handler is
                    // removed again in OnLinkRemoved.
                    unit.AddValueCallback(new global::ModelGraph.TermAssignHandler(this.HandleValueAssigned));
                }
                base.OnInputAdded(unit);
            }

            /// <summary>
            /// Unbind the sensitive state from the simulation unit.
            /// </summary>
            protected override void OnInputRemoved(global::ModelGraph.DataUnit unit)
			{
                if (!this.owner.substituting)
                {
                    // A fresh delegate over the same method is passed, which matches the one
                    // registered earlier by target and method.
                    unit.RemoveValueCallback(new global::ModelGraph.TermAssignHandler(this.HandleValueAssigned));
                }
                base.OnInputRemoved(unit);
			}

			/// <summary>
			/// Bind the sensitive state of a unit to another.
			/// </summary>
			private void HandleLinkAdded(object sender, global::ModelGraph.DataUnit unit, global::ModelGraph.DataUnit other)
            {
                if (this.owner.substituting)
                {
                    unit.AddValueCallback(new global::ModelGraph.TermAssignHandler(this.HandleValueAssigned));
                }
            }

			/// <summary>
			/// Unbind the sensitive state of a unit from another.
			/// </summary>
			private void HandleLinkRemoved(object sender, global::ModelGraph.DataUnit unit, global::ModelGraph.DataUnit other)
            {
                if (this.owner.substituting)
                {
                    unit.RemoveValueCallback(new global::ModelGraph.TermAssignHandler(this.HandleValueAssigned));
                }
            }

			/// <summary>
			/// Update the value that is calculated by the parent.
			/// </summary>
			private void HandleValueAssigned(object sender, global::ModelGraph.DataUnit unit, object value)
			{
                // A value assigned on a linked unit is passed on as this unit's value.
                this.OnValue(value);
			}

            /// <summary>
            /// Return the value by the specified computation, considering that the identical
            /// values can arrive when the computation is spawned in some dispatchers. If the
            /// values are different then the result is the indefinite value null.
            /// </summary>
            public override object Evaluate(object computation)
			{
                // In substituting mode the values are drawn from the inputs of the init unit, not
                // from this unit's own inputs.
                return this.ResolveValue(this.owner.substituting ? this.GetInitUnit() : this, computation);
			}

            /// <summary>
            /// Return the value by the specified computation, considering that the identical
            /// values can arrive when the computation is spawned in some dispatchers. If the
            /// values are different then the result is the indefinite value null.
            /// </summary>
            private object ResolveValue(global::ModelGraph.DataUnit unit, object computation)
			{
				// This combines the inputs. Nulls are ignored, equal values merge, and two unequal
				// non-null values give null. For example 5, null, 5 gives 5, and 5, 7 gives null.
				// With no inputs the result is null.
				object result = null;
                global::ModelGraph.ITermEnumerator enumerator = unit.GetInputs().GetTermEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        global::ModelGraph.DataUnit input = enumerator.Current();
                        // Inputs that share this unit's init owner are skipped, so a unit does not
                        // feed on its own initialization.
                        if (this.owner.AreDifferent(input, unit))
                        {
                            object obj = input.Evaluate(computation);
                            if (obj != null)
                            {
                                if (result == null)
                                {
                                    result = obj;
                                }
                                else if (!result.Equals(obj))
                                {
                                    result = null;
                                    // Once two values conflict the result stays null, so the loop
                                    // stops without evaluating the remaining inputs.
                                    break;
                                }
                            }
                        }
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
                return result;
			}
		}

        /// <summary>
        /// Represents an enumerator over the dictionary of local units.
        /// </summary>
		protected class EntryEnumerator : global::ModelGraph.ITermEnumerator, IEnumerator
		{
            private System.Collections.IEnumerator inner;

            public EntryEnumerator(SubstitutingScope owner)
			{
                // The enumerator walks the live table values; adding or removing units while it
                // runs breaks the enumeration.
                inner = owner.table.Values.GetEnumerator();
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
