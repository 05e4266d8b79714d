#define TRACE

namespace Referencing
{
    using a;
    using C;
    using m;
    using Codegen;
    using Simulation.Values;
    using Translation.Expressions;
    using App.Expressions;
    using CodeDomAdapters;
    using Model;
    using Simulation.Qualeto.Blocks;

    public partial class ReferenceCompiler : Block
    {
        private global::CodeDomAdapters.Expression aref;
        public ReferenceCompiler(Expression aref)
        {
            this.aref = aref;
        }

        public override Expression InitReference(CodeContext unit)
        {
#if TRACE
            System.Diagnostics.Trace.Assert(
                (!unit.Space.IsTransactSpace) ||
                (unit.Space.IsNestedTransactSubSpace()),
                "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
#endif // TRACE
            var t = unit.Space;
            
            var p = new ComponentBuilder(t, "(reference-comp-init-" + (id++) + ")").Expand().Label("(value)");
            unit.Modules.Add(p);
            
            p.OtherFrames.Add(new Assignment(p.InitCount, new ExpressionWrapper(aref)));
            
            return new Handle(p);
        }

        public override Expression ComputeReference(CodeContext unit)
        {
#if TRACE
            System.Diagnostics.Trace.Assert(
                (!unit.Space.IsTransactSpace) ||
                (unit.Space.IsNestedTransactSubSpace()),
                "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
#endif // TRACE
            var t = unit.Space;
            var p = new ComponentBuilder(t, "(reference-comp-" + (id++) + ")").Expand().Label("(value)");
            
            unit.Modules.Add(p);
            
            p.OtherFrames.Add(global::a.b.DefaultPolicy);
            p.OtherFrames.Add(new ReferenceAssigner(aref));
            
            return new Handle(p);
        }

        public override string ToString()
        {
            return "ref(" + aref + ")";
        }
    }
}
