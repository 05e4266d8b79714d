/*
 * Wraps an expression in a freshly named component: the expression becomes a constant in its
 * "(init-value)" slot, the "(value)" slot is assigned from a reference access over that slot, and
 * a Handle to "(value)" is returned. Build and BuildDeferred share this path, so each call makes a
 * new component.
 */
using a;
using C;
using E;
using G;
using i;
using Modules;
using Translation.Expressions;
using CodeDomAdapters;
using Codegen;
using Model;
using Simulation.Qualeto.Blocks;

namespace Constructors
{
    public class ReferenceFactory : Block
    {
        /// <summary>
        /// Shared by all instances: the first build is named "(create-reference-comp-1)", the next
        /// "-2".
        /// </summary>
        private static long counter = 1L;

        private readonly Expression expression;

        public ReferenceFactory(Expression expression) { this.expression = expression; }

        public override Expression Build(CodeContext context)
        {
            return BuildComponent(context);
        }

        public override Expression BuildDeferred(CodeContext context)
        {
            return BuildComponent(context);
        }

        private Expression BuildComponent(CodeContext context)
        {
            var environment = context.T();
            var builder = new ComponentBuilder(environment, "(create-reference-comp-" + counter++ + ")");
            var value = builder.e().b("(value)");
            var initValue = builder.e().b("(init-value)");
            context.v().F(value);
            initValue.A(new Constant(expression));
            value.A(new Assignment(value.aD(), new ReferenceAccess(initValue)));
            return new Handle(value);
        }

        public override string ToString()
        {
            return "Ref.create(" + expression + ")";
        }
    }
}
