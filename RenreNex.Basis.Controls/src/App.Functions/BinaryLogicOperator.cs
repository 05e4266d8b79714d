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
    /// An operator of logical conjunction/disjunction.
    /// </summary>
    public class BinaryLogicOperator : ChainOperatorBase {

	private Expression left;

	private Level op;

	private Expression right;

	/// <summary>
	/// Create an instance of the operator.
	/// </summary>
	public BinaryLogicOperator(Expression p, Level op, Expression q) {
	    this.left = p;
	    this.op = op;
	    this.right = q;
	}

	/// <summary>
	/// Return a simulation value within the specified computation unit.
	/// </summary>
	public override Expression Derivative(DataUnit m) {
	    // Both operands are transformed into the same unit and a new operator is built, leaving
	    // this instance unchanged.
	    return new BinaryLogicOperator(left.Derivative(m), op, right.Derivative(m));
	}

	/// <summary>
	/// Return a simulation variable within the specified computation unit.
	/// </summary>
	public override Expression Gradient(DataUnit m) {
	    return new BinaryLogicOperator(left.Gradient(m), op, right.Gradient(m));
	}

	/// <summary>
	/// Lenient typing: returns Undefined instead of failing when either operand is not optional
	/// within OptionalNested.
	/// </summary>
	private TypeMask CombineTypes(TypeMask p, TypeMask q) {
	    // Starts from OptionalNested so the result can only narrow; each Intersect keeps what both
	    // sides allow.
	    TypeMask mask = TypeMask.OptionalNested;
	    if (!TypeMask.IsOptional(mask = mask.Intersect(p)))
		return CounterDefaults.Undefined;
	    // The mask already holds the left intersection here, so the right test covers both
	    // operands together.
	    if (!TypeMask.IsOptional(mask = mask.Intersect(q)))
		return CounterDefaults.Undefined;
	    else if (!TypeMask.IsNested(mask))
		return TypeMask.Pinned;
	    else
		return TypeMask.PinnedNested;
	}

	/// <summary>
	/// Strict counterpart of CombineTypes: same narrowing, but a non-scalar operand raises an error
	/// naming which side failed.
	/// </summary>
	private TypeMask CombineTypesStrict(TypeMask p, TypeMask q) {
	    TypeMask mask = TypeMask.OptionalNested;
	    if (!TypeMask.IsOptional(mask = mask.Intersect(p)))
		throw new InvalidTermException(this, "The first (left) argument must be a scalar expression");
	    if (!TypeMask.IsOptional(mask = mask.Intersect(q)))
		throw new InvalidTermException(this, "The second (right) argument must be a scalar expression");
	    else if (!TypeMask.IsNested(mask))
		return TypeMask.Pinned;
	    else
		return TypeMask.PinnedNested;
	}

	/// <summary>
	/// Return the result type.
	/// </summary>
	public override Marker Simplify() {
	    var result1 = left.Simplify();
	    var result2 = right.Simplify();
	    return new Marker(CombineTypes(result1.Options(), result2.Options()));
	}

	/// <summary>
	/// Return the evaluation type.
	/// </summary>
	public override Marker Normalize() {
	    var eval1 = left.Normalize();
	    var eval2 = right.Normalize();
	    return new Marker(CombineTypesStrict(eval1.Options(), eval2.Options()));
	}

#region Translation

	/// <summary>
	/// Produce a simulation code.
	/// </summary>
	public override String Describe(string p) {
	    // The left value is bound to a, the right is evaluated into b inside the callback, and the
	    // operator text combines them; doubled braces survive String.Format as literal braces.
	    return String.Format(
		"simulation.Bind({0}, function(a) {{\n" +
		"  var b = {1};\n" +
		"  return {2};\n" +
		"}})",
		left.Describe(p),
		right.Describe(p),
		GetFunctionText());
	}

	/// <summary>
	/// Only Value0 (and) and Value1 (or) are supported; any other level throws.
	/// </summary>
	private string GetFunctionText() {
	    switch (op) {
	    case Level.Value0:
		return "TranslationOptionOperators.And(a, b)";
	    case Level.Value1:
		return "TranslationOptionOperators.Or(a, b)";
	    default:
		throw new InvalidOperationException();
	    }
	}

	/// <summary>
	/// Return the partially computed result for assembling the simulation code.
	/// </summary>
	public override ICodeGenerator CreateExpression(SimulationCodeTypes p) {
	    return new BinaryLogicTranslator(this, p);
	}

	/// <summary>
	/// Return the partially computed result for assembling the simulation code.
	/// </summary>
	public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes p, CodeExpression[] q) {
	    return new BinaryLogicTranslator(this, p, q);
	}

	/// <summary>
	/// Return the string representation of the object.
	/// </summary>
	public override string ToString() {
	    // Keep these cases in step with GetFunctionText and RenderAlt, which switch on the same
	    // levels.
	    switch (op) {
	    case Level.Value0:
		return "(" + left + " && " + right + ")";
	    case Level.Value1:
		return "(" + left + " || " + right + ")";
	    default:
		throw new InvalidOperationException();
	    }
	}

	/// <summary>
	/// Implements assembling the simulation code of the boolean.
	/// </summary>
	protected class BinaryLogicTranslator : IRoundOperator, ICodeGenerator {

	    private BinaryLogicOperator owner;

	    private CodeExpression[] arguments;

	    /// <summary>
	    /// Create an instance of the operator.
	    /// </summary>
	    public BinaryLogicTranslator(BinaryLogicOperator p, SimulationCodeTypes q) : this(p, q, null) {
	    }

	    /// <summary>
	    /// Create an instance of the operator.
	    /// </summary>
	    public BinaryLogicTranslator(BinaryLogicOperator p, SimulationCodeTypes q, CodeExpression[] r) {
		this.owner = p;
		this.arguments = r;
	    }

	    /// <summary>
	    /// With no index arguments the plain expression generator is used; otherwise the operand is
	    /// indexed by them.
	    /// </summary>
	    private ICodeGenerator GetLeftGenerator(SimulationCodeTypes p) {
		return arguments == null ?
		    owner.left.CreateExpression(p) :
		    owner.left.CreateIndexedExpression(p, arguments);
	    }

	    private ICodeGenerator GetRightGenerator(SimulationCodeTypes p) {
		return arguments == null ?
		    owner.right.CreateExpression(p) :
		    owner.right.CreateIndexedExpression(p, arguments);
	    }

	    /// <summary>
	    /// Return the code expression for emitting the simulation code.
	    /// </summary>
	    public virtual CodeExpression Render5(SimulationCodeTypes p) {
		// The boolean result is converted to double for numeric contexts.
		return ConvertHelper.ToDouble(RenderAlt(p));
	    }

	    /// <summary>
	    /// Return the code expression for emitting the simulation code.
	    /// </summary>
	    public virtual CodeExpression RenderNegated(SimulationCodeTypes p) {
		// The boolean result is converted to Int32 for integer contexts.
		return ConvertHelper.ToInt32(RenderAlt(p));
	    }

	    /// <summary>
	    /// Return the code expression for emitting the simulation code.
	    /// </summary>
	    public virtual CodeExpression RenderAlt(SimulationCodeTypes p) {
		// Both operands must produce generators implementing IRoundOperator, or the casts throw.
		var x1 = ((IRoundOperator) GetLeftGenerator(p)).RenderAlt(p);
		var x2 = ((IRoundOperator) GetRightGenerator(p)).RenderAlt(p);
		switch (owner.op) {
		case Level.Value0:
		    // BooleanAnd and BooleanOr short-circuit in generated C#, so the right operand may go
		    // unevaluated.
		    return new CodeBinaryOperatorExpression(x1, CodeBinaryOperatorType.BooleanAnd, x2);
		case Level.Value1:
		    return new CodeBinaryOperatorExpression(x1, CodeBinaryOperatorType.BooleanOr, x2);
		default:
		    throw new InvalidOperationException();
		}
	    }

	}

#endregion Translation

    }

}
