/*
 * Represents a triangular stream call over three operands. Reduce rebuilds the node from the three
 * reduced operands and keeps the context, while Evaluate hands off to a separate I.rw node. Typing
 * requires all three operands to be scalar: ResolveType falls back to C.r.a when they are not, and
 * ResolveScalarType throws for the first operand that fails. The simulation script binds the
 * operands in order before applying TriangularStream. Code comes only from
 * TriangularStreamCodeBuilder, which combines one builder per operand, because the Emit methods
 * add nothing.
 */
using System.CodeDom;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using a;
using ExpressionSemantics;

namespace StreamAndUnlinkExpressions;

public partial class TriangularStreamExpression : global::e.v
{
    private global::ExpressionTree.Operand dcr;
    private global::ExpressionTree.Operand dcq;
    private global::ExpressionTree.Operand dcp;
    /// <summary>
    /// Null from the public constructor and set by Reduce; it selects the ToCompiledForm branch.
    /// </summary>
    private global::ExpressionSemantics.EvalContext dco;
    protected TriangularStreamExpression(EvalContext context, Operand first, Operand second, Operand third) 
    {
        dco = context;
        dcp = first;
        dcq = second;
        dcr = third;
    }
    
    public TriangularStreamExpression(Operand first, Operand second, Operand third)
    {
        dco = null;
        dcp = first;
        dcq = second;
        dcr = third;
    }
    
    public override ExpressionNode Evaluate(EvalContext context)
    {
        // Ignores the three operands entirely and returns whatever a fresh I.rw produces for the
        // context.
        return new global::I.rw().Evaluate(context);
    }
    
    public override ExpressionNode Reduce(EvalContext context)
    {
        return new TriangularStreamExpression(context, dcp.g(context), dcq.g(context), dcr.g(context));
    }
    
    /// <summary>
    /// Lenient form used by ResolveType: a non-scalar operand yields the fallback type instead of
    /// an error.
    /// </summary>
    private global::a.M InferType(global::a.M first, global::a.M second, global::a.M third)
    {
        if (global::a.M.B(first) && global::a.M.B(second) && global::a.M.B(third)){
            return global::a.M.aqn;
        }else{
            return global::C.r.a;
        }
    }
    
    /// <summary>
    /// Strict form with checks in order first, second, third. Example: if the second and third are
    /// both non-scalar, the error names only the second operand.
    /// </summary>
    private global::a.M CheckType(global::a.M first, global::a.M second, global::a.M third)
    {
        if (!global::a.M.B(first)){
            throw new global::d.M(dcp, "Expected the first argument to be a scalar expression");
        }
        if (!global::a.M.B(second)){
            throw new global::d.M(dcq, "Expected the second argument to be a scalar expression");
        }
        if (!global::a.M.B(third)){
            throw new global::d.M(dcr, "Expected the third argument to be a scalar expression");
        }
        return global::a.M.aqn;
    }
    
    /// <summary>
    /// Uses each operand's v() type, while ResolveScalarType uses W(), so the two can disagree on
    /// the same operands.
    /// </summary>
    public override TypeRef ResolveType()
    {
        return new TypeRef(InferType(dcp.v().A(), dcq.v().A(), dcr.v().A()));
    }
    
    public override TypeRef ResolveScalarType()
    {
        return new TypeRef(CheckType(dcp.W().A(), dcq.W().A(), dcr.W().A()));
    }
    
    /// <summary>
    /// Doubled braces are literal braces for string.Format. The nesting binds operand one as m1,
    /// then m2, then m3, so the operands' scripts run in that order, each translated in the same
    /// scope.
    /// </summary>
    public override string ToSimulationScript(string scope)
    {
        return string.Format("simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Bind({2}, function(m3) {{\n      return simulation.Return (TranslationOptionModule.TriangularStream(m1, m2, m3));\n    }})\n  }})\n}})", dcp.a(scope), dcq.a(scope), dcr.a(scope));
    }
    
    public override ValueExpression CreateCodeBuilder()
    {
        return new TriangularStreamCodeBuilder(this);
    }
    
    public override ValueExpression CreateCodeBuilder(CodeExpression[] arguments)
    {
        return new TriangularStreamCodeBuilder(this, arguments);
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
    /// With no context, or a context whose aC() is false, the compiled node carries the three
    /// operands as they stand; otherwise an operand-free F.U is returned.
    /// </summary>
    public override Operand ToCompiledForm()
    {
        if (dco == null || !dco.aC()){
            return new global::H.S(dcp, dcq, dcr);
        }else{
            return new global::F.U();
        }
    }
    
    public override string ToString()
    {
        // A null operand prints as nothing, for example "Stream.triangular(a, , c)".
        return "Stream.triangular(" + dcp?.ToString() + ", " + dcq?.ToString() + ", " + dcr?.ToString() + ")";
    }
        protected class TriangularStreamCodeBuilder : global::d.Y, ValueExpression
    {
        /// <summary>
        /// Each operand's builder is cast to d.w, so an operand whose builder is of another type
        /// throws InvalidCastException while this builder is being constructed.
        /// </summary>
        public TriangularStreamCodeBuilder(TriangularStreamExpression expression)
        {
            this.A = (global::d.w)expression.dcp.A();
            this.a = (global::d.w)expression.dcq.A();
            this.B = (global::d.w)expression.dcr.A();
        }
        
        /// <summary>
        /// The same argument array is handed to all three operands.
        /// </summary>
        public TriangularStreamCodeBuilder(TriangularStreamExpression expression, CodeExpression[] arguments)
        {
            this.A = (global::d.w)expression.dcp.A(arguments);
            this.a = (global::d.w)expression.dcq.A(arguments);
            this.B = (global::d.w)expression.dcr.A(arguments);
        }
        
        /// <summary>
        /// Value expressions are taken in operand order: first, second, third.
        /// </summary>
        public virtual CodeExpression BuildCodeExpression()
        {
            return global::d.i.A(this.A.BuildValueExpression(), this.a.BuildValueExpression(), this.B.BuildValueExpression());
        }
    }
}
