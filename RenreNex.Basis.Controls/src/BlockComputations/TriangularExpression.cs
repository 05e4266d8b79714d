/*
 * Models a triangular random value as an expression node over three scalar arguments and an
 * optional generator held by the base. Append and Prepend rebuild a copy bound to a unit.
 * ToDescriptor and ToReference check that each argument reduces to a scalar, and Translate builds
 * the script text. The emitters and the nested TriangularBuilder pass the node's source unit and
 * arguments on to matching QuadGeneratorBuilder variants. GetStatements turns the node into a
 * TriangularOptionalFunction, wrapped when the source is an init unit.
 */
using System;
using System.CodeDom;

using App.Blocks;
using App.CodeGeneration;
using App.Facility;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Scoping;
using CodeGenerator = CodeDomAdapters.CodeGenerator;
using ExpressionBase = App.Blocks.ExpressionBase;
using TriangularOptionalFunction = App.FunctionTerms.TriangularOptionalFunction;

namespace BlockComputations;

/// <summary>
/// Expression node for triangular random values; holds three scalar arguments plus an optional
/// fourth (the generator) kept by the base class, which may be null.
/// </summary>
public class TriangularExpression : ExpressionBase
{
    /// <summary>
    /// The three arguments in order; each constructor sets all three, and that order is kept in
    /// Translate, ToString and every QuadGeneratorBuilder call.
    /// </summary>
    private Expression expr1;
    private Expression expr2;
    private Expression expr3;

    /// <summary>
    /// Binds the new node to a unit through the base; Append and Prepend use it to return their
    /// bound copies.
    /// </summary>
    protected TriangularExpression(
		DataUnit unit,
		Expression expr1,
		Expression expr2,
		Expression expr3,
		Expression argument):base(unit, argument)
    {
        this.expr1 = expr1;
        this.expr2 = expr2;
        this.expr3 = expr3;
    }

    /// <summary>
    /// Form without a generator; the base is built with no unit and no argument passed.
    /// </summary>
    public TriangularExpression(
		Expression expr1,
		Expression expr2,
		Expression expr3) : base()
    {
        this.expr1 = expr1;
        this.expr2 = expr2;
        this.expr3 = expr3;
    }

    /// <summary>
    /// Form with a generator, which the base stores as argument.
    /// </summary>
    public TriangularExpression(
		Expression expr1,
		Expression expr2,
		Expression expr3,
		Expression argument) : base(argument)
    {
        this.expr1 = expr1;
        this.expr2 = expr2;
        this.expr3 = expr3;
    }

    /// <summary>
    /// Rebuilds the node bound to the unit; the three arguments go through Derivative but the
    /// generator goes through Gradient, so the two paths are not symmetric.
    /// </summary>
    public override CodeGenerator Append(DataUnit unit)
    {
		// Each argument is bound separately through Derivative, in argument order, before the copy
		// is built.
		Expression e1 = expr1.Derivative(unit);
		Expression e2 = expr2.Derivative(unit);
		Expression e3 = expr3.Derivative(unit);
        // A null argument must stay null, since ToString and the generators tell the two forms apart
        // by it.
        if (this.argument == null)
        {
            return new TriangularExpression(unit, e1, e2, e3, null);
        }
        else
        {
            return new TriangularExpression(unit, e1, e2, e3, argument.Gradient(unit));
        }
    }

	/// <summary>
	/// Unlike Append, all three arguments here go through Gradient, the same as the generator.
	/// </summary>
	public override CodeGenerator Prepend(DataUnit unit)
    {
		Expression e1 = expr1.Gradient(unit);
		Expression e2 = expr2.Gradient(unit);
		Expression e3 = expr3.Gradient(unit);
        if (this.argument == null)
        {
            return new TriangularExpression(unit, e1, e2, e3, null);
        }
        else
        {
            return new TriangularExpression(unit, e1, e2, e3, argument.Gradient(unit));
        }
    }

