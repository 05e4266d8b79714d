/*
 * Struct that bundles a statement array, a statement collection and an expression array. The
 * accessor methods return each of them as stored, without copying, so changes made by a caller
 * affect the values held here.
 */
using System.CodeDom;
#nullable disable

namespace ModelGraph
{
	public struct StatementBlock
	{
		private CodeStatement[] values;
		private CodeStatementCollection blockStmts;
		private CodeExpression[] dependencies;

		public StatementBlock(CodeStatement[] values, CodeStatementCollection blockStmts, CodeExpression[] dependencies)
		{
			this.values = values;
			this.blockStmts = blockStmts;
			this.dependencies = dependencies;
		}

		public CodeStatement[] Statements()
		{
			return values;
		}

		public CodeStatementCollection StatementCollection()
		{
			return blockStmts;
		}

		public CodeExpression[] Expressions()
		{
			return dependencies;
		}
	}
}
