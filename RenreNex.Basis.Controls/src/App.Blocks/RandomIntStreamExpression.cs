/*
 * Models a two-argument expression node that yields a stream of random integers and turns it into
 * several target forms. ToDescriptor and ToReference compute the result marker from the operands'
 * type masks; ToDescriptor returns an error marker on failure, while ToReference throws and names
 * the operand at fault. Translate renders script text, and CreateExpression or
 * CreateIndexedExpression wrap the operands' own generators in a RandomIntBinding that builds the
 * init expression. Prepend returns a copy bound to a data unit, and only such copies can take the
 * empty-stream branch of GetStatements.
 */
namespace App.Blocks;
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;

using System.CodeDom;


public class RandomIntStreamExpression : App.CodeGeneration.ComputeNodeBase
{
    /// <summary>
    /// Data unit set only by the protected constructor through Prepend; the public constructor
    /// leaves it null, and GetStatements is the only reader.
    /// </summary>
    private ModelGraph.DataUnit descr_1;
    /// <summary>
    /// The two operands, kept in argument order; the error messages in CheckResultType call them
    /// the first and second argument.
    /// </summary>
    private CodeDomAdapters.Expression expr1_1;
    private CodeDomAdapters.Expression expr2_1;

    protected RandomIntStreamExpression( ModelGraph.DataUnit descr, CodeDomAdapters.Expression expr1, CodeDomAdapters.Expression expr2 )
    {
        descr_1 = descr;
        expr1_1 = expr1;
        expr2_1 = expr2;
    }
	
	public RandomIntStreamExpression( CodeDomAdapters.Expression expr1, CodeDomAdapters.Expression expr2 )
	{
        descr_1 = null;
        expr1_1 = expr1;
        expr2_1 = expr2;
    }
    
    public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit descr)
    {
        // The operands are dropped here: the result comes entirely from a new EmptyStream appended
        // to the unit.
        return new App.Translation.EmptyStream().Append( descr );
    }
    
    public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit descr)
    {
        // Builds a new node rather than changing this one: it keeps the unit and uses the Gradient
        // of each operand taken against that same unit.
        return new RandomIntStreamExpression( descr, this.expr1_1.Gradient(descr), this.expr2_1.Gradient(descr) );
    }
    
    private ModelGraph.TypeMask InferResultType(ModelGraph.TypeMask m1, ModelGraph.TypeMask m2)
    {
        // Soft check used by ToDescriptor: a failing operand gives the Error marker instead of an
        // exception.
        if (ModelGraph.TypeMask.IsOptional(m1) && ModelGraph.TypeMask.IsOptional(m2)) { return ModelGraph.TypeMask.TypedFull;  }
        return CodeDomAdapters.CounterDefaults.Error;
    }

    private ModelGraph.TypeMask CheckResultType(ModelGraph.TypeMask m1, ModelGraph.TypeMask m2)
    {
        // The branches name only one operand. If m1 is optional and m2 is not, the second argument
        // is reported. If m1 is not optional, the first argument is reported even when m2 also
        // fails.
        if (ModelGraph.TypeMask.IsOptional(m1) && ModelGraph.TypeMask.IsOptional(m2)) { return ModelGraph.TypeMask.TypedFull; }
        else if (ModelGraph.TypeMask.IsOptional(m1)) { throw new CacheMetricExpressions.InvalidTermException( expr2_1, "Expected the second argument to be a scalar expression" ); }
        else { throw new CacheMetricExpressions.InvalidTermException( expr1_1, "Expected the first argument to be a scalar expression" ); }
    }

    public override ModelGraph.Marker ToDescriptor()
    {
        return new ModelGraph.Marker( InferResultType( expr1_1.Simplify().Options(), expr2_1.Simplify().Options() ) );
    }

    public override ModelGraph.Marker ToReference()
    {
        return new ModelGraph.Marker( CheckResultType( expr1_1.Normalize().Options(), expr2_1.Normalize().Options() ) );
    }

    public override string Translate(string s)
    {
        // Doubled braces are literal braces in string.Format. Both operands are described with the
        // same s, and the first is bound to m1 before the second is bound to m2.
        return string.Format("simulation.Bind({0}, function(m1) {{\n" +
                             "  return simulation.Bind({1}, function(m2) {{\n" +
                             "    return simulation.Return (TranslationOptionModule.RandomIntStream(m1, m2));\n" +
                             "  }})\n" +
                             "}})",
                             expr1_1.Describe(s),
                             expr2_1.Describe(s));
    }

    public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes tenv)
    {
        // The binding casts each operand's generator to IRoundOperator, so an operand whose
        // generator lacks that interface fails with InvalidCastException when it is built.
        return new RandomIntBinding(this, tenv);
    }

    public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes tenv, CodeExpression[] pars)
    {
        return new RandomIntBinding(this, tenv, pars);
    }

    /// <summary>
    /// This node adds no members and no statements of its own. Everything it produces comes from
    /// the binding's init expression.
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
		// Taken only when a unit came through Prepend and that unit reports IsInitUnit; otherwise
		// the operands go to RandomIntStreamFunction.
		if (descr_1 != null && descr_1.IsInitUnit())
		{
			return new App.Evaluation.EmptyStreamExpression();
		}
		else
		{
			return new global::Expressions.RandomIntStreamFunction( expr1_1, expr2_1 );
		}
    }

    public override string ToString ()
    {
        return "Stream.randomInt(" + expr1_1 + ", " + expr2_1 + ")";
    }

    protected class RandomIntBinding: App.Expressions.CodeStreamBase, Core.ICodeGenerator
    {
        private CacheMetricExpressions.IRoundOperator expr1_1;
        private CacheMetricExpressions.IRoundOperator expr2_1;

	    public RandomIntBinding(RandomIntStreamExpression outer, ModelGraph.SimulationCodeTypes tenv)
	    {
	        expr1_1 = (CacheMetricExpressions.IRoundOperator) outer.expr1_1.CreateExpression(tenv);
	        expr2_1 = (CacheMetricExpressions.IRoundOperator) outer.expr2_1.CreateExpression(tenv);
    	}

        public RandomIntBinding(RandomIntStreamExpression outer, ModelGraph.SimulationCodeTypes tenv, CodeExpression[] pars)
        {
            expr1_1 = (CacheMetricExpressions.IRoundOperator) outer.expr1_1.CreateIndexedExpression(tenv, pars);
            expr2_1 = (CacheMetricExpressions.IRoundOperator) outer.expr2_1.CreateIndexedExpression(tenv, pars);
        }

        public virtual CodeExpression GetInitExpression(ModelGraph.SimulationCodeTypes tenv)
        {
            return CacheHoldingMetrics.RandomUniformIntMapCode.BuildUniformIntMapExpression( tenv, expr1_1, expr2_1);
        }
    }
}
