/*
 * Declares shared model-graph contracts. IExpressionNode renders a data unit into CodeDom
 * expressions, statements and declaration blocks. ITermCollection, ITermSequence and
 * ITermEnumerator give named or keyed lookup and typed enumeration of data units. The rest are
 * event and visitor delegates and enums whose members are numbered explicitly from 0.
 */
using System.CodeDom;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ModelGraph
{
	public delegate void ChangeHandler(object sender, global::CodeDomAdapters.TrackedSet set);
	public interface IExpressionNode
	{
		/// <summary>
		/// SpecialName marks these getter-style methods for special treatment by tools; in C# they
		/// are still called as ordinary methods.
		/// </summary>
		[SpecialName] global::ModelGraph.IExpressionNode Next();
		bool Matches(global::ModelGraph.IExpressionNode node);
		[SpecialName] int Depth();
		[SpecialName] int Rank();
		[SpecialName] global::ModelGraph.DataUnit Current();
		[SpecialName] global::CodeDomAdapters.ModelCollection Owner();
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types, int index);
		System.CodeDom.CodeExpression RenderIndexed(global::ModelGraph.SimulationCodeTypes types, int index);
		System.CodeDom.CodeExpression RenderSigned(global::ModelGraph.SimulationCodeTypes types, int index);
		System.CodeDom.CodeExpression RenderOffset(int index);
		System.CodeDom.CodeExpression RenderUnsigned(global::ModelGraph.SimulationCodeTypes types, int index);
		System.CodeDom.CodeExpression RenderReversed(global::ModelGraph.SimulationCodeTypes types, int index);
		System.CodeDom.CodeExpression RenderShifted(global::ModelGraph.SimulationCodeTypes types, int index);
		System.CodeDom.CodeExpression RenderSize(int index);
		System.CodeDom.CodeExpression RenderTerm(global::ModelGraph.SimulationCodeTypes types);
		System.CodeDom.CodeExpression RenderTermAlt(global::ModelGraph.SimulationCodeTypes types);
		/// <summary>
		/// Arguments and Parameters return arrays of CodeDom expressions rather than single
		/// expressions.
		/// </summary>
		System.CodeDom.CodeExpression[] Arguments();
		System.CodeDom.CodeExpression[] Parameters();
		System.CodeDom.CodeExpression RenderWith(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression value);
		System.CodeDom.CodeExpression RenderWithArgs(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] arguments, System.CodeDom.CodeExpression value);
		System.CodeDom.CodeExpression RenderWithArgsAt(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] arguments, System.CodeDom.CodeExpression value, int index);
		System.CodeDom.CodeExpression RenderList(System.CodeDom.CodeExpression[] arguments, System.CodeDom.CodeExpression value);
		System.CodeDom.CodeExpression RenderListAt(System.CodeDom.CodeExpression[] arguments, System.CodeDom.CodeExpression value, int index);
		System.CodeDom.CodeTypeReference ResolveType(System.CodeDom.CodeTypeReference type);
		System.CodeDom.CodeStatement[] RenderTyped(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression value, System.CodeDom.CodeTypeReference type);
		System.CodeDom.CodeStatement[] RenderTypedArgs(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] arguments, System.CodeDom.CodeTypeReference[] argumentTypes);
		global::ModelGraph.StatementBlock Declare(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression value, System.CodeDom.CodeTypeReference type);
		global::ModelGraph.StatementBlock DeclareArgs(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] arguments, System.CodeDom.CodeTypeReference[] argumentTypes);
		global::ModelGraph.StatementBlock DefineAll(global::ModelGraph.SimulationCodeTypes types);
		global::ModelGraph.StatementBlock DeclareAll(global::ModelGraph.SimulationCodeTypes types);
		System.CodeDom.CodeStatement[] Assign(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression value);
		System.CodeDom.CodeStatement[] AssignAll(global::ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] arguments);
	}
	public interface IRunnable
	{
		void Run();
	}
	public delegate void BlockHandler(object sender, global::ModelGraph.ChangeArgs args);
	/// <summary>
	/// Explicit consecutive values from 0 fix each member's number, so reordering members keeps
	/// stored or cast values stable; any int still casts to the enum even if no member matches.
	/// </summary>
	public enum Direction
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
	}
	/// <summary>
	/// Adds a DataUnit-typed Current() method beside the object-typed Current property inherited
	/// from IEnumerator.
	/// </summary>
	public interface ITermEnumerator : System.Collections.IEnumerator
	{
		[SpecialName] global::ModelGraph.DataUnit Current();
	}
	/// <summary>
	/// Returns true or false for each unit it is given, for callers that filter units.
	/// </summary>
	public delegate bool TermPredicate(global::ModelGraph.DataUnit unit);
	/// <summary>
	/// Names Item as the default member for reflection and for languages that read
	/// DefaultMemberAttribute; C# callers call the Item methods by name.
	/// </summary>
	[DefaultMember("Item")]
	public interface ITermCollection : System.Collections.ICollection, System.Collections.IEnumerable
	{
		/// <summary>
		/// Item, Find and Lookup each come in a string-name overload and a UnitKey overload.
		/// </summary>
		[SpecialName] global::ModelGraph.DataUnit Item(string name);
		[SpecialName] global::ModelGraph.DataUnit Item(global::ModelGraph.UnitKey key);
		bool ContainsName(string name);
		bool Contains(global::ModelGraph.UnitKey key);
		global::ModelGraph.DataUnit Find(string name);
		global::ModelGraph.DataUnit Find(global::ModelGraph.UnitKey key);
		global::ModelGraph.DataUnit Lookup(string name);
		global::ModelGraph.DataUnit Lookup(global::ModelGraph.UnitKey key);
		/// <summary>
		/// A default interface member: implementers that do not override CreateUnit get
		/// Lookup(name) behaviour for it.
		/// </summary>
		global::ModelGraph.DataUnit CreateUnit(string name) => Lookup(name);
		global::ModelGraph.ITermEnumerator GetTermEnumerator();
		/// <summary>
		/// A separate untyped enumerator method beside the GetEnumerator that ICollection and
		/// IEnumerable require.
		/// </summary>
		System.Collections.IEnumerator GetEnumerator2();
	}
	/// <summary>
	/// Delivers the unit together with an IRunnable.
	/// </summary>
	public delegate void TermHandler(object sender, global::ModelGraph.DataUnit unit, global::ModelGraph.IRunnable runnable);
	public delegate void TermAssignHandler(object sender, global::ModelGraph.DataUnit unit, object value);
	public enum Level
	{
		Value0 = 0,
		Value1 = 1,
	}
	public enum Category
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5,
		Value6 = 6,
		Value7 = 7,
	}
	public enum Stage
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
	}
	public enum Phase
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5,
	}
	/// <summary>
	/// A single-member enum: its only named value is 0.
	/// </summary>
	public enum Unit2
	{
		Value0 = 0,
	}
	/// <summary>
	/// Status.Value4 is the category that both storage queue length computation classes give their
	/// value units through SetCategory.
	/// </summary>
	public enum Status
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
	}
	public delegate void BlockVisitor(object sender, global::ModelGraph.ChangeArgs args, global::ModelGraph.IRunnable runnable);
	public delegate void KeyHandler(object sender, global::App.Expressions.ModelingSystem events);
	public delegate void KeyedVisitor(object sender, global::App.Expressions.ModelingSystem events, global::ModelGraph.IRunnable runnable);
	public interface ITermSequence : System.Collections.IEnumerable
	{
		global::ModelGraph.ITermEnumerator GetTermEnumerator();
	}
	public delegate void TermAction(object sender, global::ModelGraph.DataUnit unit);
	/// <summary>
	/// These three delegates share one signature but are distinct types: a method group converts to
	/// any of them, but an instance of one cannot be assigned to another without wrapping.
	/// </summary>
	public delegate void PairAction(object sender, global::ModelGraph.DataUnit first, global::ModelGraph.DataUnit second);
	public delegate void PairCallback(object sender, global::ModelGraph.DataUnit first, global::ModelGraph.DataUnit second);
	public delegate void PairHandler(object sender, global::ModelGraph.DataUnit first, global::ModelGraph.DataUnit second);
	public enum Option
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
	}
	public enum Mark
	{
		Value0 = 0,
	}
	/// <summary>
	/// Sixteen members, valued 0 through 15.
	/// </summary>
	public enum Symbol
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5,
		Value6 = 6,
		Value7 = 7,
		Value8 = 8,
		Value9 = 9,
		Value10 = 10,
		Value11 = 11,
		Value12 = 12,
		Value13 = 13,
		Value14 = 14,
		Value15 = 15,
	}
	public enum Tag
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
	}
	public enum Kind
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5,
		Value6 = 6,
	}
	/// <summary>
	/// Fourteen members, valued 0 through 13.
	/// </summary>
	public enum Grade
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5,
		Value6 = 6,
		Value7 = 7,
		Value8 = 8,
		Value9 = 9,
		Value10 = 10,
		Value11 = 11,
		Value12 = 12,
		Value13 = 13,
	}
}