	/// <summary>
	/// Checks the simplified arguments in order and returns Tertiary at the first that is not
	/// Option2; for example, a non-scalar expr2 gives Tertiary without expr3 being looked at. The
	/// base decides only when all three pass.
	/// </summary>
	public override Marker ToDescriptor()
    {
		if (!expr1.Simplify().IsOption2())
		{
            return Marker.Tertiary;
		}
		else if (!expr2.Simplify().IsOption2())
		{
            return Marker.Tertiary;
		}
		else if (!expr3.Simplify().IsOption2())
		{
            return Marker.Tertiary;
		}
		else
		{
            return base.ToDescriptor();
		}
    }

	/// <summary>
	/// Same order of checks as ToDescriptor but on the normalized form, and it throws instead of
	/// returning, naming the first failing argument.
	/// </summary>
	public override Marker ToReference()
    {
		if (!expr1.Normalize().IsOption2())
		{
			throw new InvalidTermException(expr1, "The argument must be a scalar expression");
		}
		else if (!expr2.Normalize().IsOption2())
		{
			throw new InvalidTermException(expr2, "The argument must be a scalar expression");
		}
		else if (!expr3.Normalize().IsOption2())
		{
			throw new InvalidTermException(expr3, "The argument must be a scalar expression");
		}
		else
		{
			return base.ToReference();
		}
    }

    /// <summary>
    /// Chains three nested binds so m1, m2 and m3 are in scope in the innermost return; doubled
    /// braces are literal braces under String.Format. The script ignores argument.
    /// </summary>
    public override string Translate(string separator)
    {
        // Placeholders 0 to 2 take the described arguments and 3 the innermost body, so m1 is
        // bound to the first argument's value.
        string code = "simulation.Bind({0}, function(m1) {{ return simulation.Bind({1}, function(m2) {{ return simulation.Bind({2}, function(m3) {{ return {3}; }}); }}); }})";
        object[] args =
            new object[]
            {
                expr1.Describe(separator),
                expr2.Describe(separator),
                expr3.Describe(separator),
                DoTranslationGenerator()
            };
        return String.Format(code, args);
    }

	/// <summary>
	/// The names m1, m2 and m3 must match the lambda parameters in Translate's format string, or
	/// the script refers to unbound names.
	/// </summary>
	private string DoTranslationGenerator()
	{
		return "simulation.Return(TranslationOptionModule.Triangular(m1, m2, m3))";
	}

    /// <summary>
    /// Builder with no index arguments, so it always renders the plain forms.
    /// </summary>
    public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
    {
        return new TriangularBuilder(this, unit);
    }

