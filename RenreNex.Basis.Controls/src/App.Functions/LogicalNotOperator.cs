using System;
using System.CodeDom;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;

namespace App.Functions {

    /// <summary>
    /// An operator of logical negation.
    /// </summary>
    public class LogicalNotOperator : ChainOperatorBase {

	private Mark op;

	private Expression operand;

	/// <summary>
	/// Create an instance of the operator.
	/// </summary>
	public LogicalNotOperator(Mark op, Expression p) {
	    this.op = op;
	    this.operand = p;
	}

	/// <summary>
	/// Return a simulation value within the specified computation unit.
	/// </summary>
	public override Expression Derivative(DataUnit m) {
	    // Builds a new node over the transformed operand, keeping the same op.
	    return new LogicalNotOperator(op, operand.Derivative(m));
	}

	/// <summary>
	/// Return a simulation variable within the specified computation unit.
	/// </summary>
	public override Expression Gradient(DataUnit m) {
	    return new LogicalNotOperator(op, operand.Gradient(m));
	}

	/// <summary>
	/// Lenient typing: a non-optional operand gives Undefined rather than an error.
	/// </summary>
	private TypeMask CombineTypes(TypeMask p) {
	    TypeMask mask = TypeMask.OptionalNested;
	    if (!TypeMask.IsOptional(mask = mask.Intersect(p)))
		return CounterDefaults.Undefined;
	    // Nesting is preserved: a nested operand yields PinnedNested, otherwise Pinned.
	    if (!TypeMask.IsNested(mask))
		return TypeMask.Pinned;
	    else
		return TypeMask.PinnedNested;
	}

	/// <summary>
	/// Strict variant: a non-scalar operand throws InvalidTermException instead.
	/// </summary>
	private TypeMask CombineTypesStrict(TypeMask p) {
	    TypeMask mask = TypeMask.OptionalNested;
	    if (!TypeMask.IsOptional(mask = mask.Intersect(p)))
		throw new InvalidTermException(this, "The argument must be a scalar expression");
	    if (!TypeMask.IsNested(mask))
		return TypeMask.Pinned;
	    else
		return TypeMask.PinnedNested;
	}

	/// <summary>
	/// Return the result type.
	/// </summary>
	public override Marker Simplify() {
	    var result = operand.Simplify();
	    return new Marker(CombineTypes(result.Options()));
	}

	/// <summary>
	/// Return the evaluation type.
	/// </summary>
	public override Marker Normalize() {
	    var eval = operand.Normalize();
	    return new Marker(CombineTypesStrict(eval.Options()));
	}

#region Translation

	/// <summary>
	/// Produce a simulation code.
	/// </summary>
	public override String Describe(string p) {
	    // The operand value is bound to a and the negation is wrapped in simulation.Return.
	    return String.Format(
		"simulation.Bind({0}, function(a) {{ return {1}; }})",
		operand.Describe(p),
		GetFunctionText());
	}

	/// <summary>
	/// Only Value0 is defined; other marks throw, matching ToString and RenderAlt.
	/// </summary>
	private string GetFunctionText() {
	    switch (op) {
	    case Mark.Value0:
		return "simulation.Return(TranslationOptionOperators.Not(a))";
	    default:
		throw new InvalidOperationException();
	    }
	}

	/// <summary>
	/// Return the partially computed result for assembling the simulation code.
	/// </summary>
	public override ICodeGenerator CreateExpression(SimulationCodeTypes p) {
	    return new LogicalNotTranslator(this, p);
	}

	/// <summary>
	/// Return the partially computed result for assembling the simulation code.
	/// </summary>
	public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes p, CodeExpression[] q) {
	    return new LogicalNotTranslator(this, p, q);
	}

	/// <summary>
	/// Return the string representation of the object.
	/// </summary>
	public override string ToString() {
	    switch (op) {
	    case Mark.Value0:
		return "(! " + operand + ")";
	    default:
		throw new InvalidOperationException();
	    }
	}

	/// <summary>
	/// Implements assembling the simulation code of the boolean.
	/// </summary>
	protected class LogicalNotTranslator : IRoundOperator, ICodeGenerator {

	    private LogicalNotOperator owner;

	    private CodeExpression[] arguments;

	    /// <summary>
	    /// Create an instance of the operator.
	    /// </summary>
	    public LogicalNotTranslator(LogicalNotOperator p, SimulationCodeTypes q) : this(p, q, null) {
	    }

	    /// <summary>
	    /// Create an instance of the operator.
	    /// </summary>
	    public LogicalNotTranslator(LogicalNotOperator p, SimulationCodeTypes q, CodeExpression[] r) {
		this.owner = p;
		this.arguments = r;
	    }

	    /// <summary>
	    /// Indexed generation is used only when index arguments were supplied to the translator.
	    /// </summary>
	    private ICodeGenerator GetOperandGenerator(SimulationCodeTypes p) {
		return arguments == null ?
		    owner.operand.CreateExpression(p) :
		    owner.operand.CreateIndexedExpression(p, arguments);
	    }

	    /// <summary>
	    /// Return the code expression for emitting the simulation code.
	    /// </summary>
	    public virtual CodeExpression Render5(SimulationCodeTypes p) {
		// The negated boolean is converted to double for numeric use.
		return ConvertHelper.ToDouble(RenderAlt(p));
	    }

	    /// <summary>
	    /// Return the code expression for emitting the simulation code.
	    /// </summary>
	    public virtual CodeExpression RenderNegated(SimulationCodeTypes p) {
		// The negated boolean is converted to Int32 for integer use.
		return ConvertHelper.ToInt32(RenderAlt(p));
	    }

	    /// <summary>
	    /// Return the code expression for emitting the simulation code.
	    /// </summary>
	    public virtual CodeExpression RenderAlt(SimulationCodeTypes p) {
		switch (owner.op) {
		case Mark.Value0:
		    // Negation is emitted as a comparison with false, since CodeDOM offers no portable
		    // logical-not operator.
		    var x1 = new CodePrimitiveExpression(false);
		    // The operand's generator must implement IRoundOperator, or the cast throws.
		    var x2 = ((IRoundOperator) GetOperandGenerator(p)).RenderAlt(p);
		    return new CodeBinaryOperatorExpression(x1, CodeBinaryOperatorType.IdentityEquality, x2);
		default:
		    throw new InvalidOperationException();
		}
	    }

	}

#endregion Translation

    }

}
