/*
 * Builds expression nodes for a random stream and for reading the length, low or high of an array
 * or range. RandomStream turns its two operands into a separately named value unit, which the
 * calling unit takes as an input and then refers to. ArrayMemberComputation stores its source type
 * in sourceType during Simplify or Normalize. Its nested ArrayMemberAccess reads that stored type
 * when rendering CodeDom, so one of those calls must run first, or RenderNegated finds neither an
 * array nor a range and throws.
 */
using System.CodeDom;
using ModelGraph;
using Model;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.Expressions;

namespace Expressions {
  public class RandomStream : ComputationFunction {
    /// <summary>
    /// Shared by all instances and incremented on each Gradient call so generated unit names
    /// differ; the first name is (random-stream-1).
    /// </summary>
    private static long counter = 1L;

    private Expression first;
    private Expression second;

    public RandomStream (Expression first, Expression second) {
      this.first = first;
      this.second = second;
    }
    
    public override Expression Derivative(DataUnit unit) {
      return new App.Evaluation.EmptyStreamExpression().Derivative(unit);
    }

    /// <summary>
    /// Creates a value unit under the unit's context and adds it to the unit's inputs as a
    /// dependency. It gives that unit a RandomStreamExpression over both operands and returns a
    /// reference to it, not an inline value.
    /// </summary>
    public override Expression Gradient(DataUnit unit) {
      ChangeArgs context = unit.GetContext();
      var name = $"(random-stream-{counter++})";
      DataUnit u = new Models.TimerNode(context, name).Value().Lookup("(value)");
      unit.GetInputs().AddUnit(u);
      u.SetCategory(Status.Value4);
      u.SetValue(new App.Blocks.RandomStreamExpression(this.first, this.second));
      return new MapReference(u);
    }

    public override string ToString() {
      return "Stream.random(" + this.first + ", " + this.second + ")";
    }
  }
  
  /// <summary>
  /// The ToString and Describe switches select the member: Value0 is length, Value1 is low and
  /// Value2 is high.
  /// </summary>
  public class ArrayMemberComputation : SamplingTermBase {
    private Expression source;
    private Tag member;
    /// <summary>
    /// Set only by Classify and ClassifyStrict and read by ArrayMemberAccess to choose the
    /// rendering path; it stays null until Simplify or Normalize has run.
    /// </summary>
    private TypeMask sourceType;

    public ArrayMemberComputation(Expression first, Tag fId) {
      source = first; member = fId;
    }
    
    public override Expression Derivative(DataUnit unit) {
      return new ArrayMemberComputation(source.Derivative(unit), member);
    }
    
    public override Expression Gradient(DataUnit unit) {
      return new ArrayMemberComputation(source.Derivative(unit), member);
    }
    
    /// <summary>
    /// Lenient form used by Simplify: it returns CounterDefaults.Error instead of throwing. Low and
    /// high need an array whose marked node has depth 1, while length is accepted at any depth. A
    /// range source gives Sized without a nested type and SizedNested with one.
    /// </summary>
    private TypeMask Classify(TypeMask t) {
      sourceType = t;
      if(sourceType is ArrayValueType) {
        if(member != Tag.Value0 && ((ArrayValueType)sourceType).HasMarked().Depth() != 1) {
          return CounterDefaults.Error;
        }
      
        return TypeMask.SizedNested;
      }
      else if(sourceType is RangeValueType) {
        if(!sourceType.HasNested()) {
          return TypeMask.Sized;
        }
        else {
          return TypeMask.SizedNested;
        }
      }
      else {
        return CounterDefaults.Error;
      }
    }
    
    /// <summary>
    /// Makes the same decisions as Classify, but each error case throws InvalidTermException naming
    /// the source; Normalize uses this form.
    /// </summary>
    private TypeMask ClassifyStrict(TypeMask t) {
      sourceType = t;
      if(sourceType is ArrayValueType) {
        if(member != Tag.Value0 && ((ArrayValueType)sourceType).HasMarked().Depth() != 1) {
          throw new InvalidTermException(source, "The array is multi-dimensional");
        }
        
        return TypeMask.SizedNested;
      }
      else if(sourceType is RangeValueType) {
        if(!sourceType.HasNested()) {
          return TypeMask.Sized;
        }
        else {
          return TypeMask.SizedNested;
        }
      }
      else {
        throw new InvalidTermException(source, "Expected an array or range");
      }
    }

    public override Marker Simplify() {
      return new Marker(this.Classify(source.Simplify().Options()));
    }
    
    public override Marker Normalize() {
      return new Marker(this.ClassifyStrict(source.Normalize().Options()));
    }
    
