/*
 * Models a triangular-parameter call over three operands on top of i.D, which gets the context
 * only through the protected constructor. Evaluate and Reduce process the operands in order first,
 * second, third and wrap the results in a new node. ResolveType returns TypeRef.ami when any
 * operand fails b() and ResolveScalarType throws instead; only when all three pass does either
 * defer to the base. Emission and code building go through d.I overloads, with the code builder
 * picking argument-taking overloads only when it holds arguments and cjk.T().i() is non-null.
 */
using System.CodeDom;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using a;
using ExpressionSemantics;

namespace TriangularParamExpressions;

public partial class TriangularParamExpression : global::i.D
{
    private global::ExpressionTree.Operand dcf;
    private global::ExpressionTree.Operand dce;
    private global::ExpressionTree.Operand dcd;
    /// <summary>
    /// Passes the context to the base, unlike the public constructor, so nodes built by Evaluate
    /// and Reduce carry it.
    /// </summary>
    protected TriangularParamExpression(EvalContext context, Operand first, Operand second, Operand third) : base (context)
    {
        dcd = first;
        dce = second;
        dcf = third;
        // Both constructors set the inherited b to null, whatever the base constructor left there.
        this.b = null;
    }
    
    public TriangularParamExpression(Operand first, Operand second, Operand third)
    {
        dcd = first;
        dce = second;
        dcf = third;
        this.b = null;
    }
    
    /// <summary>
    /// Each G call finishes before the next starts, so operand side effects happen in order first,
    /// second, third.
    /// </summary>
    public override ExpressionNode Evaluate(EvalContext context)
    {
        var first = dcd.G(context);
        var second = dce.G(context);
        var third = dcf.G(context);
        return new TriangularParamExpression(context, first, second, third);
    }
    
    public override ExpressionNode Reduce(EvalContext context)
    {
        var first = dcd.g(context);
        var second = dce.g(context);
        var third = dcf.g(context);
        return new TriangularParamExpression(context, first, second, third);
    }
    
    /// <summary>
    /// Checks stop at the first failure. Example: if the first operand fails b(), the second and
    /// third are not examined and TypeRef.ami is returned.
    /// </summary>
    public override TypeRef ResolveType()
    {
        if(!dcd.v().b()){
            return TypeRef.ami;
        }
        if(!dce.v().b()){
            return TypeRef.ami;
        }
        if(!dcf.v().b()){
            return TypeRef.ami;
        }
        return base.ResolveType();
    }
    
    public override TypeRef ResolveScalarType()
    {
        if (!dcd.W().b()){
            throw new global::d.M(dcd, "The argument must be a scalar expression");
        }
        if (!dce.W().b()){
            throw new global::d.M(dce, "The argument must be a scalar expression");
        }
        if (!dcf.W().b()){
            throw new global::d.M(dcf, "The argument must be a scalar expression");
        }
        return base.ResolveScalarType();
    }
    
    /// <summary>
    /// Doubled braces are literal. {3} is filled by triangularParam(), whose m1–m3 names must match
    /// the lambda parameters bound here.
    /// </summary>
    public override string ToSimulationScript(string scope)
    {
        const string data = "simulation.Bind({0}, function(m1) {{ return simulation.Bind({1}, function(m2) {{ return simulation.Bind({2}, function(m3) {{ return {3}; }}); }}); }})";
        var args = new object[]{dcd.a(scope), dce.a(scope), dcf.a(scope), triangularParam()};
        return string.Format(data, args);
    }
    
    /// <summary>
    /// Refers to m1, m2 and m3, so the text is only meaningful inside the Bind nesting built by
    /// ToSimulationScript.
    /// </summary>
    private string triangularParam()
    {
        return "simulation.Return(TranslationOptionModule.TriangularParam(m1, m2, m3))";
    }
    
    public override ValueExpression CreateCodeBuilder()
    {
        return new TriangularParamCodeBuilder(this);
    }
    
    public override ValueExpression CreateCodeBuilder(CodeExpression[] arguments)
    {
        return new TriangularParamCodeBuilder(this, arguments);
    }
    
    /// <summary>
    /// Type members, statements and cleanup each receive cjk, the three operands and b;
    /// EmitStatementsAt and EmitSetup add nothing.
    /// </summary>
    public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
    {
        global::d.I.A(members, options, cjk, dcd, dce, dcf, this.b);
    }
    
    public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
    {
        global::d.I.A(statements, options, cjk, dcd, dce, dcf, this.b);
    }
    
    public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
    {
    }
    
    public override void EmitSetup(CodeStatementCollection statements, GenOptions options)
    {
    }
    
    public override void EmitCleanup(CodeStatementCollection statements, GenOptions options)
    {
        global::d.I.B(statements, options, cjk, dcd, dce, dcf, this.b);
    }
    
    /// <summary>
    /// Built from the operands alone; the context given to the base plays no part here.
    /// </summary>
    public override Operand ToCompiledForm()
    {
        return new global::L.G(dcd, dce, dcf);
    }
    
    public override string ToString()
    {
        // A null operand prints as an empty slot, for example "triangularParam(a, , c)".
        return "triangularParam(" + dcd?.ToString() + ", " + dce?.ToString() + ", " + dcf?.ToString() + ")";
    }
        protected partial class TriangularParamCodeBuilder : global::e.x, global::d.w, ValueExpression
    {
        /// <summary>
        /// Null when the one-argument constructor was used.
        /// </summary>
        private System.CodeDom.CodeExpression[] dcg;
        private global::TriangularParamExpressions.TriangularParamExpression A;
        public TriangularParamCodeBuilder(TriangularParamExpression expression) : this(expression, null) {
        }
        
        public TriangularParamCodeBuilder(TriangularParamExpression expression, CodeExpression[] arguments)
        {
            this.A = expression;
            dcg = arguments;
        }
        
        /// <summary>
        /// Both conditions must hold. Example: arguments were supplied but cjk.T().i() is null, so
        /// false is returned and the Build methods ignore the arguments.
        /// </summary>
        private bool HasArguments()
        {
            return dcg != null && this.A.cjk.T().i() != null;
        }
        
        /// <summary>
        /// All four Build methods use this same switch, differing only in which d.I overload they
        /// call.
        /// </summary>
        public virtual CodeExpression BuildValueExpression()
        {
            if (!HasArguments()){
                return global::d.I.A(this.A.cjk);
            }else{
                return global::d.I.A(dcg, this.A.cjk);
            }
        }
        
        public virtual CodeExpression BuildStatementExpression()
        {
            if (!HasArguments()){
                return global::d.I.a(this.A.cjk);
            }else{
                return global::d.I.a(dcg, this.A.cjk);
            }
        }
        
        public virtual CodeExpression BuildReferenceExpression()
        {
            if (!HasArguments()){
                return global::d.I.B(this.A.cjk);
            }else{
                return global::d.I.B(dcg, this.A.cjk);
            }
        }
        
        public virtual CodeExpression BuildSetupExpression()
        {
            if (!HasArguments()){
                return global::d.I.b(this.A.cjk);
            }else{
                return global::d.I.b(dcg, this.A.cjk);
            }
        }
    }
}
