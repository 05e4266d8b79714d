/*
 * Wraps one operand in an expression node that works out result types, formats a bind-expression
 * string and emits CodeDom members and statements by handing cjh and the operand to c.N helpers.
 * WithSpace and WithSpaceCopy rebuild the node for a new EvalContext, carrying the operand across
 * through G or g. A nested generator keeps the node, its operand and optional CodeExpression
 * arguments, and chooses a creator form by whether those arguments can be used. Defining TRACE
 * keeps the Trace.Assert calls compiled in.
 */
#define TRACE

using System;
using System.CodeDom;

namespace Exponential
{
    public class ExponentialUnit : i.C
    {
        /// <summary>
        /// Takes the context on to the base; only the WithSpace methods build nodes this way.
        /// </summary>
        protected ExponentialUnit(EvalContext o, Operand p) : base(o) {
            cgq = p;
        }

        public ExponentialUnit(Operand o) {
            cgq = o;
        }

        public override ExpressionNode WithSpace(EvalContext o)
        {
            System.Diagnostics.Trace.Assert(o.T().C(), "unit.Space.IsTransactSpace");

            return new ExponentialUnit(o, cgq.G(o));
        }

        public override ExpressionNode WithSpaceCopy(EvalContext o)
        {
            System.Diagnostics.Trace.Assert(o.T().C(), "unit.Space.IsTransactSpace");

            return new ExponentialUnit(o, cgq.g(o));
        }

        public override TypeRef GetEmptyResult()
        {
            // When v().b() is false the shared TypeRef.ami is returned; otherwise a new TypeRef is
            // built each call.
            if (!cgq.v().b()) {
                return TypeRef.ami;
            }

            return new TypeRef(global::a.M.apv);
        }

        public override TypeRef RequireScalar()
        {
            // A non-scalar operand is rejected here, and the exception carries the operand.
            if (!cgq.W().b()) {
                throw new d.M(cgq, "The argument must be a scalar expression");
            }

            return new TypeRef(global::a.M.apv);
        }

        public override string FormatBinding(string o)
        {
            // The doubled braces give literal braces, so an operand text x yields
            // "simulation.Bind(x, function(mu) { return simulation.Return(...); })".
            return string.Format("simulation.Bind({0}, function(mu) {{ return {1}; }})", cgq.a(o), BuildReturnExpression());
        }

        private string BuildReturnExpression()
        {
            // The returned text names mu, so it is only meaningful inside the function(mu) body
            // built by FormatBinding.
            return "simulation.Return(TranslationOptionModule.ExponentialBlockExpression(mu))";
        }

        public override ValueExpression CreateGenerator()
        {
            return new ExponentialUnitGenerator(this);
        }

        public override ValueExpression CreateGeneratorWithArgs(CodeExpression[] o)
        {
            return new ExponentialUnitGenerator(this, o);
        }

        public override void EmitMembers(CodeTypeMemberCollection o, GenOptions p)
        {
            c.N.A(o, p, cjh, cgq);
        }

        public override void EmitStatements(CodeStatementCollection o, GenOptions p)
        {
            c.N.A(o, p, cjh, cgq);
        }

        /// <summary>
        /// Like EmitStatements, but also passes the position q to its c.N overload.
        /// </summary>
        public override void EmitStatementAt(CodeStatementCollection o, GenOptions p, int q)
        {
            c.N.A(o, p, q, cjh, cgq);
        }

        public override void EmitAssignment(CodeStatementCollection o, GenOptions p)
        {
            c.N.a(o, p, cjh, cgq);
        }

        public override void EmitCleanup(CodeStatementCollection o, GenOptions p)
        {
            c.N.B(o, p, cjh, cgq);
        }

        public override Operand GetDescriptor()
        {
            return new StreamAndUnlinkExpressions.z(cgq);
        }

        public override String ToString()
        {
            // String concatenation turns a null operand into "exponential()" rather than throwing.
            return "exponential(" + cgq + ")";
        }

        protected class ExponentialUnitGenerator : e.x, d.w, ValueExpression
        {
            /// <summary>
            /// Stays null when the generator is built without arguments.
            /// </summary>
            private System.CodeDom.CodeExpression[] cgs;
            private global::Exponential.ExponentialUnit A;
            public ExponentialUnitGenerator(ExponentialUnit o) : this(o, null) {
            }
            
            public ExponentialUnitGenerator(ExponentialUnit o, CodeExpression[] p) {
                this.A = o;
                cgr = o.cgq;
                cgs = p;
            }

            bool HasArguments()
            {
                // Arguments count only if they were given and cjh.T().i() is also non-null.
                return cgs != null && this.A.cjh.T().i() != null;
            }

            public virtual CodeExpression BuildGetter()
            {
                return c.N.A(this.A.cjh, cgr);
            }

            public virtual CodeExpression BuildAssigner()
            {
                return c.N.a(this.A.cjh, cgr);
            }

            public virtual CodeExpression BuildReleaser()
            {
                return c.N.B(this.A.cjh, cgr);
            }

            public virtual CodeExpression BuildCreator()
            {
                // Without usable arguments the creator is built from cjh alone, ignoring any
                // supplied array.
                if (!HasArguments()) {
                    return c.N.A(this.A.cjh);
                }

                return c.N.A(cgs, this.A.cjh);
            }
        }
    }
}