    /// <summary>
    /// Doubled braces are format escapes. For a low member the result reads simulation.Bind(src,
    /// function(x) { return simulation.Return(TranslationOptionModule.Low(x)); }), where src is the
    /// source's own description.
    /// </summary>
    public override string Describe(string javaTypeName) {
      return string.Format("simulation.Bind({0}, function(x) {{ return {1}; }})", source.Describe(javaTypeName), this.GetMemberFunction());
    }
    
    private string GetMemberFunction() {
      switch(member) {
        case Tag.Value0:
          return "simulation.Return(TranslationOptionModule.Length(x))";
        case Tag.Value1:
          return "simulation.Return(TranslationOptionModule.Low(x))";
        case Tag.Value2:
          return "simulation.Return(TranslationOptionModule.High(x))";
        default:
          throw new System.InvalidOperationException();
      }
    }
    
    public override Core.ICodeGenerator CreateExpression(SimulationCodeTypes ctx) {
      return new ArrayMemberAccess(this, ctx);
    }
    
    public override Core.ICodeGenerator CreateIndexedExpression(SimulationCodeTypes ctx, CodeExpression[] cargs) {
      return new ArrayMemberAccess(this, ctx, cargs);
    }
    
    public override string ToString() {
      switch(member) {
        case Tag.Value0:
          return "length (" + source + ")";
        case Tag.Value1:
          return "low (" + source + ")";
        case Tag.Value2:
          return "high (" + source + ")";
        default:
          throw new System.InvalidOperationException();
      }
    }
    
    protected class ArrayMemberAccess : IRoundOperator, Core.ICodeGenerator {
      private ArrayMemberComputation owner;
      /// <summary>
      /// Null on the plain CreateExpression path and the index arguments on the
      /// CreateIndexedExpression path; CreateInner uses it to pick which source generator to build.
      /// </summary>
      private CodeExpression[] arguments;

      public ArrayMemberAccess(ArrayMemberComputation item, SimulationCodeTypes ctx): this(item, ctx, null) {
      }
      
      public ArrayMemberAccess(ArrayMemberComputation item, SimulationCodeTypes ctx, CodeExpression[] cargs) {
        owner = item; arguments = cargs;
      }
      
      private Core.ICodeGenerator CreateInner(SimulationCodeTypes subctx) {
        if(arguments == null) {
          return owner.source.CreateExpression(subctx);
        }
        else {
          return owner.source.CreateIndexedExpression(subctx, arguments);
        }
      }
      
      /// <summary>
      /// For arrays the value comes from the marked node of the stored array type, and arguments
      /// are not used. For ranges the source generator is cast to IComparisonOperator, so a
      /// generator of another kind throws InvalidCastException; its Render and RenderInverted
      /// outputs give low and high.
      /// </summary>
      public virtual CodeExpression RenderNegated(SimulationCodeTypes ctx) {
        if(owner.sourceType is ArrayValueType) {
          IExpressionNode b = ((ArrayValueType)owner.sourceType).HasMarked();
          switch(owner.member) {
            case Tag.Value0:
              return b.RenderTerm(ctx);
            case Tag.Value1:
              return b.Render(ctx, 0);
            case Tag.Value2:
              return b.RenderIndexed(ctx, 0);
            default:
              throw new System.InvalidOperationException();
          }
        }
        else if(owner.sourceType is RangeValueType) {
          IComparisonOperator subx = (IComparisonOperator)this.CreateInner(ctx);
          switch(owner.member) {
            case Tag.Value0:
              return this.RangeLength(ctx, subx);
            case Tag.Value1:
              return subx.Render(ctx);
            case Tag.Value2:
              return subx.RenderInverted(ctx);
            default:
              throw new System.InvalidOperationException();
          }
        }
        else {
          throw new System.InvalidOperationException();
        }
      }
      
      public virtual CodeExpression Render5(SimulationCodeTypes ctx) {
        return ConvertHelper.ToDouble(this.RenderNegated(ctx));
      }
      
      public virtual CodeExpression RenderAlt(SimulationCodeTypes ctx) {
        return ConvertHelper.ToBoolean(this.RenderNegated(ctx));
      }
      
      /// <summary>
      /// Builds (high - low) + 1 as CodeDom, so bounds 3 and 7 give 7 - 3 + 1 = 5 elements.
      /// </summary>
      private CodeExpression RangeLength(SimulationCodeTypes ctx, IComparisonOperator sub) {
        CodeExpression l = sub.Render(ctx);
        CodeExpression h = sub.RenderInverted(ctx);
        CodeExpression one = new CodePrimitiveExpression(1);
        return new CodeBinaryOperatorExpression(new CodeBinaryOperatorExpression
          (h, CodeBinaryOperatorType.Subtract, l), CodeBinaryOperatorType.Add, one);
      }
    }
  }
}
