/*
 * Holds a root operator node in the syntax tree, keeping two code blocks in the inherited fields
 * cek and cel plus a private flag cem. Kind and ToString answer without reading that state, while
 * translation, target creation, Category, every Emit method and Materialize throw
 * NotSupportedException, so tree walkers must not send this node down those paths.
 */
using System;
using System.CodeDom;

using E;

namespace Syntax
{
	public class RootNode: Node
	{
		/// <summary>
		/// Left false by the public constructor; only the private constructor can set it, and no
		/// shown member reads it.
		/// </summary>
		private bool cem;
		public RootNode(global::a.CodeBlock n, global::a.CodeBlock arg): base() // (... root ...) arg
		{
			cek = n;
			cel = arg;
			cem = false;
		}

		/// <summary>
		/// Matches the public constructor but lets the caller pick the flag, and only this class
		/// can call it.
		/// </summary>
		private RootNode(global::a.CodeBlock n, global::a.CodeBlock arg, bool b): base()
		{
			cek = n;
			cel = arg;
			cem = b;
		}


		public override global::b.Expression Translate(global::a.CodeBlock n)
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		public override global::b.Expression TranslateChecked(global::a.CodeBlock n)
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		public override global::a.Target CreateTarget()
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		/// <summary>
		/// Returns NodeKind.afx for every instance, whatever the stored blocks hold.
		/// </summary>
		public override global::a.NodeKind Kind()
		{
			return global::a.NodeKind.afx;
		}

		public override global::a.NodeKind Category()
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		public override void EmitMembers (CodeTypeMemberCollection c, global::a.GeneratorOptions e)
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		public override void EmitStatements (CodeStatementCollection c, global::a.GeneratorOptions e)
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		public override void EmitStatementsAt (CodeStatementCollection c, global::a.GeneratorOptions e, int flag)
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		public override void EmitStatement(CodeStatementCollection c, global::a.GeneratorOptions e)
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		public override void EmitInitializers (CodeStatementCollection c, global::a.GeneratorOptions e)
		{
			throw new NotSupportedException("Yet not supported the root() operator");
		}

		public override string ToString()
		{
			return "(... root ...)";
		}

		public override global::b.IEvalResult Materialize()
		{
			throw new System.NotSupportedException();
		}
	}
}
