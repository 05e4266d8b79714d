/*
 * Provides the ref and Ref.changed functions over reference expressions. RefDispatch routes on the
 * unit's context. In a transact space it uses UnaryComputationBase, which reads the reference
 * inside generated code. In a nested transact sub-space it returns an error message, and elsewhere
 * RefInitComputation builds a separately named unit. RefChangedComputation and RefInitComputation
 * create value units registered as inputs of the calling unit, each numbering its names from its
 * own static counter. Their asserts require a context that is not a transact space unless it is a
 * nested sub-space.
 */
using System.CodeDom;
using ModelGraph;
using Model;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.Expressions;
using Random;

namespace Expressions {
  public class RefChangedComputation : ComputationFunction {
    /// <summary>
    /// Starts at zero, so the first generated name is (reference-comp-changed-0); it is incremented
    /// on each Gradient call and shared by all instances.
    /// </summary>
    private static long counter;

    protected Expression source;

    public RefChangedComputation(Expression first) {
      source = first;
    }
    
    /// <summary>
    /// Checks the same context precondition as Gradient, then returns what an empty block term's
    /// derivative returns, so this path creates no unit.
    /// </summary>
    public override Expression Derivative(DataUnit unit) {
      System.Diagnostics.Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
      return new App.Evaluation.EmptyBlockTerm().Derivative(unit);
    }
    
    public override Expression Gradient(DataUnit unit) {
      System.Diagnostics.Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
      ChangeArgs context = unit.GetContext();
      var name = $"(reference-comp-changed-{counter++})";
      DataUnit u = new Models.TimerNode(context, name).Value().Lookup("(value)");
      unit.GetInputs().AddUnit(u);
      u.SetValue(new App.Blocks.ReferenceChangedExpression(source));
      return new MapReference(u);
    }
    
    public override string ToString() {
      return "Ref.changed(" + source + ")";
    }
  }
  
  /// <summary>
  /// Reads a reference's current value inside a transact space. The asserts in Derivative and
  /// Gradient require that context, and RefDispatch checks it before creating this class.
  /// </summary>
  public class UnaryComputationBase : SamplingTermBase {
    protected Expression source;

    public UnaryComputationBase(Expression first) {
      source = first;
    }
    
    /// <summary>
    /// Wraps the source's derivative in ReferenceInitialValue, while Gradient keeps this type and
    /// converts only the source, so the two paths return different node kinds.
    /// </summary>
    public override Expression Derivative(DataUnit unit) {
      System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
      return new Comparisons.ReferenceInitialValue(source.Derivative(unit));
    }
    
    public override Expression Gradient(DataUnit unit) {
      System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
      return new UnaryComputationBase(source.Gradient(unit));
    }
    
    /// <summary>
    /// Accepts only an async type whose qualifier, read through a cast to ClrTypeDescriptor, is
    /// sized, optional, weak, global, lazy or static, and maps it to the matching nested mask. The
    /// tests run in that order, so the first matching flag wins. Any other input gives
    /// CounterDefaults.Error here, whereas ClassifyStrict throws InvalidTermException listing the
    /// accepted Ref types.
    /// </summary>
    private TypeMask Classify(TypeMask t) {
      if(TypeMask.IsAsync(t)) {
        TypeMask r = ((ClrTypeDescriptor)t).GetQualifier();
        if(TypeMask.IsSized(r)) {
          return TypeMask.SizedNested;
        }
        else if(TypeMask.IsOptional(r)) {
          return TypeMask.OptionalNested;
        }
        else if(TypeMask.IsWeak(r)) {
          return TypeMask.WeakNested;
        }
        else if(TypeMask.IsGlobal(r)) {
          return TypeMask.GlobalNested;
        }
        else if(TypeMask.IsLazy(r)) {
          return TypeMask.LazyNested;
        }
        else if(TypeMask.IsStatic(r)) {
          return TypeMask.StaticNested;
        }
        else {
          return CounterDefaults.Error;
        }
      }
      else {
        return CounterDefaults.Error;
      }
    }
    
