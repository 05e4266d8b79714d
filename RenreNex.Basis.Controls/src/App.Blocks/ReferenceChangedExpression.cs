/*
 * Models a one-operand expression node that reports when a reference changes, and converts it into
 * a result marker, script text and generated code. The operand must have an async type mask.
 * ToDescriptor otherwise falls back to the Tertiary marker, while ToReference throws. Generated
 * code comes only from ReferenceChangedBinding, which wraps the operand's generator and asks
 * ChangedMapLazyExpressionCode for the expression. The node emits no members or statements of its
 * own.
 */
namespace App.Blocks;
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;

using System.CodeDom;


public class ReferenceChangedExpression : App.CodeGeneration.ComputeNodeBase
{
    /// <summary>
    /// Set through the protected constructor when Prepend runs; the public constructor leaves it
    /// null.
    /// </summary>
    private ModelGraph.DataUnit descr_1;
    private CodeDomAdapters.Expression expr1_1;

    protected ReferenceChangedExpression( ModelGraph.DataUnit descr, CodeDomAdapters.Expression expr )
    {
        descr_1 = descr;
        expr1_1 = expr;
    }
    
	public ReferenceChangedExpression( CodeDomAdapters.Expression expr1 )
	{
        descr_1 = null;
        expr1_1 = expr1;
    }
    
    public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit descr)
    {
        // The operand is dropped: the result is a new EmptySignal appended to the unit.
        return new App.Translation.EmptySignal().Append(descr);
    }
    
    public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit descr)
    {
        // Returns a new node holding the unit and the operand's Gradient against it, leaving this
        // node unchanged.
        return new ReferenceChangedExpression( descr, this.expr1_1.Gradient(descr) );
    }

    public override ModelGraph.Marker ToDescriptor()
    {
        // Soft check on the simplified operand: async gives RangedOptional, and anything else
        // yields Tertiary instead of an error.
        if (ModelGraph.TypeMask.IsAsync( expr1_1.Simplify().Options() ))
        {
            return new ModelGraph.Marker( ModelGraph.TypeMask.RangedOptional );
        }
        else
        {
            return ModelGraph.Marker.Tertiary;
        }
    }

    public override ModelGraph.Marker ToReference()
    {
        // Strict counterpart on the normalized operand; a non-async operand throws an exception
        // that names it.
        if (ModelGraph.TypeMask.IsAsync(expr1_1.Normalize().Options()))
        {
            return new ModelGraph.Marker( ModelGraph.TypeMask.RangedOptional );
        }
        else
        {
            throw new CacheMetricExpressions.InvalidTermException( expr1_1, "Expected the reference entity" );
        }
    }

    public override string Translate(string s)
    {
        // Doubled braces are literal braces for string.Format. The operand is bound to r and
        // passed to the dynamics expression.
        return string.Format("simulation.Bind({0}, function(r) {{\n" +
                             "  return TranslationOptionModule.ReferenceComputationChangedDynamicsExpression (r);\n" +
                             "}})",
                             expr1_1.Describe(s));
    }

    public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes tenv)
    {
        return new ReferenceChangedBinding(this, tenv);
    }

    public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes tenv, CodeExpression[] pars)
    {
        return new ReferenceChangedBinding(this, tenv, pars);
    }

    /// <summary>
    /// Empty Emit methods: this node adds no fields or statements, and its code comes from the
    /// binding alone.
    /// </summary>
    public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p)
    {
    }

    public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p)
    {
    }

    public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p, int level)
    {
    }

    public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p)
    {
    }

    public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p)
    {
    }

    public override CodeDomAdapters.Expression GetStatements()
    {
       // Unlike the random-int node, this result never depends on the stored unit.
       return new global::Expressions.ReferenceChangedFunction(expr1_1);
    }

    public override string ToString ()
    {
        return "Ref.changed(" + expr1_1 + ")";
    }

    protected class ReferenceChangedBinding : CacheMetricExpressions.ExpressionBase, Core.ICodeGenerator
    {
        private CacheMetricExpressions.IFloorOperator expr1_1;

	    public ReferenceChangedBinding(ReferenceChangedExpression outer, ModelGraph.SimulationCodeTypes tenv)
	    {
	        // The cast requires the operand's generator to implement IFloorOperator; otherwise
	        // construction throws InvalidCastException.
	        expr1_1 = (CacheMetricExpressions.IFloorOperator) outer.expr1_1.CreateExpression(tenv);
    	}

        public ReferenceChangedBinding(ReferenceChangedExpression outer, ModelGraph.SimulationCodeTypes tenv, CodeExpression[] pars)
        {
            expr1_1 = (CacheMetricExpressions.IFloorOperator) outer.expr1_1.CreateIndexedExpression(tenv, pars);
        }

        public virtual CodeExpression GetPlainExpression(ModelGraph.SimulationCodeTypes tenv)
        {
            return CacheHoldingMetrics.ChangedMapLazyExpressionCode.BuildChangedMapLazyAltExpression( tenv, this.expr1_1 );
        }
    }
}
