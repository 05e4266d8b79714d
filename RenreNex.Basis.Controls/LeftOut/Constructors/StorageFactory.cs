/*
 * Wraps an expression in a freshly named component: the expression becomes a constant in its
 * "(capacity)" slot, the "(value)" slot is assigned from a capacity access over that slot, and a
 * Handle to "(value)" is returned. Build and BuildDeferred share this path, so each call makes a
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
    public class StorageFactory : Block
    {
        /// <summary>
        /// Separate from ReferenceFactory's counter: the first storage build is named
        /// "(create-storage-1)", then "-2".
        /// </summary>
        private static long counter = 1L;

        private readonly Expression expression;

        public StorageFactory(Expression expression) { this.expression = expression; }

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
            var builder = new ComponentBuilder(environment, "(create-storage-" + counter++ + ")");
            var value = builder.e().b("(value)");
            var capacity = builder.e().b("(capacity)");
            context.v().F(value);
            capacity.A(new Constant(expression));
            value.A(new Assignment(value.aD(), new CapacityAccess(capacity)));
            return new Handle(value);
        }

        public override string ToString()
        {
            return "Storage.create(" + expression + ")";
        }
    }
}
