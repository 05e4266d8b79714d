/*
 * Defines expression-tree nodes for a double constant and for Erlang and exponential random
 * distributions. DoubleConstant is a leaf that evaluates and simplifies to itself and renders its
 * value as display text, simulation code and a CodeDom expression through the nested
 * DoubleCodeExpression. The distribution classes branch on the evaluation context's mode: at block
 * top level they wrap their operands in a function block and translate it, when nested inside a
 * block they return a ComputationException operand, and otherwise they defer to the base class.
 * Their runtime nodes and text include the Input operand only when it is not null.
 */
using System;
using System.Globalization;
using System.CodeDom;
using System.Linq.Expressions;
using Distributions;

namespace StreamAndUnlinkExpressions
{
  public class DoubleConstant : global::App.Queueing.NumericExpression
  {
    /// <summary>
    /// Set only by the constructor, so a node's value stays fixed for its lifetime.
    /// </summary>
    private double constantValue;
    public DoubleConstant (double ba)
    {
      constantValue = ba;
    }

    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    public double Value() => constantValue;

    /// <summary>
    /// Evaluate and Simplify below return the node itself because a constant has nothing left to
    /// reduce.
    /// </summary>
    public override bool IsConstant () => true;

    public override bool IsEqualTo(double ba) => constantValue == ba;

    /// <summary>
    /// The int is widened to double before comparing, so a constant of 3.0 equals 3.
    /// </summary>
    public override bool IsEqualTo(int ba) => constantValue == ba;

    public override global::ExpressionTree.Operand Evaluate(ExpressionSemantics.EvalContext ba) => this;

    public override global::ExpressionTree.Operand Simplify(ExpressionSemantics.EvalContext ba) => this;

    public override ExpressionSemantics.ExpressionInfo ToConstantNode () => global::ExpressionSemantics.ExpressionInfo.FromConstant(this.constantValue);

    public override ExpressionSemantics.TypeRef ZeroDerivative() => new ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.Double);

