/*
 * Function objects that let the interop arithmetic hand F# closures to Qualeto code. Each class
 * subclasses an F# function type. The binomial path starts in TransactEvaluator, which reads a
 * probability and builds a trial-count Eventive for one transact. It continues in
 * RandomBinomialFunc, which draws from ParameterModule.RandomBinomial through ParameterRunner and
 * EventiveValueFunc, all evaluated at the same Point. The two-argument operators on int, double
 * and NumericValue hold no state and expose a shared Instance. The Lifted classes pass a stored
 * curried combine function and two cells to ClosureFactory.LiftBinary.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using AttributeTransact = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace QualetoInterop
{
  public static partial class Arithmetic
  {
    internal sealed partial class BinomialBlock : FSharpFunc<AttributeTransact, Eventive<int>>
    {
      /// <summary>
      /// Stores both transact functions without calling them; the sampler built in Invoke receives
      /// them together with the transact.
      /// </summary>
      internal BinomialBlock(FSharpFunc<AttributeTransact, Eventive<double>> transactFunction, FSharpFunc<AttributeTransact, Eventive<int>> intTransactFunction)
      {
        TransactFunction = transactFunction;
        IntTransactFunction = intTransactFunction;
      }

      /// <summary>
      /// Each call wraps a new PoissonTransactSampler bound to this transact in a new Eventive.
      /// Nothing is sampled until that Eventive is invoked at a Point.
      /// </summary>
      public override Eventive<int> Invoke(AttributeTransact transact)
      {
        return new Eventive<int>(new PoissonTransactSampler(TransactFunction, IntTransactFunction, transact));
      }
    }

    /// <summary>
    /// Adapts a Parameter&lt;int&gt;, which is a function of a Run, into a function of a Point.
    /// </summary>
    internal sealed class ParameterRunner : FSharpFunc<Point, int>
    {
      /// <summary>
      /// The parameter to run; it is read on every Invoke, so replacing it changes later results.
      /// </summary>
      public Parameter<int> Parameter;

      internal ParameterRunner(Parameter<int> parameter)
      {
        Parameter = parameter;
      }

      public override int Invoke(Point point)
      {
        // Only point.Run reaches the parameter, so every Point of the same Run gives the parameter
        // the same input.
        return Parameter.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Returns the captured Value and ignores the Point, so ConstantInt2(5) yields 5 wherever it is
    /// evaluated.
    /// </summary>
    internal sealed class ConstantInt2 : FSharpFunc<Point, int>
    {
      public int Value;

      internal ConstantInt2(int value)
      {
        Value = value;
      }

      public override int Invoke(Point point)
      {
        return Value;
      }
    }

    /// <summary>
    /// Reads Source once at a Point and returns that value by way of a constant Eventive.
    /// </summary>
    internal sealed class EventiveValueFunc : FSharpFunc<Point, int>
    {
      public Eventive<int> Source;

      internal EventiveValueFunc(Eventive<int> source)
      {
        Source = source;
      }

      public override int Invoke(Point point)
      {
        // Source is evaluated exactly once per call, at the given Point.
        int value = Source.Invoke.Invoke(point);
        // The constant Eventive built here returns the value just read, so if Source yields 3 the
        // method returns 3.
        Eventive<int> constant = new Eventive<int>(new ConstantInt2(value));
        return constant.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Draws one binomial sample whose trial count comes from an Eventive evaluated at the same
    /// Point as the draw.
    /// </summary>
    internal sealed class RandomBinomialFunc : FSharpFunc<Point, int>
    {
      /// <summary>
      /// Passed unchanged to ParameterModule.RandomBinomial as its probability argument.
      /// </summary>
      public double Probability;
      /// <summary>
      /// Evaluated anew on every Invoke, so its count can differ from one Point to the next.
      /// </summary>
      public Eventive<int> Trials;

      internal RandomBinomialFunc(double probability, Eventive<int> trials)
      {
        Probability = probability;
        Trials = trials;
      }

      public override int Invoke(Point point)
      {
        // The count must be read first because RandomBinomial takes it as a plain int. A count of
        // 4 read here is fixed for this one draw.
        int trialCount = Trials.Invoke.Invoke(point);
        // A new parameter is built on every call, so each draw uses the Probability and the trial
        // count current at that call.
        Parameter<int> binomial = ParameterModule.RandomBinomial(Probability, trialCount);
        // ParameterRunner feeds the Point's Run to the parameter, and EventiveValueFunc evaluates
        // it once at this same Point.
        Eventive<int> sampler = new Eventive<int>(new ParameterRunner(binomial));
        Eventive<int> result = new Eventive<int>(new EventiveValueFunc(sampler));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Joins a probability Eventive and a per-transact trial-count builder, then samples the result
    /// at a Point.
    /// </summary>
    internal sealed class TransactEvaluator : FSharpFunc<Point, int>
    {
      /// <summary>
      /// Maps a transact to the Eventive that supplies the trial count.
      /// </summary>
      public FSharpFunc<AttributeTransact, Eventive<int>> Builder;
      /// <summary>
      /// The transact handed to Builder on every Invoke.
      /// </summary>
      public AttributeTransact Transact;
      /// <summary>
      /// Evaluated at each Point to give the probability for that draw.
      /// </summary>
      public Eventive<double> Amount;

      internal TransactEvaluator(FSharpFunc<AttributeTransact, Eventive<int>> builder, AttributeTransact transact, Eventive<double> amount)
      {
        Builder = builder;
        Transact = transact;
        Amount = amount;
      }

      public override int Invoke(Point point)
      {
        // Amount is read before Builder is applied. Builder.Invoke only returns an Eventive; its
        // count is read later, inside RandomBinomialFunc, at the same Point.
        double probability = Amount.Invoke.Invoke(point);
        Eventive<int> trials = Builder.Invoke(Transact);
        // If Amount gives 0.25 and the Eventive from Builder gives 8, the sample comes from
        // ParameterModule.RandomBinomial(0.25, 8).
        Eventive<int> result = new Eventive<int>(new RandomBinomialFunc(probability, trials));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Integer minimum as an optimized two-argument F# closure. It derives from FSharpFunc&lt;int,
    /// FSharpFunc&lt;int, int&gt;&gt;, so it also fits the Combine fields of the lifted int
    /// operators.
    /// </summary>
    internal sealed class MinIntHolder : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MinIntHolder()
      {
      }

      public override int Invoke(int x, int y)
      {
        // Strict comparison: on a tie y is returned, which for ints is the same number. Min(3, 7)
        // gives 3.
        if (x < y)
        {
          return x;
        }
        return y;
      }

      /// <summary>
      /// The class holds no fields, so one shared instance serves every use.
      /// </summary>
      internal static readonly MinIntHolder Instance = new MinIntHolder();
    }

    /// <summary>
    /// Same integer minimum as MinIntHolder, as its own closure type with its own Instance.
    /// </summary>
    internal sealed class MinIntBlockFunc : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MinIntBlockFunc()
      {
      }

      public override int Invoke(int x, int y)
      {
        if (x < y)
        {
          return x;
        }
        return y;
      }

      internal static readonly MinIntBlockFunc Instance = new MinIntBlockFunc();
    }

    /// <summary>
    /// Double minimum through Math.Min, which returns NaN when either argument is NaN.
    /// </summary>
    internal sealed class MinDoubleFunc : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal MinDoubleFunc()
      {
      }

      public override double Invoke(double x, double y)
      {
        // A bare x < y test would behave differently: for Min(NaN, 1.0) it is false and would
        // return 1.0, while Math.Min returns NaN.
        return System.Math.Min(x, y);
      }

      internal static readonly MinDoubleFunc Instance = new MinDoubleFunc();
    }

    /// <summary>
    /// Passes both NumericValue arguments unchanged and in order to Arithmetic.Sift and returns its
    /// result.
    /// </summary>
    internal sealed class MinExprFunc : OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>
    {
      internal MinExprFunc()
      {
      }

      public override NumericValue Invoke(NumericValue x, NumericValue y)
      {
        return Arithmetic.Sift(x, y);
      }

      internal static readonly MinExprFunc Instance = new MinExprFunc();
    }

    /// <summary>
    /// Turns a curried int combine function into an operator on Cell&lt;int&gt;. The operation
    /// applied is whatever Combine holds; the class name does not enforce it.
    /// </summary>
    internal sealed class LiftedIntMinOperator : OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>
    {
      /// <summary>
      /// Curried int function applied through ClosureFactory.LiftBinary; a closure such as
      /// MinIntOperatorC.Instance fits this type.
      /// </summary>
      public FSharpFunc<int, FSharpFunc<int, int>> Combine;

      internal LiftedIntMinOperator(FSharpFunc<int, FSharpFunc<int, int>> combine)
      {
        Combine = combine;
      }

      public override Cell<int> Invoke(Cell<int> x, Cell<int> y)
      {
        // Each call hands Combine and both cells to ClosureFactory.LiftBinary and returns the
        // Cell<int> it produces.
        return ClosureFactory.LiftBinary<int, int, int>(Combine, x, y);
      }
    }

    /// <summary>
    /// Integer minimum with the same tie rule as MinIntHolder, exposed through its own Instance.
    /// </summary>
    internal sealed class MinIntOperatorC : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MinIntOperatorC()
      {
      }

      public override int Invoke(int x, int y)
      {
        if (x < y)
        {
          return x;
        }
        return y;
      }

      internal static readonly MinIntOperatorC Instance = new MinIntOperatorC();
    }

    /// <summary>
    /// Same body as LiftedIntMinOperator; what it computes on cells depends only on the Combine
    /// passed in.
    /// </summary>
    internal sealed class LiftedIntMinOperatorB : OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>
    {
      public FSharpFunc<int, FSharpFunc<int, int>> Combine;

      internal LiftedIntMinOperatorB(FSharpFunc<int, FSharpFunc<int, int>> combine)
      {
        Combine = combine;
      }

      public override Cell<int> Invoke(Cell<int> x, Cell<int> y)
      {
        return ClosureFactory.LiftBinary<int, int, int>(Combine, x, y);
      }
    }

    /// <summary>
    /// Another integer minimum closure; Min(-2, 5) gives -2.
    /// </summary>
    internal sealed class MinIntOperatorD : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MinIntOperatorD()
      {
      }

      public override int Invoke(int x, int y)
      {
        if (x < y)
        {
          return x;
        }
        return y;
      }

      internal static readonly MinIntOperatorD Instance = new MinIntOperatorD();
    }

    /// <summary>
    /// Double counterpart of the lifted int operators. MinDoubleOperatorB derives from
    /// FSharpFunc&lt;double, FSharpFunc&lt;double, double&gt;&gt;, so it fits Combine here.
    /// </summary>
    internal sealed class LiftedDoubleMinOperator : OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>>
    {
      public FSharpFunc<double, FSharpFunc<double, double>> Combine;

      internal LiftedDoubleMinOperator(FSharpFunc<double, FSharpFunc<double, double>> combine)
      {
        Combine = combine;
      }

      public override Cell<double> Invoke(Cell<double> x, Cell<double> y)
      {
        return ClosureFactory.LiftBinary<double, double, double>(Combine, x, y);
      }
    }

    /// <summary>
    /// Same Math.Min behaviour as MinDoubleFunc, including NaN propagation.
    /// </summary>
    internal sealed class MinDoubleOperatorB : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal MinDoubleOperatorB()
      {
      }

      public override double Invoke(double x, double y)
      {
        return System.Math.Min(x, y);
      }

      internal static readonly MinDoubleOperatorB Instance = new MinDoubleOperatorB();
    }

    /// <summary>
    /// Integer maximum: when x &lt; y it returns y, otherwise x, so a tie returns x. Max(3, 7)
    /// gives 7.
    /// </summary>
    internal sealed class MaxIntHolder : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MaxIntHolder()
      {
      }

      public override int Invoke(int x, int y)
      {
        if (x < y)
        {
          return y;
        }
        return x;
      }

      internal static readonly MaxIntHolder Instance = new MaxIntHolder();
    }

    /// <summary>
    /// Same integer maximum as MaxIntHolder, with its own shared Instance.
    /// </summary>
    internal sealed class MaxIntBlockFunc : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MaxIntBlockFunc()
      {
      }

      public override int Invoke(int x, int y)
      {
        if (x < y)
        {
          return y;
        }
        return x;
      }

      internal static readonly MaxIntBlockFunc Instance = new MaxIntBlockFunc();
    }

    /// <summary>
    /// Math.Max also propagates NaN: Max(NaN, 1.0) is NaN, whereas the integer versions' comparison
    /// form would have returned the first argument.
    /// </summary>
    internal sealed class MaxDoubleFunc : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal MaxDoubleFunc()
      {
      }

      public override double Invoke(double x, double y)
      {
        return System.Math.Max(x, y);
      }

      internal static readonly MaxDoubleFunc Instance = new MaxDoubleFunc();
    }

    /// <summary>
    /// Calls Arithmetic.Sift with x and y in the same order as MinExprFunc, so both classes return
    /// whatever Sift gives for that pair.
    /// </summary>
    internal sealed class MaxExprFunc : OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>
    {
      internal MaxExprFunc()
      {
      }

      public override NumericValue Invoke(NumericValue x, NumericValue y)
      {
        return Arithmetic.Sift(x, y);
      }

      internal static readonly MaxExprFunc Instance = new MaxExprFunc();
    }

    /// <summary>
    /// A further Cell&lt;int&gt; lifter with the same body; its result is fixed solely by Combine.
    /// </summary>
    internal sealed class LiftedIntMinOperatorC : OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>
    {
      public FSharpFunc<int, FSharpFunc<int, int>> Combine;

      internal LiftedIntMinOperatorC(FSharpFunc<int, FSharpFunc<int, int>> combine)
      {
        Combine = combine;
      }

      public override Cell<int> Invoke(Cell<int> x, Cell<int> y)
      {
        return ClosureFactory.LiftBinary<int, int, int>(Combine, x, y);
      }
    }

    /// <summary>
    /// Integer maximum, stateless; Max(-4, -9) gives -4.
    /// </summary>
    internal sealed class MaxIntOperatorC : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MaxIntOperatorC()
      {
      }

      public override int Invoke(int x, int y)
      {
        if (x < y)
        {
          return y;
        }
        return x;
      }

      internal static readonly MaxIntOperatorC Instance = new MaxIntOperatorC();
    }

    /// <summary>
    /// Lifts a curried int combine function to Cell&lt;int&gt; through ClosureFactory.LiftBinary,
    /// the same way as the other lifters.
    /// </summary>
    internal sealed class LiftedIntMaxOperator : OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>
    {
      public FSharpFunc<int, FSharpFunc<int, int>> Combine;

      internal LiftedIntMaxOperator(FSharpFunc<int, FSharpFunc<int, int>> combine)
      {
        Combine = combine;
      }

      public override Cell<int> Invoke(Cell<int> x, Cell<int> y)
      {
        return ClosureFactory.LiftBinary<int, int, int>(Combine, x, y);
      }
    }

    /// <summary>
    /// Integer maximum with the same tie rule: equal inputs return x.
    /// </summary>
    internal sealed class MaxIntOperatorD : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MaxIntOperatorD()
      {
      }

      public override int Invoke(int x, int y)
      {
        if (x < y)
        {
          return y;
        }
        return x;
      }

      internal static readonly MaxIntOperatorD Instance = new MaxIntOperatorD();
    }

    /// <summary>
    /// Lifts a curried double function to Cell&lt;double&gt;; MaxDoubleOperatorB fits its Combine
    /// type.
    /// </summary>
    internal sealed class LiftedDoubleMaxOperator : OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>>
    {
      public FSharpFunc<double, FSharpFunc<double, double>> Combine;

      internal LiftedDoubleMaxOperator(FSharpFunc<double, FSharpFunc<double, double>> combine)
      {
        Combine = combine;
      }

      public override Cell<double> Invoke(Cell<double> x, Cell<double> y)
      {
        return ClosureFactory.LiftBinary<double, double, double>(Combine, x, y);
      }
    }

    /// <summary>
    /// Double maximum through Math.Max, with the same NaN behaviour as MaxDoubleFunc.
    /// </summary>
    internal sealed class MaxDoubleOperatorB : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal MaxDoubleOperatorB()
      {
      }

      public override double Invoke(double x, double y)
      {
        return System.Math.Max(x, y);
      }

      internal static readonly MaxDoubleOperatorB Instance = new MaxDoubleOperatorB();
    }

    /// <summary>
    /// Integer sum. Under C#'s default unchecked arithmetic, int.MaxValue + 1 wraps to int.MinValue
    /// instead of throwing.
    /// </summary>
    internal sealed class AddIntOperatorA : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal AddIntOperatorA()
      {
      }

      public override int Invoke(int x, int y)
      {
        return x + y;
      }

      internal static readonly AddIntOperatorA Instance = new AddIntOperatorA();
    }

    /// <summary>
    /// Same integer sum and overflow behaviour as AddIntOperatorA.
    /// </summary>
    internal sealed class AddIntOperatorB : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal AddIntOperatorB()
      {
      }

      public override int Invoke(int x, int y)
      {
        return x + y;
      }

      internal static readonly AddIntOperatorB Instance = new AddIntOperatorB();
    }

    /// <summary>
    /// Double sum, which overflows to infinity instead of throwing: double.MaxValue +
    /// double.MaxValue is +Infinity.
    /// </summary>
    internal sealed class AddDoubleOperatorA : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal AddDoubleOperatorA()
      {
      }

      public override double Invoke(double x, double y)
      {
        return x + y;
      }

      internal static readonly AddDoubleOperatorA Instance = new AddDoubleOperatorA();
    }

    /// <summary>
    /// Forwards to Arithmetic.Sift exactly as MinExprFunc does, so the same inputs give the same
    /// result.
    /// </summary>
    internal sealed class MinGenericOperatorC : OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>
    {
      internal MinGenericOperatorC()
      {
      }

      public override NumericValue Invoke(NumericValue x, NumericValue y)
      {
        return Arithmetic.Sift(x, y);
      }

      internal static readonly MinGenericOperatorC Instance = new MinGenericOperatorC();
    }

    /// <summary>
    /// Lifts a curried int function, such as AddIntOperatorC.Instance, to Cell&lt;int&gt;.
    /// </summary>
    internal sealed class LiftedIntAddOperator : OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>
    {
      public FSharpFunc<int, FSharpFunc<int, int>> Combine;

      internal LiftedIntAddOperator(FSharpFunc<int, FSharpFunc<int, int>> combine)
      {
        Combine = combine;
      }

      public override Cell<int> Invoke(Cell<int> x, Cell<int> y)
      {
        return ClosureFactory.LiftBinary<int, int, int>(Combine, x, y);
      }
    }

    /// <summary>
    /// Integer sum, unchecked by default: 2 + 3 gives 5, and sums past int.MaxValue wrap around.
    /// </summary>
    internal sealed class AddIntOperatorC : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal AddIntOperatorC()
      {
      }

      public override int Invoke(int x, int y)
      {
        return x + y;
      }

      internal static readonly AddIntOperatorC Instance = new AddIntOperatorC();
    }

    /// <summary>
    /// Same lifting body as LiftedIntAddOperator; the stored Combine alone decides the operation.
    /// </summary>
    internal sealed class LiftedIntAddOperatorB : OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>
    {
      public FSharpFunc<int, FSharpFunc<int, int>> Combine;

      internal LiftedIntAddOperatorB(FSharpFunc<int, FSharpFunc<int, int>> combine)
      {
        Combine = combine;
      }

      public override Cell<int> Invoke(Cell<int> x, Cell<int> y)
      {
        return ClosureFactory.LiftBinary<int, int, int>(Combine, x, y);
      }
    }

    /// <summary>
    /// Another stateless integer sum with its own Instance.
    /// </summary>
    internal sealed class AddIntOperatorD : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal AddIntOperatorD()
      {
      }

      public override int Invoke(int x, int y)
      {
        return x + y;
      }

      internal static readonly AddIntOperatorD Instance = new AddIntOperatorD();
    }

    /// <summary>
    /// Lifts a curried double function to Cell&lt;double&gt; through ClosureFactory.LiftBinary.
    /// </summary>
    internal sealed class LiftedDoubleAddOperator : OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>>
    {
      public FSharpFunc<double, FSharpFunc<double, double>> Combine;

      internal LiftedDoubleAddOperator(FSharpFunc<double, FSharpFunc<double, double>> combine)
      {
        Combine = combine;
      }

      public override Cell<double> Invoke(Cell<double> x, Cell<double> y)
      {
        return ClosureFactory.LiftBinary<double, double, double>(Combine, x, y);
      }
    }

    /// <summary>
    /// Double sum; NaN on either side gives NaN.
    /// </summary>
    internal sealed class AddDoubleOperatorB : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal AddDoubleOperatorB()
      {
      }

      public override double Invoke(double x, double y)
      {
        return x + y;
      }

      internal static readonly AddDoubleOperatorB Instance = new AddDoubleOperatorB();
    }

    /// <summary>
    /// Integer product, unchecked by default: 65536 * 65536 wraps to 0 instead of throwing.
    /// </summary>
    internal sealed class MultiplyIntOperatorA : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MultiplyIntOperatorA()
      {
      }

      public override int Invoke(int x, int y)
      {
        return x * y;
      }

      internal static readonly MultiplyIntOperatorA Instance = new MultiplyIntOperatorA();
    }

    /// <summary>
    /// Same integer product and wraparound as MultiplyIntOperatorA.
    /// </summary>
    internal sealed class MultiplyIntOperatorB : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MultiplyIntOperatorB()
      {
      }

      public override int Invoke(int x, int y)
      {
        return x * y;
      }

      internal static readonly MultiplyIntOperatorB Instance = new MultiplyIntOperatorB();
    }

    /// <summary>
    /// Double product under IEEE rules: 0 times infinity gives NaN, and large products overflow to
    /// infinity.
    /// </summary>
    internal sealed class MultiplyDoubleOperatorA : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal MultiplyDoubleOperatorA()
      {
      }

      public override double Invoke(double x, double y)
      {
        return x * y;
      }

      internal static readonly MultiplyDoubleOperatorA Instance = new MultiplyDoubleOperatorA();
    }

    /// <summary>
    /// Forwards to Arithmetic.Sift with the arguments in order, like the other NumericValue
    /// closures.
    /// </summary>
    internal sealed class MinGenericOperatorD : OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>
    {
      internal MinGenericOperatorD()
      {
      }

      public override NumericValue Invoke(NumericValue x, NumericValue y)
      {
        return Arithmetic.Sift(x, y);
      }

      internal static readonly MinGenericOperatorD Instance = new MinGenericOperatorD();
    }

    /// <summary>
    /// Lifts a curried int function to Cell&lt;int&gt;; MultiplyIntOperatorC.Instance fits its
    /// Combine type.
    /// </summary>
    internal sealed class LiftedIntMultiplyOperator : OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>
    {
      public FSharpFunc<int, FSharpFunc<int, int>> Combine;

      internal LiftedIntMultiplyOperator(FSharpFunc<int, FSharpFunc<int, int>> combine)
      {
        Combine = combine;
      }

      public override Cell<int> Invoke(Cell<int> x, Cell<int> y)
      {
        return ClosureFactory.LiftBinary<int, int, int>(Combine, x, y);
      }
    }

    /// <summary>
    /// Integer product, stateless; 6 * 7 gives 42.
    /// </summary>
    internal sealed class MultiplyIntOperatorC : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MultiplyIntOperatorC()
      {
      }

      public override int Invoke(int x, int y)
      {
        return x * y;
      }

      internal static readonly MultiplyIntOperatorC Instance = new MultiplyIntOperatorC();
    }

    /// <summary>
    /// Same lifting body again; the operation comes from Combine, not from the class.
    /// </summary>
    internal sealed class LiftedIntMultiplyOperatorB : OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>
    {
      public FSharpFunc<int, FSharpFunc<int, int>> Combine;

      internal LiftedIntMultiplyOperatorB(FSharpFunc<int, FSharpFunc<int, int>> combine)
      {
        Combine = combine;
      }

      public override Cell<int> Invoke(Cell<int> x, Cell<int> y)
      {
        return ClosureFactory.LiftBinary<int, int, int>(Combine, x, y);
      }
    }

    /// <summary>
    /// Another integer product closure with wraparound on overflow.
    /// </summary>
    internal sealed class MultiplyIntOperatorD : OptimizedClosures.FSharpFunc<int, int, int>
    {
      internal MultiplyIntOperatorD()
      {
      }

      public override int Invoke(int x, int y)
      {
        return x * y;
      }

      internal static readonly MultiplyIntOperatorD Instance = new MultiplyIntOperatorD();
    }

    /// <summary>
    /// Lifts a curried double function to Cell&lt;double&gt;; MultiplyDoubleOperatorB fits its
    /// Combine type.
    /// </summary>
    internal sealed class LiftedDoubleMultiplyOperator : OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>>
    {
      public FSharpFunc<double, FSharpFunc<double, double>> Combine;

      internal LiftedDoubleMultiplyOperator(FSharpFunc<double, FSharpFunc<double, double>> combine)
      {
        Combine = combine;
      }

      public override Cell<double> Invoke(Cell<double> x, Cell<double> y)
      {
        return ClosureFactory.LiftBinary<double, double, double>(Combine, x, y);
      }
    }

    /// <summary>
    /// Double product with the same IEEE behaviour as MultiplyDoubleOperatorA.
    /// </summary>
    internal sealed class MultiplyDoubleOperatorB : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal MultiplyDoubleOperatorB()
      {
      }

      public override double Invoke(double x, double y)
      {
        return x * y;
      }

      internal static readonly MultiplyDoubleOperatorB Instance = new MultiplyDoubleOperatorB();
    }

    /// <summary>
    /// One-argument closure that divides its input by a captured int.
    /// </summary>
    internal sealed class DivideDoubleByIntFunc : FSharpFunc<double, double>
    {
      public int Divisor;

      internal DivideDoubleByIntFunc(int divisor)
      {
        Divisor = divisor;
      }

      public override double Invoke(double value)
      {
        // Divisor is widened to double, so this is floating division: 7.0 / 2 gives 3.5. A zero
        // divisor gives an infinity, or NaN for 0.0 / 0, instead of an exception.
        return value / Divisor;
      }
    }
  }
}
