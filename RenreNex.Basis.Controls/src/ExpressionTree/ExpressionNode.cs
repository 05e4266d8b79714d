using System.CodeDom;
using ExpressionSemantics;
using CodeExpressions;

namespace ExpressionTree
{
	/// <summary>
	/// A node of the generated model: it is placed in a unit, typed, written as a script, and emits
	/// the members and statements of the simulation iterator class.
	/// </summary>
	public abstract class ExpressionNode
	{
		protected ExpressionNode ()
		{
		}

		/// <summary>
		/// Place the node in the specified unit.
		/// </summary>
		public abstract ExpressionNode Generate (EvalContext unit);

		/// <summary>
		/// Place the node in the specified unit, after the nodes before it.
		/// </summary>
		public abstract ExpressionNode GenerateChained (EvalContext unit);

		/// <summary>
		/// The constant value of the node, or null.
		/// </summary>
		public abstract ExpressionInfo DescribeExpression ();

		/// <summary>
		/// The constant value of the node as a real number, or null.
		/// </summary>
		public virtual double? GetDoubleValue ()
		{
			ExpressionInfo info = DescribeExpression ();
			return info != null ? info.GetDouble () : null;
		}

		/// <summary>
		/// The constant value of the node as an integer, or null.
		/// </summary>
		public virtual int? GetIntValue ()
		{
			ExpressionInfo info = DescribeExpression ();
			return info != null && info.IsInteger () ? info.GetInteger () : null;
		}

		/// <summary>
		/// The type of the node, or an undefined type.
		/// </summary>
		public abstract TypeRef ResolveTargetEntity ();

		/// <summary>
		/// The type of the node; an ill-typed node throws a compilation error.
		/// </summary>
		public abstract TypeRef ResolveSourceEntity ();

		/// <summary>
		/// Write the node as a script with the specified prefix.
		/// </summary>
		public abstract string BuildBindScript (string prefix);

		/// <summary>
		/// Return a code expression that reads the node.
		/// </summary>
		public abstract ValueExpression CreateExpression ();

		/// <summary>
		/// Return a code expression that reads the node with the specified indices.
		/// </summary>
		public abstract ValueExpression CreateExpression (CodeExpression[] indices);

		/// <summary>
		/// The operand that the node stands for.
		/// </summary>
		public abstract Operand ResolveBlock ();

		public abstract void EmitTypeMembers (CodeTypeMemberCollection members, GenOptions options);

		public abstract void EmitStatements (CodeStatementCollection statements, GenOptions options);

		public abstract void EmitStatementsAt (CodeStatementCollection statements, GenOptions options, int index);

		public abstract void EmitDeclarations (CodeStatementCollection statements, GenOptions options);

		public abstract void EmitPostStatements (CodeStatementCollection statements, GenOptions options);
	}
}
