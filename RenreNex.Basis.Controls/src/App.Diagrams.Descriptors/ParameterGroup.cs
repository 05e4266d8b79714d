using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace App.Diagrams.Descriptors
{
	/// <summary>
	/// The variables of a scope (a page), which a chart may plot: their equations, the links of
	/// the model between them, and the keys the nodes of the variables are known by. A variable
	/// added, removed or changed is told by its own event.
	/// </summary>
	public class ParameterGroup
	{
		private static readonly ConditionalWeakTable<object, ParameterGroup> sets = new ConditionalWeakTable<object, ParameterGroup>();

		private readonly List<EquationModel> variables = new List<EquationModel>();
		private readonly List<KeyValuePair<EquationModel, EquationModel>> links = new List<KeyValuePair<EquationModel, EquationModel>>();
		private readonly List<Entry> entries = new List<Entry>();
		private EventHandler changed;
		private EventHandler removed;
		private EventHandler added;
		private EventHandler reset;

		/// <summary>
		/// The variables of a scope; a scope has one set.
		/// </summary>
		public static ParameterGroup Of(object scope)
		{
			return sets.GetValue(scope, key => new ParameterGroup());
		}

		public IList<EquationModel> Variables
		{
			get { return variables.AsReadOnly(); }
		}

		/// <summary>
		/// The variable of the given name, or null.
		/// </summary>
		public EquationModel Find(string name)
		{
			return variables.Find(variable => variable.Name == name);
		}

		/// <summary>
		/// Whether a link of the model goes from a variable to another.
		/// </summary>
		public bool IsLinked(EquationModel from, EquationModel to)
		{
			return links.Contains(new KeyValuePair<EquationModel, EquationModel>(from, to));
		}

		public void Add(EquationModel variable)
		{
			variables.Add(variable);
			variable.AddChanged(OnVariableChanged);
			variable.AddKeyChanged(OnVariableChanged);
			added?.Invoke(this, EventArgs.Empty);
		}

		public void Remove(EquationModel variable)
		{
			if (variables.Remove(variable))
			{
				variable.RemoveChanged(OnVariableChanged);
				variable.RemoveKeyChanged(OnVariableChanged);
				removed?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Link(EquationModel from, EquationModel to)
		{
			links.Add(new KeyValuePair<EquationModel, EquationModel>(from, to));
			added?.Invoke(this, EventArgs.Empty);
		}

		public void Unlink(EquationModel from, EquationModel to)
		{
			if (links.Remove(new KeyValuePair<EquationModel, EquationModel>(from, to)))
			{
				removed?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Knows a node by a key until the entry is removed; the entry is the node's before the
		/// change is told.
		/// </summary>
		public void Register(IComparable key, ref Entry entry)
		{
			entry = new Entry(this, key);
			entries.Add(entry);
			changed?.Invoke(this, EventArgs.Empty);
		}

		private void OnVariableChanged(object sender, EventArgs e)
		{
			changed?.Invoke(this, EventArgs.Empty);
		}

		public void AddChanged(EventHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(EventHandler handler)
		{
			changed -= handler;
		}

		public void AddRemoved(EventHandler handler)
		{
			removed += handler;
		}

		public void RemoveRemoved(EventHandler handler)
		{
			removed -= handler;
		}

		public void AddAdded(EventHandler handler)
		{
			added += handler;
		}

		public void RemoveAdded(EventHandler handler)
		{
			added -= handler;
		}

		public void AddReset(EventHandler handler)
		{
			reset += handler;
		}

		public void RemoveReset(EventHandler handler)
		{
			reset -= handler;
		}

		/// <summary>
		/// A node known by a key in a set.
		/// </summary>
		public sealed class Entry
		{
			private readonly ParameterGroup owner;
			private IComparable key;

			internal Entry(ParameterGroup owner, IComparable key)
			{
				this.owner = owner;
				this.key = key;
			}

			/// <summary>
			/// The number of the other nodes known by the same key.
			/// </summary>
			public int CountOthers()
			{
				return owner.entries.FindAll(other => other != this && other.key.CompareTo(key) == 0).Count;
			}

			/// <summary>
			/// The node is known by another key.
			/// </summary>
			public void Update(IComparable value)
			{
				key = value;
				owner.changed?.Invoke(owner, EventArgs.Empty);
			}

			public void Remove()
			{
				if (owner.entries.Remove(this))
				{
					owner.changed?.Invoke(owner, EventArgs.Empty);
				}
			}
		}
	}

	/// <summary>
	/// The key of a variable's node: its name in its scope.
	/// </summary>
	public sealed class ModelKey : IComparable
	{
		private readonly string name;
		private readonly object scope;

		public ModelKey(string name, object scope)
		{
			this.name = name;
			this.scope = scope;
		}

		/// <summary>
		/// Keys of one scope order by name; keys of different scopes are never equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			ModelKey other = (ModelKey)obj;
			if (!ReferenceEquals(scope, other.scope))
			{
				int byScope = (scope == null ? 0 : RuntimeHelpers.GetHashCode(scope)).CompareTo(other.scope == null ? 0 : RuntimeHelpers.GetHashCode(other.scope));
				return byScope != 0 ? byScope : 1;
			}
			return string.CompareOrdinal(name, other.name);
		}
	}
}
