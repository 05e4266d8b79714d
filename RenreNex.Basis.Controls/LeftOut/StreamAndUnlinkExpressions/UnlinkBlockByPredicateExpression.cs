/*
 * Defines two expression nodes that unlink a block from a link chain, one choosing by a predicate
 * and one by a count, each with a nested code builder and a nested entity node. Both nodes hold
 * five evaluation contexts and follow the same flow. Reduce checks that it received the value
 * context, hands the block, chain, selector and entity contexts to the context's w() and v()
 * objects, and returns itself. Typing reads only the chain and selector contexts: ResolveType
 * returns a fallback on a mismatch, while ResolveScalarType throws. The script form, the compiled
 * form and the code builders all draw on the same chain, block and selector contexts. Entity nodes
 * accept only Reduce and a fixed type and script; Evaluate and ToCompiledForm throw.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using a;
using ExpressionSemantics;

namespace StreamAndUnlinkExpressions;

public partial class UnlinkBlockByPredicateExpression : global::e.v
{
    private global::ExpressionSemantics.EvalContext C;
    private global::ExpressionSemantics.EvalContext b;
    /// <summary>
    /// The block context never takes part in typing; it is handed only to w() in Reduce and is
    /// delayed in the script.
    /// </summary>
    private global::ExpressionSemantics.EvalContext ddk;
    private global::ExpressionSemantics.EvalContext ddj;
    /// <summary>
    /// The value context: Reduce asserts that its argument is this exact object, and ToString reads
    /// its description from it.
    /// </summary>
    private global::ExpressionSemantics.EvalContext ddi;
    public UnlinkBlockByPredicateExpression(EvalContext value, EvalContext chain, EvalContext block, EvalContext predicate, EvalContext entity)
    {
        ddi = value;
        ddj = chain;
        ddk = block;
        // In this class b holds the predicate and C holds the entity. In the plain unlink node, b
        // held the entity instead.
        this.b = predicate;
        this.C = entity;
    }
    
    /// <summary>
    /// Every stored context is ignored here; the result comes from a fresh node of another type, so
    /// it does not depend on this node's operands.
    /// </summary>
    public override ExpressionNode Evaluate(EvalContext context)
    {
        return new global::i.d().Evaluate(context);
    }
    
    /// <summary>
    /// Reduce changes state held by the context and returns this same instance rather than a
    /// rebuilt node. The assertion compares references, so an equal but distinct context still
    /// fails it.
    /// </summary>
    public override ExpressionNode Reduce(EvalContext context)
    {
        // The predicate is registered only with the same collection as the chain, never with the
        // block's collection.
        Trace.Assert(object.ReferenceEquals(context, ddi), "unit == value");
        // The entity context goes to both w() and v(), while the block goes only to w() and the
        // chain and predicate go only to v().
        context.w().F(ddk);
        context.w().F(this.C);
        context.v().F(ddj);
        context.v().F(this.b);
        context.v().F(this.C);
        return this;
    }
    
    /// <summary>
    /// This has the same chain check as the plain unlink. The predicate must also be scalar,
    /// otherwise the fallback type is returned.
    /// </summary>
    private global::a.M InferType(global::a.M chainType, global::a.M predicateType)
    {
        // All three tests must pass to get aqi. For example, a chain type that passes m and whose
        // B() passes a, paired with a predicate type that fails B, yields the same fallback as a
        // bad chain, so callers cannot tell which part failed.
        if (global::a.M.m(chainType)){
            if (global::a.m.a(chainType.B()) || global::a.m.B(chainType.B())){
                if (global::a.M.B(predicateType)){
                    return global::a.M.aqi;
                }else{
                    return global::C.r.a;
                }
            }
        }
        return global::C.r.a;
    }
    
    /// <summary>
    /// The chain is checked first, so a bad chain is reported even when the predicate is also
    /// wrong.
    /// </summary>
    private global::a.M CheckType(global::a.M chainType, global::a.M predicateType)
    {
        // A chain that fails either the m test or both element tests falls through to the final
        // throw, which names the chain context. A predicate failure is only reached after the
        // chain has passed.
        if (global::a.M.m(chainType)){
            if (global::a.m.a(chainType.B()) || global::a.m.B(chainType.B())){
                if (global::a.M.B(predicateType)){
                    return global::a.M.aqi;
                }else{
                    throw new global::d.m(this.b, "Expected the predicate expression");
                }
            }
        }
        throw new global::d.m(ddj, "Expected the LinkChain entity");
    }
    
    public override TypeRef ResolveType()
    {
        // Both types are read through u().A() on the stored contexts, which is the same path that
        // ResolveScalarType uses.
        return new TypeRef(InferType(ddj.u().A(), this.b.u().A()));
    }
    
    public override TypeRef ResolveScalarType()
    {
        return new TypeRef(CheckType(ddj.u().A(), this.b.u().A()));
    }
    
    public override string ToSimulationScript(string scope)
    {
        // The chain (c) is bound before the predicate (p), while the block (x) stays delayed. The
        // placeholders are ordered {1} chain, {3} predicate and {2} block.
        const string data = "simulation.Bind({0}.get_Map().eval().get_Item({1}), function(c) {{\n  return simulation.Bind({0}.get_Map().eval().get_Item({3}), function(p) {{\n    var x = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({2}); }});\n    return simulation.Return(TranslationOptionModule.UnlinkBlockByPredicate (c, x, p));\n  }});\n}})";
        // Index 0 is the scope, which prefixes every lookup, so a scope of s gives
        // s.get_Map().eval().get_Item(...) three times. The R() text of each context fills the
        // matching get_Item call.
        var args = new object[]{scope, ddj.R(), ddk.R(), this.b.R()};
        return string.Format(data, args);
    }
    
    public override ValueExpression CreateCodeBuilder()
    {
        return new UnlinkBlockByPredicateCodeBuilder(this);
    }
    
    public override ValueExpression CreateCodeBuilder(CodeExpression[] arguments)
    {
        return new UnlinkBlockByPredicateCodeBuilder(this, arguments);
    }
    
    public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
    {
    }
    
    public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
    {
    }
    
    public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
    {
    }
    
    public override void EmitSetup(CodeStatementCollection statements, GenOptions options)
    {
    }
    
    public override void EmitCleanup(CodeStatementCollection statements, GenOptions options)
    {
    }
    
    public override string ToString()
    {
        // A zero from aB() selects the fixed placeholder text, and any nonzero value uses the
        // value context's S() text.
        if (!(ddi.aB() != 0)){
            return "unlink-block-by-predicate..";
        }else{
            return ddi.S();
        }
    }
    
    /// <summary>
    /// Each operand is first turned into a node by Z() on its context and then passed through
    /// ExpressionNode.A before it is given to the compiled operand.
    /// </summary>
    public override Operand ToCompiledForm()
    {
        // The operands are passed in the order chain, block, predicate, which differs from the
        // order of the script's bindings.
        return new global::H.T(ExpressionNode.A(ddj.Z()), ExpressionNode.A(ddk.Z()), ExpressionNode.A(this.b.Z()));
    }
        protected partial class UnlinkBlockByPredicateCodeBuilder : global::d.O, ValueExpression
    {
        public UnlinkBlockByPredicateCodeBuilder(UnlinkBlockByPredicateExpression expression)
        {
            // A cast that does not match throws InvalidCastException here, when the builder is
            // created, rather than later in BuildCodeExpression.
            this.A = (global::d.s)expression.ddj.Z().A();
            ddl = (global::d.O)expression.ddk.Z().A();
            // The predicate builder must be a value builder, but the chain and block builders use
            // other interfaces.
            ddm = (global::d.w)expression.b.Z().A();
        }
        
        /// <summary>
        /// The same arguments array is passed unchanged to all three operand builders.
        /// </summary>
        public UnlinkBlockByPredicateCodeBuilder(UnlinkBlockByPredicateExpression expression, CodeExpression[] arguments)
        {
            this.A = (global::d.s)expression.ddj.Z().A(arguments);
            ddl = (global::d.O)expression.ddk.Z().A(arguments);
            ddm = (global::d.w)expression.b.Z().A(arguments);
        }
        
        public virtual CodeExpression BuildCodeExpression()
        {
            // The builders are combined in the order chain, block, predicate, which matches the
            // order that ToCompiledForm uses.
            return global::d.j.A(this.A, ddl, ddm);
        }
    }
    
        public partial class UnlinkBlockByPredicateEntity : InvokeBase
        {
            /// <summary>
            /// The owning expression, kept only so that Reduce can reach its entity context.
            /// </summary>
            private global::StreamAndUnlinkExpressions.UnlinkBlockByPredicateExpression ddn;
            public UnlinkBlockByPredicateEntity(UnlinkBlockByPredicateExpression expression)
            {
                ddn = expression;
            }
            
            /// <summary>
            /// An entity node must not be evaluated directly. Reduce is its only working step, and
            /// ToCompiledForm throws as well.
            /// </summary>
            public override ExpressionNode Evaluate(EvalContext context)
            {
                throw new InvalidOperationException();
            }
            
            public override ExpressionNode Reduce(EvalContext context)
            {
                // C, not b, is the entity in this class. Asserting against b would compare with
                // the predicate instead.
                Trace.Assert(object.ReferenceEquals(context, ddn.C), "unit == unlink.entity");
                return this;
            }
            
            public override TypeRef ResolveType()
            {
                // The type is fixed and does not depend on any context, so both resolution methods
                // always agree.
                return new TypeRef(global::a.M.aqf);
            }
            
            public override TypeRef ResolveScalarType()
            {
                return new TypeRef(global::a.M.aqf);
            }
            
            public override string ToSimulationScript(string scope)
            {
                // The script ignores the scope and always returns the empty option.
                return "simulation.Return(TranslationOptionModule.None())";
            }
            
            public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
            {
            }
            
            public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
            {
            }
            
            public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
            {
            }
            
            public override void EmitSetup(CodeStatementCollection statements, GenOptions options)
            {
            }
            
            public override void EmitCleanup(CodeStatementCollection statements, GenOptions options)
            {
            }
            
            public override string ToString()
            {
                return "(... the unlink block entity unit by predicate ...)";
            }
            
            public override Operand ToCompiledForm()
            {
                throw new NotSupportedException();
            }
    }
}

public partial class UnlinkBlockNExpression : global::e.v
{
    private global::ExpressionSemantics.EvalContext C;
    private global::ExpressionSemantics.EvalContext b;
    private global::ExpressionSemantics.EvalContext ddw;
    private global::ExpressionSemantics.EvalContext ddv;
    /// <summary>
    /// The value context, checked by reference in Reduce and used for ToString.
    /// </summary>
    private global::ExpressionSemantics.EvalContext ddu;
    /// <summary>
    /// Here b holds the count and C holds the entity, the same layout as in the predicate node.
    /// </summary>
    public UnlinkBlockNExpression(EvalContext value, EvalContext chain, EvalContext block, EvalContext count, EvalContext entity)
    {
        ddu = value;
        ddv = chain;
        ddw = block;
        this.b = count;
        this.C = entity;
    }
    
    public override ExpressionNode Evaluate(EvalContext context)
    {
        // As in the predicate node, evaluation delegates to a fresh node of the same external type
        // and ignores the stored contexts.
        return new global::i.d().Evaluate(context);
    }
    
    /// <summary>
    /// The same assertion and the same sequence of hand-offs as in the predicate node, with the
    /// count context in place of the predicate.
    /// </summary>
    public override ExpressionNode Reduce(EvalContext context)
    {
        Trace.Assert(object.ReferenceEquals(context, ddu), "unit == value");
        context.w().F(ddw);
        context.w().F(this.C);
        context.v().F(ddv);
        context.v().F(this.b);
        context.v().F(this.C);
        return this;
    }
    
    private global::a.M InferType(global::a.M chainType, global::a.M countType)
    {
        // The chain test is the same as for predicates. Only the count test differs, and any
        // failure returns the fallback type rather than throwing.
        if (global::a.M.m(chainType)){
            if (global::a.m.a(chainType.B()) || global::a.m.B(chainType.B())){
                // The count uses the lower-case b check, not the B check used for predicates. Its
                // error message asks for an integer.
                if (global::a.M.b(countType)){
                    return global::a.M.aqi;
                }else{
                    return global::C.r.a;
                }
            }
        }
        return global::C.r.a;
    }
    
    private global::a.M CheckType(global::a.M chainType, global::a.M countType)
    {
        // A chain failure falls through to the final throw, which names the chain context. A count
        // failure throws naming the count context stored in b.
        if (global::a.M.m(chainType)){
            if (global::a.m.a(chainType.B()) || global::a.m.B(chainType.B())){
                if (global::a.M.b(countType)){
                    return global::a.M.aqi;
                }else{
                    throw new global::d.m(this.b, "Expected the third argument to be an integer expression");
                }
            }
        }
        throw new global::d.m(ddv, "Expected the LinkChain entity");
    }
    
    public override TypeRef ResolveType()
    {
        // Typing reads only the chain and count contexts. The block, value and entity contexts
        // take no part.
        return new TypeRef(InferType(ddv.u().A(), this.b.u().A()));
    }
    
    public override TypeRef ResolveScalarType()
    {
        return new TypeRef(CheckType(ddv.u().A(), this.b.u().A()));
    }
    
    public override string ToSimulationScript(string scope)
    {
        // The count is bound as n after the chain, and the block stays delayed as in the other
        // unlink forms.
        const string data = "simulation.Bind({0}.get_Map().eval().get_Item({1}), function(c) {{\n  return simulation.Bind({0}.get_Map().eval().get_Item({3}), function(n) {{\n    var x = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({2}); }});\n    return simulation.Return(TranslationOptionModule.UnlinkBlockN (c, x, n));\n  }});\n}})";
        // The placeholders map as {1} chain, {2} block and {3} count, so the count's R() text
        // lands in the second bind.
        var args = new object[]{scope, ddv.R(), ddw.R(), this.b.R()};
        return string.Format(data, args);
    }
    
    public override ValueExpression CreateCodeBuilder()
    {
        return new UnlinkBlockNCodeBuilder(this);
    }
    
    public override ValueExpression CreateCodeBuilder(CodeExpression[] arguments)
    {
        return new UnlinkBlockNCodeBuilder(this, arguments);
    }
    
    public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
    {
    }
    
    public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
    {
    }
    
    public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
    {
    }
    
    public override void EmitSetup(CodeStatementCollection statements, GenOptions options)
    {
    }
    
    public override void EmitCleanup(CodeStatementCollection statements, GenOptions options)
    {
    }
    
    public override string ToString()
    {
        // A zero from aB() gives the fixed placeholder, and otherwise the value context supplies
        // the text.
        if (!(ddu.aB() != 0)){
            return "unlink-block-n..";
        }else{
            return ddu.S();
        }
    }
    
    public override Operand ToCompiledForm()
    {
        // This builds H.t, which is distinct from the H.T used by the predicate node, from the
        // chain, block and count in that order.
        return new global::H.t(ExpressionNode.A(ddv.Z()), ExpressionNode.A(ddw.Z()), ExpressionNode.A(this.b.Z()));
    }
        protected partial class UnlinkBlockNCodeBuilder : global::d.O, ValueExpression
    {
        public UnlinkBlockNCodeBuilder(UnlinkBlockNExpression expression)
        {
            // Chain, block and count builders are cast to the same three interfaces as in the
            // predicate builder, and a mismatch throws during construction.
            this.A = (global::d.s)expression.ddv.Z().A();
            ddx = (global::d.O)expression.ddw.Z().A();
            ddy = (global::d.w)expression.b.Z().A();
        }
        
        public UnlinkBlockNCodeBuilder(UnlinkBlockNExpression expression, CodeExpression[] arguments)
        {
            // One arguments array is shared by all three operand builders.
            this.A = (global::d.s)expression.ddv.Z().A(arguments);
            ddx = (global::d.O)expression.ddw.Z().A(arguments);
            ddy = (global::d.w)expression.b.Z().A(arguments);
        }
        
        public virtual CodeExpression BuildCodeExpression()
        {
            // The combination goes through d.K rather than the d.j used for predicates, in the
            // order chain, block, count.
            return global::d.K.A(this.A, ddx, ddy);
        }
    }
    
        public partial class UnlinkBlockNEntity : InvokeBase
        {
            /// <summary>
            /// The owning count expression, used only to reach its entity context in Reduce.
            /// </summary>
            private global::StreamAndUnlinkExpressions.UnlinkBlockNExpression ddz;
            public UnlinkBlockNEntity(UnlinkBlockNExpression expression)
            {
                ddz = expression;
            }
            
            public override ExpressionNode Evaluate(EvalContext context)
            {
                // Direct evaluation is rejected, and only Reduce is supported for this entity
                // node.
                throw new InvalidOperationException();
            }
            
            public override ExpressionNode Reduce(EvalContext context)
            {
                // This checks against the entity context C of the owning expression.
                Trace.Assert(object.ReferenceEquals(context, ddz.C), "unit == unlink.entity");
                return this;
            }
            
            public override TypeRef ResolveType()
            {
                // The type is the same fixed aqf as the predicate entity, whatever the context
                // holds.
                return new TypeRef(global::a.M.aqf);
            }
            
            public override TypeRef ResolveScalarType()
            {
                return new TypeRef(global::a.M.aqf);
            }
            
            public override string ToSimulationScript(string scope)
            {
                // The scope is ignored, and the script always yields the empty option.
                return "simulation.Return(TranslationOptionModule.None())";
            }
            
            public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
            {
            }
            
            public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
            {
            }
            
            public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
            {
            }
            
            public override void EmitSetup(CodeStatementCollection statements, GenOptions options)
            {
            }
            
            public override void EmitCleanup(CodeStatementCollection statements, GenOptions options)
            {
            }
            
            public override string ToString()
            {
                return "(... the unlink-n block entity unit ...)";
            }
            
            public override Operand ToCompiledForm()
            {
                // The entity has no compiled form, so any compile path that reaches it throws.
                throw new NotSupportedException();
            }
    }
}
