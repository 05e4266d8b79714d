using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;

using global::System.Runtime.CompilerServices;

namespace App.Expressions
{
	/// <summary>
	/// A named partial definition that holds the local units of a computation, such as its
	/// "(value)" unit. Names are resolved in the enclosing definition; the local units are
	/// reached through Value().
	/// </summary>
	public class ProcessBuilder : global::CodeDomAdapters.ChangeNotice
	{
		private global::ModelGraph.ITermCollection localUnits;

		private IDictionary table;
		private string name;

		/// <summary>
		/// Initializes a new definition with the specified name inside the specified one.
		/// </summary>
		public ProcessBuilder(global::ModelGraph.ChangeArgs context, string name) : this(context, context.GetOwner(), name)
		{
		}

		/// <summary>
		/// Initializes a new definition with the specified name inside the specified one and
		/// owned by the specified root definition.
		/// </summary>
		public ProcessBuilder(global::ModelGraph.ChangeArgs context, global::ModelGraph.ChangeArgs rootContext, string name) : base(context, rootContext)
		{
			this.localUnits = new ProcessBuilder.LocalView(this);
			this.table = new HybridDictionary();
			this.name = name;
		}

		/// <summary>
		/// Names are resolved in the enclosing definition.
		/// </summary>
		[SpecialName]
		public override global::ModelGraph.ITermCollection Children()
		{
			return parent.Children();
		}

		/// <summary>
		/// Return the local units of the definition.
		/// </summary>
		[SpecialName]
		public override global::ModelGraph.ITermCollection Value()
		{
			return localUnits;
		}

		[SpecialName]
		public override string SegmentName()
		{
			return name;
		}

		/// <summary>
		/// Represents the local units, created by name on request.
		/// </summary>
		[DefaultMember("Item")]
		protected class LocalView : global::ModelGraph.ITermCollection, ICollection, IEnumerable
		{
			private ProcessBuilder owner;

			public LocalView(ProcessBuilder owner)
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
				return (global::ModelGraph.DataUnit)owner.table[name];
			}

			[SpecialName]
			public global::ModelGraph.DataUnit Item(global::ModelGraph.UnitKey key)
			{
				return this.Item(key.ToString());
			}

			public bool ContainsName(string name)
			{
				return owner.table.Contains(name);
			}

			public bool Contains(global::ModelGraph.UnitKey key)
			{
				return this.ContainsName(key.ToString());
			}

			/// <summary>
			/// Returns the existing unit or creates and starts a new one.
			/// </summary>
			public global::ModelGraph.DataUnit Find(string name)
			{
				global::ModelGraph.DataUnit unit = this.Item(name);
				if (unit == null)
				{
					unit = this.Lookup(name);
				}
				return unit;
			}

			public global::ModelGraph.DataUnit Find(global::ModelGraph.UnitKey key)
			{
				return this.Find(key.ToString());
			}

			/// <summary>
			/// Creates and starts a new unit; a name that is already present throws.
			/// </summary>
			public global::ModelGraph.DataUnit Lookup(string name)
			{
				if (owner.table.Contains(name))
				{
					throw new InvalidOperationException("Unit " + name + " cannot be allocated twice!");
				}
				global::ModelGraph.DataUnit unit = new ProcessBuilder.LocalUnit(owner, name);
				unit.Start();
				return unit;
			}

			public global::ModelGraph.DataUnit Lookup(global::ModelGraph.UnitKey key)
			{
				return this.Lookup(key.ToString());
			}

			public void CopyTo(Array array, int index)
			{
				foreach (object unit in owner.table.Values)
				{
					array.SetValue(unit, index++);
				}
			}

			public global::ModelGraph.ITermEnumerator GetTermEnumerator()
			{
				return new ProcessBuilder.LocalEnumerator(owner);
			}

			public IEnumerator GetEnumerator2()
			{
				return new ProcessBuilder.LocalEnumerator(owner);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new ProcessBuilder.LocalEnumerator(owner);
			}
		}

		/// <summary>
		/// Represents a local unit of the definition.
		/// </summary>
		protected class LocalUnit : global::ModelGraph.ChangeArgs.ContextUnit
		{
			private readonly ProcessBuilder owner;
			private readonly string unitName;

			public LocalUnit(ProcessBuilder owner, string unitName) : base(owner)
			{
				this.owner = owner;
				this.unitName = unitName;
			}

			[SpecialName]
			public override string Name()
			{
				return this.unitName;
			}

			public override void Start()
			{
				owner.table.Add(this.Name(), this);
				base.Start();
			}

			public override void Dispose()
			{
				owner.table.Remove(this.Name());
				base.Dispose();
			}
		}

		/// <summary>
		/// Represents an enumerator over the local units.
		/// </summary>
		protected class LocalEnumerator : global::ModelGraph.ITermEnumerator, IEnumerator
		{
			private IEnumerator inner;

			public LocalEnumerator(ProcessBuilder owner)
			{
				inner = owner.table.Values.GetEnumerator();
			}

			public void Reset()
			{
				this.inner.Reset();
			}

			public bool MoveNext()
			{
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
