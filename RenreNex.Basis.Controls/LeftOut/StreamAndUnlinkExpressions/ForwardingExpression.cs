/*
 * Wraps a target node and hands most queries straight to it: ResolveType, ResolveScalarType,
 * ToSimulationScript and ToString return whatever the target gives. Evaluate and Reduce do not
 * return the target's result directly. They build a new wrapper that pairs the given context with
 * the target's result for that context. The stored context, which is null from the public
 * constructor, is passed to each d.k emission helper and decides which branch ToCompiledForm
 * takes. ForwardingCodeBuilder keeps optional leading arguments, and AppendArguments merges them
 * with later ones into a PrefixedArgumentsCodeBuilder.
 */
using System;
using System.CodeDom;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using a;
using ExpressionSemantics;

namespace StreamAndUnlinkExpressions;

public partial class ForwardingExpression : global::e.v
{
    /// <summary>
    /// Context captured when Evaluate or Reduce builds the wrapper, and null otherwise; it reaches
    /// every emitter and selects the ToCompiledForm branch.
    /// </summary>
    private global::ExpressionSemantics.EvalContext deg;
    /// <summary>
    /// Used only by Evaluate and Reduce, so a wrapper built this way always pairs its target with
    /// the context it was produced for.
    /// </summary>
    protected ForwardingExpression(EvalContext context, global::H.V target) 
    {
        deg = context;
        deh = target;
    }
    
    /// <summary>
    /// No context is stored here, so ToCompiledForm on such a wrapper always returns the target's
    /// own compiled form.
    /// </summary>
    public ForwardingExpression(global::H.V target)
    {
        deg = null;
        deh = target;
    }
    
    /// <summary>
    /// The target's result is cast back to H.V; a result of any other node type throws
    /// InvalidCastException here.
    /// </summary>
    public override ExpressionNode Evaluate(EvalContext context)
    {
        return new ForwardingExpression(context, (global::H.V)deh.G(context));
    }
    
    public override ExpressionNode Reduce(EvalContext context)
    {
        return new ForwardingExpression(context, (global::H.V)deh.g(context));
    }
    
    public override TypeRef ResolveType()
    {
        return deh.v();
    }
    
    public override TypeRef ResolveScalarType()
    {
        return deh.W();
    }
    
    /// <summary>
    /// The target is held as H.V, so it must be cast to Operand to produce the script; the cast
    /// throws if the target is not an Operand.
    /// </summary>
    public override string ToSimulationScript(string scope)
    {
        return ((Operand)deh).a(scope);
    }
    
    public override ValueExpression CreateCodeBuilder()
    {
        return new ForwardingCodeBuilder(this);
    }
    
    /// <summary>
    /// These arguments become the prefix that AppendArguments places before any arguments supplied
    /// later.
    /// </summary>
    public override ValueExpression CreateCodeBuilder(CodeExpression[] arguments)
    {
        return new ForwardingCodeBuilder(this, arguments);
    }
    
    /// <summary>
    /// Only the context is needed for type members, while the statement, setup and cleanup emitters
    /// also receive the target.
    /// </summary>
    public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
    {
        global::d.k.A(members, options, deg);
    }
    
    public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
    {
        global::d.k.A(statements, options, deg, deh);
    }
    
    public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
    {
        global::d.k.A(statements, options, index, deg, deh);
    }
    
    public override void EmitSetup(CodeStatementCollection statements, GenOptions options)
    {
        global::d.k.a(statements, options, deg, deh);
    }
    
    public override void EmitCleanup(CodeStatementCollection statements, GenOptions options)
    {
        global::d.k.B(statements, options, deg, deh);
    }
    
    /// <summary>
    /// Example: a wrapper from the public constructor has deg null, so it takes the first branch;
    /// only a stored context whose aC() is true leads to the wrapped S form.
    /// </summary>
    public override Operand ToCompiledForm()
    {
        if (deg == null || !deg.aC()){
            return deh.ab();
        }else{
            return new global::f.S(deh.A(global::B.A.a));
        }
    }
    
    public override string ToString()
    {
        return deh.ToString();
    }
        protected partial class ForwardingCodeBuilder : global::d.n, ValueExpression, global::d.Z
    {
        /// <summary>
        /// Leading arguments, or null when the builder was created without any.
        /// </summary>
        private System.CodeDom.CodeExpression[] dej;
        private global::StreamAndUnlinkExpressions.ForwardingExpression dei;
        public ForwardingCodeBuilder(ForwardingExpression expression) : this(expression, null) {
        }
        
        public ForwardingCodeBuilder(ForwardingExpression expression, CodeExpression[] arguments)
        {
            dei = expression;
            dej = arguments;
        }
        
        /// <summary>
        /// Built from the outer expression's context alone; the stored arguments play no part here.
        /// </summary>
        public CodeExpression BuildBaseCodeExpression()
        {
            return global::d.k.A(dei.deg);
        }
        
        /// <summary>
        /// Returns a new builder each time and leaves this one unchanged, so the same builder can
        /// be extended with different argument lists.
        /// </summary>
        public ValueExpression AppendArguments(CodeExpression[] arguments)
        {
            return new PrefixedArgumentsCodeBuilder(dei, CombineArguments(arguments));
        }
        
        /// <summary>
        /// Example: two stored and three new arguments give an array of five, with the stored ones
        /// at indexes 0–1 and the new ones at 2–4. With no stored arguments, the caller's array
        /// itself is returned uncopied. When stored arguments exist, arguments must be non-null.
        /// </summary>
        private CodeExpression[] CombineArguments(CodeExpression[] arguments)
        {
            if (dej == null){
                return arguments;
            }
            var data = new CodeExpression[dej.Length + arguments.Length];
            Array.Copy(dej, 0, data, 0, dej.Length);
            Array.Copy(arguments, 0, data, dej.Length, arguments.Length);
            return data;
        }
        
        private partial class PrefixedArgumentsCodeBuilder : global::d.w, ValueExpression
        {
            /// <summary>
            /// The merged argument list, with the stored prefix first.
            /// </summary>
            private System.CodeDom.CodeExpression[] dek;
            private global::StreamAndUnlinkExpressions.ForwardingExpression A;
            public PrefixedArgumentsCodeBuilder(ForwardingExpression expression, CodeExpression[] arguments)
            {
                this.A = expression;
                dek = arguments;
            }
            
            /// <summary>
            /// Each Build method sends the merged arguments together with the outer expression's
            /// context to a different d.k overload.
            /// </summary>
            public CodeExpression BuildValueExpression()
            {
                return global::d.k.A(dek, this.A.deg);
            }
            
            public CodeExpression BuildStatementExpression()
            {
                return global::d.k.a(dek, this.A.deg);
            }
            
            public CodeExpression BuildReferenceExpression()
            {
                return global::d.k.B(dek, this.A.deg);
            }
        }
    }
}