    /// <summary>
    /// The index arguments are used only when the source's context also has a layer.
    /// </summary>
    public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] args)
    {
		return new TriangularBuilder(this, unit, args);
    }

    /// <summary>
    /// Each emitter hands the source unit, the three arguments and the generator to its own
    /// QuadGeneratorBuilder variant.
    /// </summary>
    public override void EmitMember(CodeTypeMemberCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
		QuadGeneratorBuilder.AddQuadMember(builder, unit, type, source, expr1, expr2, expr3, argument);
    }

    public override void EmitStatements(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
		QuadGeneratorBuilder.AddQuadStatement(builder, unit, type, source, expr1, expr2, expr3, argument);
    }

    public override void EmitStatementsAt(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type, int index)
    {
		QuadGeneratorBuilder.AddQuadIndexedStatement(builder, unit, type, index, source, expr1, expr2, expr3, argument);
    }

    /// <summary>
    /// Initialization uses the Core variant of the statement builder.
    /// </summary>
    public override void EmitInitialization(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
		QuadGeneratorBuilder.AddQuadStatementCore(builder, unit, type, source, expr1, expr2, expr3, argument);
    }

    /// <summary>
    /// Finalization uses the Wrapped variant.
    /// </summary>
    public override void EmitFinalization(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
		QuadGeneratorBuilder.AddQuadStatementWrapped(builder, unit, type, source, expr1, expr2, expr3, argument);
    }

    public override Expression GetStatements()
    {
		// Reads source without a null check, so this needs a bound node, unlike ToString.
		if (source.IsInitUnit())
		{
            return new InitWrapper(new TriangularOptionalFunction(expr1, expr2, expr3, argument));
		}
		else
		{
            return new TriangularOptionalFunction(expr1, expr2, expr3, argument);
		}
    }

    /// <summary>
    /// Text form depends on whether the generator is present and on the unit: no unit gives "triangular (a,
    /// b, c)", an init unit gives "init (triangular:id (…))", an init-owned unit shows its init
    /// unit's id.
    /// </summary>
    public override string ToString()
    {
		// Both branches differ only in whether the generator is appended. With arguments 1, 2, 3
		// and generator g on an ordinary unit with id 5, the text is "triangular:5 (1, 2, 3, g)".
		if (argument == null)
		{
	        string result =
			    "(" + expr1 + ", " + expr2 + ", " + expr3 + ")";
        	if (source == null)
        	{
            	return "triangular " + result;
        	}
        	else if (source.IsInitUnit())
        	{
            	return "init (triangular:" + source.GetId() + " " + result + ")";
        	}
        	else if (source.IsInitOwned())
        	{
	            return "triangular:" + source.GetInitUnit().GetId() + " " + result;
        	}
        	else
        	{
        	    return "triangular:" + source.GetId() + " " + result;
        	}
		}
		else
		{
	        string result =
			    "(" + expr1 + ", " + expr2 + ", " + expr3 + ", " + argument + ")";
        	if (source == null)
        	{
            	return "triangular " + result;
        	}
        	else if (source.IsInitUnit())
        	{
            	return "init (triangular:" + source.GetId() + " " + result + ")";
        	}
        	else if (source.IsInitOwned())
        	{
	            return "triangular:" + source.GetInitUnit().GetId() + " " + result;
        	}
        	else
        	{
        	    return "triangular:" + source.GetId() + " " + result;
        	}
		}
    }

    /// <summary>
    /// Renders the node as code; each render method chooses between a plain QuadGeneratorBuilder
    /// form and a form that takes the index arguments.
    /// </summary>
    protected class TriangularBuilder : DistributionBindingBase, IRoundOperator, ICodeGenerator
    {
        private TriangularExpression expr;
        private CodeExpression[] args;

        public TriangularBuilder(TriangularExpression expr, SimulationCodeTypes unit)
            : this(expr, unit, null)
        {
        }

        public TriangularBuilder(TriangularExpression expr, SimulationCodeTypes unit, CodeExpression[] args)
        {
            this.expr = expr;
            this.args = args;
        }

        /// <summary>
        /// Requires both index arguments and a layer on the source's context; index arguments
        /// without a layer fall back to the plain forms.
        /// </summary>
        private bool IsPrimitive()
        {
            return args != null && expr.source.GetContext().GetLayer() != null;
        }

        /// <summary>
        /// Builds either through BuildQuad or through BuildQuadWithArgs.
        /// </summary>
        public virtual CodeExpression Render5(SimulationCodeTypes unit)
        {
            if (!IsPrimitive())
            {
                return QuadGeneratorBuilder.BuildQuad(unit, expr.source);
            }
            else
            {
                return QuadGeneratorBuilder.BuildQuadWithArgs(unit, args, expr.source);
            }
        }

        /// <summary>
        /// Same choice as Render5, using the Core builders.
        /// </summary>
        public virtual CodeExpression RenderNegated(SimulationCodeTypes unit)
        {
            if (!IsPrimitive())
            {
                return QuadGeneratorBuilder.BuildQuadCore(unit, expr.source);
            }
            else
            {
                return QuadGeneratorBuilder.BuildQuadWithArgsCore(unit, args, expr.source);
            }
        }

        /// <summary>
        /// Same choice, using the Wrapped builders.
        /// </summary>
        public virtual CodeExpression RenderAlt(SimulationCodeTypes unit)
        {
            if (!IsPrimitive())
            {
                return QuadGeneratorBuilder.BuildQuadWrapped(unit, expr.source);
            }
            else
            {
                return QuadGeneratorBuilder.BuildQuadWithArgsWrapped(unit, args, expr.source);
            }
        }

        /// <summary>
        /// Same choice, using the Alternate builders.
        /// </summary>
        public virtual CodeExpression CreateGenValue(SimulationCodeTypes unit)
        {
            if (!IsPrimitive())
            {
                return QuadGeneratorBuilder.BuildQuadAlternate(unit, expr.source);
            }
            else
            {
                return QuadGeneratorBuilder.BuildQuadAlternateWithArgs(unit, args, expr.source);
            }
        }
    }
}
