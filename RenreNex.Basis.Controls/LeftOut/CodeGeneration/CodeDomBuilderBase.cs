/*
 * Gives an abstract base in which each override shown throws NotSupportedException, so a derived
 * builder keeps the base visitor type but must replace every member it relies on. No state is
 * shared, and a member left unreplaced fails on its first call rather than returning a default.
 */
namespace CodeGeneration
{
    public abstract class CodeDomBuilderBase : C.CodeVisitor
    {
        /// <summary>
        /// Both child-creation methods refuse, so nested visiting needs a subclass to override
        /// both.
        /// </summary>
        public override C.CodeVisitor CreateChild(global::a.CodeContext context)
        {
            throw new System.NotSupportedException();
        }

        public override C.CodeVisitor CreateChildCore(global::a.CodeContext context)
        {
            throw new System.NotSupportedException();
        }

        public override global::a.CodeTypeInfo GetSourceInfo()
        {
            throw new System.NotSupportedException();
        }

        public override global::a.CodeExpressionInfo GetTargetInfo()
        {
            throw new System.NotSupportedException();
        }

        public override global::a.CodeExpressionInfo GetDefaultInfo()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// There is no identity fallback, so even an unchanged name must come from a subclass.
        /// </summary>
        public override string ConvertName(string name)
        {
            throw new System.NotSupportedException();
        }

        public override global::CodeExpressions.CodeExpressionResult BuildExpression()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The array is not read before the throw, so null, empty and full input all fail alike.
        /// </summary>
        public override global::CodeExpressions.CodeExpressionResult BuildExpressionList(System.CodeDom.CodeExpression[] expressions)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The collection and context are left untouched, so nothing is partly added before the
        /// throw.
        /// </summary>
        public override void AddMembers(System.CodeDom.CodeTypeMemberCollection members, global::a.CodeGenContext context)
        {
            throw new System.NotSupportedException();
        }

        public override void AddStatements(System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext context)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The index is never range-checked here, so an overriding subclass must validate it.
        /// </summary>
        public override void AddStatementsAt(System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext context, int index)
        {
            throw new System.NotSupportedException();
        }

        public override void AppendStatements(System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext context)
        {
            throw new System.NotSupportedException();
        }

        public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext context)
        {
            throw new System.NotSupportedException();
        }
    }
}
