/*
 * Models a triangular random value with exactly three scalar arguments as an expression node.
 * Append and Prepend rebuild the node bound to a unit, sending each argument through Derivative or
 * Gradient. ToDescriptor and ToReference check the arguments left to right. Translate produces a
 * nested-bind script, while the Emit methods forward the arguments, with a null fourth, to the
 * shared QuadGeneratorBuilder helpers. CreateExpression and CreateIndexedExpression return a
 * TriangularParamBuilder that chooses between plain and args-taking builder calls.
 */
using System;
using System.CodeDom;

using App.Blocks;
using App.CodeGeneration;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Scoping;
using App.FunctionTerms;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace BlockComputations;

/// <summary>
/// Parametric triangular node with exactly three arguments; expr4 is always set to null here.
/// </summary>
public class TriangularParamExpression : RandomBaseExpression
{
    /// <summary>
    /// The three arguments, in the order used by the checks, the script and the generators; expr4
    /// is never read except to pass it to QuadGeneratorBuilder.
    /// </summary>
    private Expression expr1;
    private Expression expr2;
    private Expression expr3;
    private Expression expr4;

    /// <summary>
    /// Used by Append and Prepend to build the copy bound to the unit through base(unit).
    /// </summary>
    protected TriangularParamExpression(
		DataUnit unit,
		Expression expr1,
		Expression expr2,
		Expression expr3):base(unit)
    {
        this.expr1 = expr1;
        this.expr2 = expr2;
        this.expr3 = expr3;
        // The shared generators take expr4, so it is cleared to mark the three-argument form.
        this.expr4 = null;
    }

    /// <summary>
    /// Builds a node without a unit; Append or Prepend return a bound copy.
    /// </summary>
    public TriangularParamExpression(
		Expression expr1,
		Expression expr2,
		Expression expr3) : base()
    {
        this.expr1 = expr1;
        this.expr2 = expr2;
        this.expr3 = expr3;
        this.expr4 = null;
    }

    /// <summary>
    /// Arguments go through Derivative here but through Gradient in Evaluate.
    /// </summary>
    public override CodeGenerator Append(DataUnit unit)
    {
		Expression e1 = expr1.Derivative(unit);
		Expression e2 = expr2.Derivative(unit);
		Expression e3 = expr3.Derivative(unit);
		// Returns a new node, so this node keeps its original arguments.
		return new TriangularParamExpression(unit, e1, e2, e3);
    }

	/// <summary>
	/// Mirrors Append, but every argument goes through Gradient instead of Derivative.
	/// </summary>
	public override CodeGenerator Prepend(DataUnit unit)
    {
		Expression e1 = expr1.Gradient(unit);
		Expression e2 = expr2.Gradient(unit);
		Expression e3 = expr3.Gradient(unit);
		return new TriangularParamExpression(unit, e1, e2, e3);
    }

	/// <summary>
	/// Tertiary as soon as one argument does not simplify to Option2; otherwise the base class
	/// decides.
	/// </summary>
	public override Marker ToDescriptor()
    {
		// Later arguments are simplified only if earlier ones passed, so a failing expr1 means
		// expr2 and expr3 are never simplified here.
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
	/// Throws for the first argument that does not normalize to Option2, checking in argument
	/// order.
	/// </summary>
	public override Marker ToReference()
    {
		// Example: if expr1 passes and expr2 fails, the exception carries expr2 and expr3 is never
		// normalized.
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
    /// Same nested-bind layout as the plain triangular script; the innermost call must use the
    /// names m1, m2, m3 bound here.
    /// </summary>
    public override string Translate(string separator)
    {
        // With arguments described as a, b, c this gives simulation.Bind(a, function(m1) { return
        // simulation.Bind(b, function(m2) { return simulation.Bind(c, function(m3) { return
        // simulation.Return(TranslationOptionModule.TriangularParam(m1, m2, m3)); }); }); }).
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

	private string DoTranslationGenerator()
	{
		// The names m1, m2, m3 must match the lambda parameters in the Translate template, or the
		// script refers to unbound names.
		return "simulation.Return(TranslationOptionModule.TriangularParam(m1, m2, m3))";
	}

    /// <summary>
    /// The builder gets null args here, so every render method takes the plain QuadGeneratorBuilder
    /// path.
    /// </summary>
    public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
    {
        return new TriangularParamBuilder(this, unit);
    }

    /// <summary>
    /// The given args are used only when the source context's layer is non-null; otherwise the
    /// plain path is taken even here.
    /// </summary>
    public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] args)
    {
		return new TriangularParamBuilder(this, unit, args);
    }

    public override void EmitMember(CodeTypeMemberCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
		// The fourth argument is the null expr4, which marks the three-argument form for the
		// shared helper.
		QuadGeneratorBuilder.AddQuadMember(builder, unit, type, source, expr1, expr2, expr3, expr4);
    }

    public override void EmitStatements(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
		QuadGeneratorBuilder.AddQuadStatement(builder, unit, type, source, expr1, expr2, expr3, expr4);
    }

    /// <summary>
    /// Emits nothing for the indexed form.
    /// </summary>
    public override void EmitStatementsAt(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type, int index)
    {
    }

    /// <summary>
    /// Emits nothing for assignment.
    /// </summary>
    public override void EmitInitialization(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
    }

    /// <summary>
    /// Finalization still emits code, unlike EmitStatementsAt and EmitInitialization.
    /// </summary>
    public override void EmitFinalization(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
		QuadGeneratorBuilder.AddQuadStatementWrapped(builder, unit, type, source, expr1, expr2, expr3, expr4);
    }

    /// <summary>
    /// No init-unit wrapping here, unlike the plain triangular node.
    /// </summary>
    public override Expression GetStatements()
    {
		// The function is built from the three arguments only; expr4 is not passed.
		return new TriangularParamFunction(expr1, expr2, expr3);
    }

    public override string ToString()
    {
        // The text ignores the unit entirely, e.g. "triangularParam(a, b, c)" with no space before
        // the parenthesis and no unit id.
        return
            "triangularParam" +
            "(" + expr1 + ", " + expr2 + ", " + expr3 + ")";
    }

    /// <summary>
    /// The constructors store only the node and the optional args; the unit given to them is not
    /// kept, and each render method gets its unit as a parameter.
    /// </summary>
    protected class TriangularParamBuilder : DistributionBindingBase, IRoundOperator, ICodeGenerator
    {
        private TriangularParamExpression expr;
        private CodeExpression[] args;

        public TriangularParamBuilder(TriangularParamExpression expr, SimulationCodeTypes unit)
            : this(expr, unit, null)
        {
        }

        public TriangularParamBuilder(TriangularParamExpression expr, SimulationCodeTypes unit, CodeExpression[] args)
        {
            this.expr = expr;
            this.args = args;
        }

        /// <summary>
        /// True only when args exist and the type's context reports a primitive type.
        /// </summary>
        private bool IsPrimitive()
        {
            // The && short-circuits, so with null args the source context is not consulted at all.
            return args != null && expr.source.GetContext().GetLayer() != null;
        }

        /// <summary>
        /// Each render method pairs a QuadGeneratorBuilder call with its WithArgs counterpart,
        /// passing the call's unit and the node's source, plus args in the second form.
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