    public override ExpressionSemantics.TypeRef ZeroGradient () => new ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.Double);

    /// <summary>
    /// The argument is ignored; the invariant culture keeps '.' as the decimal separator, so 2.5 is
    /// written as "2.5" even where the current culture uses a comma.
    /// </summary>
    public override string ToSimulationCode(string ba) =>
      String.Format ("simulation.Return(TranslationOptionModule.FromDouble({0}))",
                     Convert.ToString (constantValue, CultureInfo.InvariantCulture.NumberFormat));

    public override double? ToNullableDouble () => new double?(constantValue);

    /// <summary>
    /// Always empty, even for whole values, so a constant of 3.0 yields null here.
    /// </summary>
    public override int? ToNullableInt () => new int?();

    public override global::CodeExpressions.ValueExpression ToCodeDom() => new DoubleCodeExpression (this);

    /// <summary>
    /// The arguments are ignored and the result matches ToCodeDom.
    /// </summary>
    public override global::CodeExpressions.ValueExpression ToCodeDomWithArgs(CodeExpression[] ba) => new DoubleCodeExpression (this);

    /// <summary>
    /// Negative values are wrapped in parentheses, so -2 becomes "(-2)" and stays grouped when
    /// embedded in larger text; infinities and NaN are spelled as words.
    /// </summary>
    public override string ToString()
    {
      if (Double.IsInfinity (constantValue)) {
        if (Double.IsPositiveInfinity (constantValue)) {
          return "infinity";
        } else {
          return "(- infinity)";
        }
      } else if (Double.IsNaN(constantValue)) {
        return "nan";
      } else if (constantValue < 0) {
        return "(" + Convert.ToString (constantValue, CultureInfo.InvariantCulture.NumberFormat) + ")";
      } else {
        return Convert.ToString (constantValue, CultureInfo.InvariantCulture.NumberFormat);
      }
    }

    /// <summary>
    /// Uses ==, so two NaN constants are unequal and 0.0 equals -0.0; any other object falls back
    /// to the base comparison.
    /// </summary>
    public override bool Equals (object ba)
    {
      if (ba is DoubleConstant) {
        return
          constantValue ==
          ((DoubleConstant)ba).constantValue;
      } else {
        return base.Equals (ba);
      }
    }

    public override int GetHashCode()
    {
      return
        constantValue.GetHashCode ();
    }

    protected class DoubleCodeExpression : global::ExpressionCompilation.ArgumentExpression,
    global::CodeExpressions.ValueExpression
    {
      public DoubleCodeExpression (DoubleConstant ba)
      {
        Number = ba.constantValue;
      }

      public virtual CodeExpression ToCodeExpression ()
      {
        // Casting to int and back detects whole numbers, so 4.0 becomes the primitive 4 wrapped in
        // a cast to double. Values outside the int range, infinities and NaN fail this test and
        // reach the later branches.
        if (Number == (int)Number) {
          CodeExpression b = new CodePrimitiveExpression ((Object)Number);
          return
            new CodeCastExpression (
              typeof(double),
              b);
        } else if (Double.IsInfinity(Number)) {
          if (Double.IsPositiveInfinity (Number)) {
            return new CodeFieldReferenceExpression (new CodeTypeReferenceExpression (typeof(double)), "PositiveInfinity");
          } else {
            return new CodeFieldReferenceExpression (new CodeTypeReferenceExpression (typeof(double)), "NegativeInfinity");
          }
        } else if (Double.IsNaN(Number)) {
          return new CodeFieldReferenceExpression (new CodeTypeReferenceExpression (typeof(double)), "NaN");
        } else {
          return new CodePrimitiveExpression((Object)Number);
        }
      }

      public virtual CodeExpression ToInvertedCode () => global::B.Moments.Invert (ToCodeExpression ());

      public virtual CodeExpression ToNegatedCode () => global::B.Moments.Negate (ToCodeExpression ());
    }
  }

  /// <summary>
  /// ErlangDistribution translates this block at block top level; its runtime node is an
  /// ErlangPairCall over the same two operands.
  /// </summary>
  public class ErlangFunction : global::Blocks.GeneratorBlock
  {
    public ErlangFunction(global::ExpressionTree.Operand a, global::ExpressionTree.Operand ba)
    {
      First = a;
      Second = ba;
    }

    protected override global::ExpressionTree.ExpressionNode CreateRuntimeFunction () =>
      new global::Exponential.ErlangPairCall (First, Second);

    public override string ToString() =>
      $"erlang({First}, {Second})";

  }

  /// <summary>
  /// Follows the same two-operand pattern as ErlangFunction, but as a forwarding block whose
  /// runtime node is an ErlangParamCall.
  /// </summary>
  public class ErlangParamFunction : global::Blocks.ForwardingBlock
  {
    public ErlangParamFunction(global::ExpressionTree.Operand a, global::ExpressionTree.Operand ba)
    {
      First = a;
      Second = ba;
    }

    protected override global::ExpressionTree.ExpressionNode CreateRuntimeFunction () =>
      new global::Exponential.ErlangParamCall (First, Second);

    public override string ToString() =>
      $"erlangParam({First}, {Second})";

  }

  public class ErlangDistribution : global::Blocks.RandomBlock
  {
    public ErlangDistribution (global::ExpressionTree.Operand a, global::ExpressionTree.Operand ba)
    {
      First = a;
      Second = ba;
    }

    /// <summary>
    /// The third operand goes to the base constructor; the null checks on Input below pick the
    /// shorter forms when it is absent.
    /// </summary>
    public ErlangDistribution (global::ExpressionTree.Operand a, global::ExpressionTree.Operand ba, global::ExpressionTree.Operand bb) : base (bb)
    {
      First = a;
      Second = ba;
    }

    public override global::ExpressionTree.Operand Evaluate (ExpressionSemantics.EvalContext cy)
    {
      // The top-level check runs first; a nested use returns an error operand instead of throwing.
      // Only First and Second are passed on, so Input is not part of the top-level translation.
      if (cy.GetMode ().IsBlockTopLevel()) {
        ErlangFunction x = new ErlangFunction (First, Second);
        return x.Translate (cy);
      } else if (cy.GetMode ().IsBlockNested()) {
        return new ExpressionErrors.ComputationException ("The erlang function can be used only on the top level of block computations");
      } else {
        return base.Evaluate (cy);
      }
    }

    /// <summary>
    /// Mirrors Evaluate but uses TranslateDirect for the top-level case.
    /// </summary>
    public override global::ExpressionTree.Operand Simplify (ExpressionSemantics.EvalContext cy)
    {
      if (cy.GetMode ().IsBlockTopLevel()) {
        ErlangFunction x = new ErlangFunction (First, Second);
        return x.TranslateDirect (cy);
      } else if (cy.GetMode ().IsBlockNested()) {
        return new ExpressionErrors.ComputationException ("The erlang function can be used only on the top level of block computations");
      } else {
        return base.Simplify (cy);
      }
    }

    /// <summary>
    /// Input selects the ErlangInitCall overload, so with a null Input the node gets only the two
    /// parameters.
    /// </summary>
    protected override global::ExpressionTree.ExpressionNode CreateRuntimeFunctionWithShape ()
    {
      if (Input == null) {
        return new global::Exponential.ErlangInitCall (First, Second);
      } else {
        return new global::Exponential.ErlangInitCall (First, Second, Input);
      }
    }

    public override string ToString()
    {
      if (Input == null) {
        return "erlang(" + First + ", " + Second + ")";
      } else {
        return "erlang(" + First + ", " + Second + ", " + Input + ")";
      }
    }

  }

  public class ExponentialDistribution : global::Blocks.RandomBlock
  {
    public ExponentialDistribution(global::ExpressionTree.Operand a)
    {
      First = a;
    }

    public ExponentialDistribution(global::ExpressionTree.Operand a, global::ExpressionTree.Operand ba) : base(ba)
    {
      First = a;
    }

    /// <summary>
    /// Same mode dispatch as ErlangDistribution, passing only First to ExponentialFunction at top
    /// level.
    /// </summary>
    public override global::ExpressionTree.Operand Evaluate (ExpressionSemantics.EvalContext cy)
    {
      if (cy.GetMode ().IsBlockTopLevel()) {
        ExponentialFunction y = new ExponentialFunction (First);
        return y.Translate (cy);
      } else if (cy.GetMode ().IsBlockNested()) {
        return new ExpressionErrors.ComputationException ("The exponential function can be used only on the top level of block computations");
      } else {
        return base.Evaluate (cy);
      }
    }

    public override global::ExpressionTree.Operand Simplify (ExpressionSemantics.EvalContext cy)
    {
      if (cy.GetMode ().IsBlockTopLevel()) {
        ExponentialFunction y = new ExponentialFunction (First);
        return y.TranslateDirect (cy);
      } else if (cy.GetMode ().IsBlockNested()) {
        return new ExpressionErrors.ComputationException ("The exponential function can be used only on the top level of block computations");
      } else {
        return base.Simplify (cy);
      }
    }

    /// <summary>
    /// With a null Input the node is built from the rate operand alone; otherwise Input is added as
    /// a second argument.
    /// </summary>
    protected override global::ExpressionTree.ExpressionNode CreateRuntimeFunctionWithShape ()
    {
      if (Input == null) {
        return new global::Exponential.ExponentialExpression (First);
      } else {
        return new global::Exponential.ExponentialExpression (First, Input);
      }
    }

    public override string ToString()
    {
      if (Input == null) {
        return "exponential(" + First + ")";
      } else {
        return "exponential(" + First + ", " + Input + ")";
      }
    }

  }
}
