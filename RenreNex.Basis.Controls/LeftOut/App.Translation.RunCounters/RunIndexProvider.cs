/*
 * Exposes a run index to generated code in the same way as the run-count provider. Binding creates
 * a new provider that keeps the binding in cls. The nested reference turns that binding into
 * invoke, reference and assign expressions. The simulation text never changes, and every member
 * and statement hook is empty.
 */
using System.CodeDom;

namespace App.Translation.RunCounters
{
    public class RunIndexProvider : e.e
    {
        /// <summary>
        /// An unbound provider keeps cls null, and references it creates pass that null on.
        /// </summary>
        public RunIndexProvider()
        {
            cls = null;
        }

        private RunIndexProvider(a.cw binding)
        {
            cls = binding;
        }

        public override global::b.y CreateBound(a.cw binding)
        {
            return new RunIndexProvider(binding);
        }

        /// <summary>
        /// Same result as CreateBound: a separate bound provider, with the receiver left as it was.
        /// </summary>
        public override global::b.y CreateBoundCopy(a.cw binding)
        {
            return new RunIndexProvider(binding);
        }

        public override a.f DefaultSource()
        {
            return new a.f(global::a.M.amc);
        }

        /// <summary>
        /// Returns a fresh a.f built from a.M.amc on every call.
        /// </summary>
        public override a.f DefaultSourceCopy()
        {
            return new a.f(global::a.M.amc);
        }

        /// <summary>
        /// The argument plays no part in the returned call text.
        /// </summary>
        public override string RenderSimulationCall(string argument)
        {
            return "simulation.Return(TranslationOptionModule.RunIndex())";
        }

        public override A.Y CreateExpressionReference()
        {
            return new RunIndexReference(cls);
        }

        /// <summary>
        /// The supplied arguments are not used, and the reference matches the one built without
        /// them.
        /// </summary>
        public override A.Y CreateExpressionReferenceFromArgs(CodeExpression[] arguments)
        {
            return new RunIndexReference(cls);
        }

        /// <summary>
        /// Like the four statement hooks after it, this does nothing, so the collections passed in
        /// are left unchanged.
        /// </summary>
        public override void AddMembers(System.CodeDom.CodeTypeMemberCollection members, a.D context)
        {
        }

        public override void AddStatements(System.CodeDom.CodeStatementCollection statements, a.D context)
        {
        }

        /// <summary>
        /// The index parameter goes unused.
        /// </summary>
        public override void AddStatementsAt(System.CodeDom.CodeStatementCollection statements, a.D context, int index)
        {
        }

        public override void AppendStatements(System.CodeDom.CodeStatementCollection statements, a.D context)
        {
        }

        public override void InsertStatements(System.CodeDom.CodeStatementCollection statements, a.D context)
        {
        }

        public override string ToString()
        {
            return "runIndex";
        }

        public override global::C.b CreateGenerator()
        {
            return new global::Blocks.ht();
        }

        /// <summary>
        /// Every expression is based on D.M.A applied to the binding held in the inherited A
        /// member.
        /// </summary>
        protected class RunIndexReference : d.k, A.Y
        {
            public RunIndexReference(a.cw binding)
            {
                this.A = binding;
            }
            /// <summary>
            /// The invoke form applies B.F.A, and the assign form below applies B.F.B, to the same
            /// base expression.
            /// </summary>
            public virtual CodeExpression GetInvokeExpression()
            {
                return global::B.F.A(global::D.M.A(this.A));
            }

            public virtual CodeExpression GetReferenceExpression()
            {
                return global::D.M.A(this.A);
            }

            public virtual CodeExpression GetAssignExpression()
            {
                return global::B.F.B(global::D.M.A(this.A));
            }
        }
    }
}