    private TypeMask ClassifyStrict(TypeMask t) {
      if(TypeMask.IsAsync(t)) {
        TypeMask r = ((ClrTypeDescriptor)t).GetQualifier();
        if(TypeMask.IsSized(r)) {
          return TypeMask.SizedNested;
        }
        else if(TypeMask.IsOptional(r)) {
          return TypeMask.OptionalNested;
        }
        else if(TypeMask.IsWeak(r)) {
          return TypeMask.WeakNested;
        }
        else if(TypeMask.IsGlobal(r)) {
          return TypeMask.GlobalNested;
        }
        else if(TypeMask.IsLazy(r)) {
          return TypeMask.LazyNested;
        }
        else if(TypeMask.IsStatic(r)) {
          return TypeMask.StaticNested;
        }
        else {
          throw new InvalidTermException(source, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
        }
      }
      else {
        throw new InvalidTermException(source, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
      }
    }

    public override Marker Simplify() {
      return new Marker(this.Classify(source.Simplify().Options()));
    }
    
    public override Marker Normalize() {
      return new Marker(this.ClassifyStrict(source.Normalize().Options()));
    }
    
    /// <summary>
    /// Doubled braces escape the format string; the output binds the described source to r and
    /// returns the reference block value of r.
    /// </summary>
    public override string Describe(string javaTypeName) {
      return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationValueBlockExpression (r));\n}})", source.Describe(javaTypeName));
    }
    
    public override Core.ICodeGenerator CreateExpression(SimulationCodeTypes ctx) {
      return new ReferenceAccess(this, ctx);
    }
    
    public override Core.ICodeGenerator CreateIndexedExpression(SimulationCodeTypes ctx, System.CodeDom.CodeExpression[] cargs) {
      return new ReferenceAccess(this, ctx, cargs);
    }
    
    public override string ToString() {
      return "ref(" + source + ")";
    }
    
    /// <summary>
    /// Every render method passes the inner generator to
    /// PointReadInvokeCode.BuildPointReadInvokeExpression. Render5, RenderNegated and RenderAlt
    /// then convert that read to double, Int32 or boolean, while the other methods return it
    /// unconverted.
    /// </summary>
    protected class ReferenceAccess : IRoundOperator, Core.ICodeGenerator, ISqrtOperator, IMultiplyOperator, IRangeNode, IAbsOperator {
      private IFloorOperator inner;

      public ReferenceAccess(UnaryComputationBase item, SimulationCodeTypes ctx) {
        // The source generator is cast to IFloorOperator when this object is built, so a generator
        // of another kind fails during CreateExpression or CreateIndexedExpression, not during
        // rendering.
        this.inner = (IFloorOperator)item.source.CreateExpression(ctx);
      }
      
      public ReferenceAccess(UnaryComputationBase item, SimulationCodeTypes ctx, System.CodeDom.CodeExpression[] cargs) {
        this.inner = (IFloorOperator)item.source.CreateIndexedExpression(ctx, cargs);
      }
      
      public virtual System.CodeDom.CodeExpression Render5(SimulationCodeTypes ctx) {
        return ConvertHelper.ToDouble(PointReadInvokeCode.BuildPointReadInvokeExpression(ctx, this.inner));
      }
      
      public virtual System.CodeDom.CodeExpression RenderNegated(SimulationCodeTypes ctx) {
        return ConvertHelper.ToInt32(PointReadInvokeCode.BuildPointReadInvokeExpression(ctx, this.inner));
      }
      
      public virtual System.CodeDom.CodeExpression RenderAlt(SimulationCodeTypes ctx) {
        return ConvertHelper.ToBoolean(PointReadInvokeCode.BuildPointReadInvokeExpression(ctx, this.inner));
      }
      
      public virtual System.CodeDom.CodeExpression Render3(SimulationCodeTypes ctx) {
        return PointReadInvokeCode.BuildPointReadInvokeExpression(ctx, this.inner);
      }
      
      public virtual System.CodeDom.CodeExpression Render4(SimulationCodeTypes ctx) {
        return PointReadInvokeCode.BuildPointReadInvokeExpression(ctx, this.inner);
      }
      
      public virtual System.CodeDom.CodeExpression GetPointerExpression(SimulationCodeTypes ctx) {
        return PointReadInvokeCode.BuildPointReadInvokeExpression(ctx, this.inner);
      }
      
      public virtual System.CodeDom.CodeExpression Render(SimulationCodeTypes ctx) {
        return PointReadInvokeCode.BuildPointReadInvokeExpression(ctx, this.inner);
      }
    }
  }
  
  public class RefInitComputation : ComputationFunction {
    /// <summary>
    /// Derivative and Gradient share this counter, so names with and without the init part come
    /// from one sequence. A Derivative call and then a Gradient call on fresh state give
    /// (reference-comp-init-0) and (reference-comp-1).
    /// </summary>
    private static long counter;

    protected Expression source;

    public RefInitComputation(Expression first) {
      source = first;
    }
    
    public override Expression Derivative(DataUnit unit) {
      System.Diagnostics.Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
      ChangeArgs context = unit.GetContext();
      var name = $"(reference-comp-init-{counter++})";
      DataUnit u = new Models.TimerNode(context, name).Value().Lookup("(value)");
      unit.GetInputs().AddUnit(u);
      // The new unit's value pairs the unit's own init unit with a ReferenceInitExpression over
      // the source.
      u.SetValue(new App.Blocks.ReferenceComputation(u.GetInitUnit(), new ReferenceInitExpression(source)));
      return new MapReference(u);
    }
    
    public override Expression Gradient(DataUnit unit) {
      System.Diagnostics.Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
      ChangeArgs context = unit.GetContext();
      var name = $"(reference-comp-{counter++})";
      DataUnit u = new Models.TimerNode(context, name).Value().Lookup("(value)");
      unit.GetInputs().AddUnit(u);
      // Unlike Derivative, this path sets the unit's category to Status.Value4 and stores an
      // InitBaseExpression instead of a ReferenceComputation.
      u.SetCategory(Status.Value4);
      u.SetValue(new App.Blocks.InitBaseExpression(source));
      return new MapReference(u);
    }
    
    public override string ToString() {
      return "ref(" + source + ")";
    }
  }
  
  public class RefDispatch : ComputationFunction {
    protected Expression source;

    public RefDispatch(Expression first) {
      this.source = first;
    }
    
    /// <summary>
    /// IsTransactSpace is tested before IsNestedTransactSubSpace, so a context reporting both goes
    /// to UnaryComputationBase. The final branch runs only when neither holds, which satisfies the
    /// assert in RefInitComputation.
    /// </summary>
    public override Expression Derivative(DataUnit unit) {
      if(unit.GetContext().IsTransactSpace()) {
        return new UnaryComputationBase(this.source).Derivative(unit);
      }
      else if(unit.GetContext().IsNestedTransactSubSpace()) {
        // The error is returned as an expression value rather than thrown, so it travels through
        // the result like any other term.
        return new App.Evaluation.ErrorMessage("The ref function cannot be nested within block computation");
      }
      else {
        return new RefInitComputation(this.source).Derivative(unit);
      }
    }

    public override Expression Gradient(DataUnit unit) {
      if(unit.GetContext().IsTransactSpace()) {
        return new UnaryComputationBase(this.source).Gradient(unit);
      }
      else if(unit.GetContext().IsNestedTransactSubSpace()) {
        return new App.Evaluation.ErrorMessage("The ref function cannot be nested within block computation");
      }
      else {
        return new RefInitComputation(this.source).Gradient(unit);
      }
    }
    
    /// <summary>
    /// UnaryComputationBase and RefInitComputation print the same ref(...) text, so the string does
    /// not show which branch was chosen.
    /// </summary>
    public override string ToString() {
      return "ref(" + this.source + ")";
    }
  }
}
