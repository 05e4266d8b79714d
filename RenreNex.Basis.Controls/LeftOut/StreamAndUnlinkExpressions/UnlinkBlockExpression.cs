/*
 * Models an unlink-block node made of four contexts: its own unit (value), the chain, the block
 * and the entity. Reduce only accepts the value context itself. It passes the block and the entity
 * to one collection of that context and the chain and the entity to another, then returns the same
 * node. Typing depends only on the chain context's type, which has to satisfy M.m and one of two
 * a.m tests to give M.aqi. The script and the compiled and generated code use only the chain and
 * the block. The nested UnlinkBlockEntity stands for the entity unit: it types as M.aqf, simulates
 * as None, and refuses both Evaluate and ToCompiledForm.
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

namespace StreamAndUnlinkExpressions
{
    public partial class UnlinkBlockExpression : global::e.v
    {
        /// <summary>
        /// Entity context; UnlinkBlockEntity.Reduce checks its context against this exact object.
        /// </summary>
        private global::ExpressionSemantics.EvalContext b;
        /// <summary>
        /// Block context.
        /// </summary>
        private global::ExpressionSemantics.EvalContext ddb;
        /// <summary>
        /// Chain context; the node's type and the type error location come from it.
        /// </summary>
        private global::ExpressionSemantics.EvalContext dda;
        /// <summary>
        /// Value context; Reduce must receive this very object, and ToString reads it.
        /// </summary>
        private global::ExpressionSemantics.EvalContext dcz;
        public UnlinkBlockExpression(EvalContext value, EvalContext chain, EvalContext block, EvalContext entity)
        {
            dcz = value;
            dda = chain;
            ddb = block;
            this.b = entity;
        }
        
        /// <summary>
        /// Hands off to a fresh i.d and ignores the four stored contexts.
        /// </summary>
        public override ExpressionNode Evaluate(EvalContext context)
        {
            return new global::i.d().Evaluate(context);
        }
        
        /// <summary>
        /// The check uses reference identity, so an equal but distinct context fails the assertion.
        /// The entity is passed to both collections. The node itself is returned unchanged, which
        /// means Reduce does its work only through the context.
        /// </summary>
        public override ExpressionNode Reduce(EvalContext context)
        {
            Trace.Assert(object.ReferenceEquals(context, dcz), "unit == value");
            context.w().F(ddb);
            context.w().F(this.b);
            context.v().F(dda);
            context.v().F(this.b);
            return this;
        }
        
        /// <summary>
        /// Lenient counterpart of CheckType: an unsuitable chain type yields the fallback C.r.a
        /// instead of an exception.
        /// </summary>
        private global::a.M InferType(global::a.M chainType)
        {
            if (global::a.M.m(chainType)){
                if (global::a.m.a(chainType.B()) || global::a.m.B(chainType.B())){
                    return global::a.M.aqi;
                }
            }
            return global::C.r.a;
        }
        
        /// <summary>
        /// Same test as InferType, but a failure throws and reports the chain context as the
        /// location.
        /// </summary>
        private global::a.M CheckType(global::a.M chainType)
        {
            if (global::a.M.m(chainType)){
                if (global::a.m.a(chainType.B()) || global::a.m.B(chainType.B())){
                    return global::a.M.aqi;
                }
            }
            throw new global::d.m(dda, "Expected the LinkChain entity");
        }
        
        public override TypeRef ResolveType()
        {
            return new TypeRef(InferType(dda.u().A()));
        }
        
        public override TypeRef ResolveScalarType()
        {
            return new TypeRef(CheckType(dda.u().A()));
        }
        
        /// <summary>
        /// {0} is the scope and appears twice. The chain is looked up at once and bound to c, while
        /// the block lookup sits inside Delay, so it runs only if the delayed function is invoked.
        /// </summary>
        public override string ToSimulationScript(string scope)
        {
            return string.Format("simulation.Bind({0}.get_Map().eval().get_Item({1}), function(c) {{\n  var x = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({2}); }});\n  return simulation.Return(TranslationOptionModule.UnlinkBlock (c, x));\n}})", scope, dda.R(), ddb.R());
        }
        
        public override ValueExpression CreateCodeBuilder()
        {
            return new UnlinkBlockCodeBuilder(this);
        }
        
        public override ValueExpression CreateCodeBuilder(CodeExpression[] arguments)
        {
            return new UnlinkBlockCodeBuilder(this, arguments);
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
        
        /// <summary>
        /// Example: when dcz.aB() returns 0, the fixed placeholder is shown; any non-zero result
        /// switches to dcz.S().
        /// </summary>
        public override string ToString()
        {
            if (!(dcz.aB() != 0)){
                return "unlink-block..";
            }else{
                return dcz.S();
            }
        }
        
        /// <summary>
        /// Only the chain and block contexts reach the compiled node; value and entity are not
        /// used.
        /// </summary>
        public override Operand ToCompiledForm()
        {
            return new global::H.s(ExpressionNode.A(dda.Z()), ExpressionNode.A(ddb.Z()));
        }
        protected partial class UnlinkBlockCodeBuilder : global::d.O, ValueExpression
    {
        /// <summary>
        /// The chain builder is cast to d.s and the block builder to d.O; a builder of another type
        /// throws InvalidCastException here.
        /// </summary>
        public UnlinkBlockCodeBuilder(UnlinkBlockExpression expression)
        {
            this.A = (global::d.s)expression.dda.Z().A();
            ddc = (global::d.O)expression.ddb.Z().A();
        }
        
        /// <summary>
        /// The same arguments go to both the chain and the block builders.
        /// </summary>
        public UnlinkBlockCodeBuilder(UnlinkBlockExpression expression, CodeExpression[] arguments)
        {
            this.A = (global::d.s)expression.dda.Z().A(arguments);
            ddc = (global::d.O)expression.ddb.Z().A(arguments);
        }
        
        public virtual CodeExpression BuildCodeExpression()
        {
            return global::d.J.A(this.A, ddc);
        }
    }
    
        public partial class UnlinkBlockEntity : InvokeBase
        {
            private global::StreamAndUnlinkExpressions.UnlinkBlockExpression ddd;
            /// <summary>
            /// Holds the owning expression so Reduce can compare its context with that expression's
            /// entity context.
            /// </summary>
            public UnlinkBlockEntity(UnlinkBlockExpression expression)
            {
                ddd = expression;
            }
            
            /// <summary>
            /// The entity unit is never evaluated directly; any call throws.
            /// </summary>
            public override ExpressionNode Evaluate(EvalContext context)
            {
                throw new InvalidOperationException();
            }
            
            /// <summary>
            /// Accepts only the exact entity object given to the owning expression and returns this
            /// node unchanged.
            /// </summary>
            public override ExpressionNode Reduce(EvalContext context)
            {
                Trace.Assert(object.ReferenceEquals(context, ddd.b), "unit == unlink.entity");
                return this;
            }
            
            public override TypeRef ResolveType()
            {
                return new TypeRef(global::a.M.aqf);
            }
            
            public override TypeRef ResolveScalarType()
            {
                return new TypeRef(global::a.M.aqf);
            }
            
            /// <summary>
            /// Produces None without binding any operand.
            /// </summary>
            public override string ToSimulationScript(string scope)
            {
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
                return "(... the unlink block entity unit ...)";
            }
            
            /// <summary>
            /// This placeholder has no compiled form; callers must not request one.
            /// </summary>
            public override Operand ToCompiledForm()
            {
                throw new NotSupportedException();
            }
    }
}
}
