/*
 * Exposes a run count to generated code. Calling CreateBound or CreateBoundCopy on an unbound
 * instance returns a new provider that stores the binding in clr. The nested reference type then
 * builds its CodeDom expressions from that binding. The simulation call is a fixed string, and
 * every member and statement hook leaves its collection unchanged.
 */
using System.CodeDom;

namespace App.Translation.RunCounters
{
    public class RunCountProvider : e.e
    {
        /// <summary>
        /// Leaves clr null, so any reference created before binding carries a null binding.
        /// </summary>
        public RunCountProvider()
        {
            clr = null;
        }

        private RunCountProvider(a.cw binding)
        {
            clr = binding;
        }

        public override global::b.y CreateBound(a.cw binding)
        {
            return new RunCountProvider(binding);
        }

        /// <summary>
        /// Does the same as CreateBound: both return a fresh instance and leave this one untouched.
        /// </summary>
        public override global::b.y CreateBoundCopy(a.cw binding)
        {
            return new RunCountProvider(binding);
        }

        public override a.f DefaultSource()
        {
            return new a.f(global::a.M.amc);
        }

        /// <summary>
        /// Each call makes a new a.f from a.M.amc, so no two callers get the same instance.
        /// </summary>
        public override a.f DefaultSourceCopy()
        {
            return new a.f(global::a.M.amc);
        }

        /// <summary>
        /// argument is ignored, and every call returns the same text.
        /// </summary>
        public override string RenderSimulationCall(string argument)
        {
            return "simulation.Return(TranslationOptionModule.RunCount())";
        }

        public override A.Y CreateExpressionReference()
        {
            return new RunCountReference(clr);
        }

        /// <summary>
        /// arguments is ignored, so the result is the same as CreateExpressionReference.
        /// </summary>
        public override A.Y CreateExpressionReferenceFromArgs(CodeExpression[] arguments)
        {
            return new RunCountReference(clr);
        }

        /// <summary>
        /// This hook and the four statement hooks below have empty bodies, so this provider adds no
        /// members or statements to generated code.
        /// </summary>
        public override void AddMembers(System.CodeDom.CodeTypeMemberCollection members, a.D context)
        {
        }

        public override void AddStatements(System.CodeDom.CodeStatementCollection statements, a.D context)
        {
        }

        /// <summary>
        /// index is ignored because nothing is inserted.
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
            return "runCount";
        }

        public override global::C.b CreateGenerator()
        {
            return new global::Blocks.hs();
        }

        /// <summary>
        /// Holds the binding in the inherited A member. All three expressions start from D.l.A(A).
        /// </summary>
        protected class RunCountReference : d.k, A.Y
        {
            public RunCountReference(a.cw binding)
            {
                this.A = binding;
            }
            /// <summary>
            /// Wraps the reference expression with B.F.A. The assign form uses B.F.B instead.
            /// </summary>
            public virtual CodeExpression GetInvokeExpression()
            {
                return global::B.F.A(global::D.l.A(this.A));
            }

            public virtual CodeExpression GetReferenceExpression()
            {
                return global::D.l.A(this.A);
            }

            public virtual CodeExpression GetAssignExpression()
            {
                return global::B.F.B(global::D.l.A(this.A));
            }
        }
    }
}
