/*
 * Declares contracts for binding index arguments into code generators and for two collections of
 * DataUnits that are also model collections and term sequences. IMutableSet supplies AddUnit and
 * Append as default members that forward to Add, so implementers need to write only Add.
 * IKeyedCollection exposes lookups, membership tests and edits, either by Domain key or by unit.
 */
using System.CodeDom;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace App.Expressions
{
	public interface IIndexBinder : global::Core.ICodeGenerator
	{
		/// <summary>
		/// Takes the simulation's code types and the CodeDom argument expressions and yields a
		/// further generator bound to those arguments.
		/// </summary>
		global::Core.ICodeGenerator BindArguments(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] arguments);
	}
	public interface IMutableSet : global::CodeDomAdapters.ModelCollection, global::ModelGraph.ITermSequence, System.Collections.IEnumerable, System.Collections.ICollection
	{
		bool Contains(global::ModelGraph.DataUnit unit);
		void Add(global::ModelGraph.DataUnit unit);
		void Remove(global::ModelGraph.DataUnit unit);
		void Clear();
		/// <summary>
		/// Default interface members: an implementer that does not override them routes both names
		/// through its own Add.
		/// </summary>
		void AddUnit(global::ModelGraph.DataUnit unit) => Add(unit);
		void Append(global::ModelGraph.DataUnit unit) => Add(unit);
	}
	/// <summary>
	/// DefaultMember together with the SpecialName Item method presents Item as the type's default,
	/// indexer-like member keyed by Domain.
	/// </summary>
	[DefaultMember("Item")]
	public interface IKeyedCollection : global::CodeDomAdapters.ModelCollection, global::ModelGraph.ITermSequence, System.Collections.IEnumerable, System.Collections.ICollection
	{
		[SpecialName] global::ModelGraph.DataUnit Item(global::App.Expressions.Domain key);
		global::ModelGraph.DataUnit Lookup(global::App.Expressions.Domain key);
		bool ContainsKey(global::App.Expressions.Domain key);
		bool Contains(global::ModelGraph.DataUnit unit);
		bool IsKeyActive(global::App.Expressions.Domain key);
		bool Remove2(global::ModelGraph.DataUnit unit);
		bool HasKey(global::App.Expressions.Domain key);
		bool Contains2(global::ModelGraph.DataUnit unit);
		bool IsPresent(global::App.Expressions.Domain key);
		bool IsPresent(global::ModelGraph.DataUnit unit);
		bool Has(global::App.Expressions.Domain key);
		bool Has(global::ModelGraph.DataUnit unit);
		void Insert(global::App.Expressions.Domain key);
		void Insert(global::ModelGraph.DataUnit unit);
		void RemoveAt(global::App.Expressions.Domain key);
		void Remove(global::ModelGraph.DataUnit unit);
		void Append(global::App.Expressions.Domain key);
		void Append(global::ModelGraph.DataUnit unit);
		void Clear(global::App.Expressions.Domain key);
		void Clear(global::ModelGraph.DataUnit unit);
	}
}
