/*
 * Turns each construct of the modelling language into an Expression: a KnownValue wrapping a
 * NumericValue, an IndexValue, or Empty. Most translators pattern-match their operands, unwrap the
 * KnownValue payloads, hand them to the Arithmetic member of the matching name and wrap the result
 * again. Operands that vary over time arrive as Simulation<Expression> and are mapped through
 * small FSharpFunc subclasses that replace Empty with float 0.0 or with a Terminate block, so only
 * the fixed operands of those translators are required. Per-run resources and their Dynamics
 * statistics return Simulation<Expression>; when their operand is missing, a nested Constant*
 * class gives Empty in every run. The nested Wrap*, Extract* and branch function classes each
 * expose one static Instance that the translators reuse.
 */
namespace QualetoInterop
{
  /// <summary>
  /// Translates expressions of the modelling language into simulation values. An operand that is
  /// not a KnownValue makes the result Expression.Empty rather than raising an error. This lets one
  /// missing input blank out every expression built on it without stopping translation.
  /// </summary>
  public static class ExpressionFactory
  {
    /// <summary>
    /// The shared empty result that every translator returns when an operand is missing.
    /// </summary>
    public static Expression None
    {
      // A read-only alias of Expression.Empty. There is no setter, and each read returns
      // Expression.Empty directly rather than a value held by this class.
      get {
        return Expression.Empty;
      }
    }

    /// <summary>
    /// True only for KnownValue. An IndexValue also counts as "not some", so callers must use
    /// ToIndex for indices.
    /// </summary>
    public static bool IsSome(Expression expression)
    {
      // This is one type test on the KnownValue case. EmptyValue and IndexValue both take the
      // false branch, so IsSome(FromIndex(FromInt(3))) is false even though a value is present.
      if (expression is Expression.KnownValue)
          return true;
      else
          return false;
    }

    /// <summary>
    /// Unwraps a KnownValue. Empty or IndexValue input fails through FSharp.Core's failwithf-style
    /// call, so check IsSome first.
    /// </summary>
    public static NumericValue Get(Expression expression)
    {
      // The payload is bound in the same test that checks the case. The else branch never returns
      // normally: PrintFormatToStringThenFail formats the message and raises an exception, and its
      // generic arguments only satisfy the NumericValue return type.
      if (expression is Expression.KnownValue known)
        return known.Value;
      else
        return global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<NumericValue, NumericValue>(new global::Microsoft.FSharp.Core.PrintfFormat<NumericValue, global::Microsoft.FSharp.Core.Unit, string, NumericValue, global::Microsoft.FSharp.Core.Unit>("Expected some translation."));
    }

    /// <summary>
    /// The counterpart of Get for indices: only IndexValue passes, and a plain KnownValue fails
    /// here.
    /// </summary>
    public static NumericValue ToIndex(Expression expression)
    {
      // Reads IndexedValue, the payload of the IndexValue case. ToIndex(FromIndex(FromInt(3)))
      // gives back the same NumericValue that Get(FromInt(3)) returns, while ToIndex(FromInt(3))
      // fails with the message below.
      if (expression is Expression.IndexValue index)
        return index.IndexedValue;
      else
        return global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<NumericValue, NumericValue>(new global::Microsoft.FSharp.Core.PrintfFormat<NumericValue, global::Microsoft.FSharp.Core.Unit, string, NumericValue, global::Microsoft.FSharp.Core.Unit>("Expected to see index."));
    }

    /// <summary>
    /// Re-tags a known value as an index. An Empty or already-indexed input gives Empty, not an
    /// index of an index.
    /// </summary>
    public static Expression FromIndex(Expression expression)
    {
      // The payload goes to NewIndexValue unchanged, so FromIndex and ToIndex form a round trip:
      // for a known x, Get(x) and ToIndex(FromIndex(x)) return the same NumericValue.
      if (expression is Expression.KnownValue known)
        return Expression.NewIndexValue(known.Value);
      else
          return Expression.Empty;
    }

    /// <summary>
    /// A known value that carries F#'s unit, for expressions evaluated only for their effect.
    /// </summary>
    public static Expression FromUnit()
    {
      // Uses the same Boxed, Cell, Wrap and NewKnownValue layering as the literal constructors
      // below. F# represents its unit value as null in .NET, which is why a null cast to Unit is
      // boxed here. The result is always a KnownValue.
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<global::Microsoft.FSharp.Core.Unit>.Create(Boxed<global::Microsoft.FSharp.Core.Unit>.Create((global::Microsoft.FSharp.Core.Unit)null))));
    }

    /// <summary>
    /// Boolean literals get their own Cell&lt;bool&gt;. Like every From* literal constructor here,
    /// this has no Empty branch, so the result is known whatever the input.
    /// </summary>
    public static Expression FromBoolean(bool value)
    {
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<bool>.Create(Boxed<bool>.Create(value))));
    }

    /// <summary>
    /// No null check is made. The value goes straight to Boxed&lt;string&gt;.Create, and the result
    /// is a KnownValue either way.
    /// </summary>
    public static Expression FromString(string value)
    {
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<string>.Create(Boxed<string>.Create(value))));
    }

    /// <summary>
    /// Integers stay in a Cell&lt;int&gt;, separate from the Cell&lt;double&gt; that FromFloat
    /// builds, so FromInt(2) and FromFloat(2.0) carry different cell types.
    /// </summary>
    public static Expression FromInt(int value)
    {
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<int>.Create(Boxed<int>.Create(value))));
    }

    /// <summary>
    /// Float literals use Cell&lt;double&gt;, the same cell type that the Extract* classes and
    /// IdentityFunction create for their 0.0 fallback.
    /// </summary>
    public static Expression FromFloat(double value)
    {
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<double>.Create(Boxed<double>.Create(value))));
    }

    /// <summary>
    /// Both bounds must be known. If either is missing, the whole range is Empty.
    /// </summary>
    public static Expression FromRange(Expression low, Expression high)
    {
      // C# evaluates the && chain from left to right and stops at the first failed match. Example:
      // FromRange(FromInt(1), Expression.Empty) returns Empty and never calls
      // Arithmetic.FromRange, while FromRange(FromInt(1), FromInt(5)) passes both payloads in that
      // order.
      if (low is Expression.KnownValue x && high is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.FromRange(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Wraps an already computed sampling-statistics record of ints as a constant KnownValue. The
    /// record is not inspected here, and the int type argument selects the cell type.
    /// </summary>
    public static Expression FromIntSamplingStats(global::Simulation.Qualeto.SamplingStats<int> stats)
    {
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<global::Simulation.Qualeto.SamplingStats<int>>.Create(Boxed<global::Simulation.Qualeto.SamplingStats<int>>.Create(stats))));
    }

    /// <summary>
    /// Differs from FromIntSamplingStats only in the double type argument given to Cell and Boxed.
    /// </summary>
    public static Expression FromFloatSamplingStats(global::Simulation.Qualeto.SamplingStats<double> stats)
    {
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<global::Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<global::Simulation.Qualeto.SamplingStats<double>>.Create(stats))));
    }

    /// <summary>
    /// Timing statistics over ints, wrapped with the same layering as the sampling-statistics
    /// constructors. There is no Empty case.
    /// </summary>
    public static Expression FromIntTimingStats(global::Simulation.Qualeto.TimingStats<int> stats)
    {
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<global::Simulation.Qualeto.TimingStats<int>>.Create(Boxed<global::Simulation.Qualeto.TimingStats<int>>.Create(stats))));
    }

    /// <summary>
    /// The double counterpart of FromIntTimingStats. The stats record is passed on unchecked.
    /// </summary>
    public static Expression FromFloatTimingStats(global::Simulation.Qualeto.TimingStats<double> stats)
    {
      return Expression.NewKnownValue(NumericValue.Wrap(Cell<global::Simulation.Qualeto.TimingStats<double>>.Create(Boxed<global::Simulation.Qualeto.TimingStats<double>>.Create(stats))));
    }

    /// <summary>
    /// Applies a float function to a known value. An Empty input skips the function entirely.
    /// </summary>
    public static Expression MapFloat(global::Microsoft.FSharp.Core.FSharpFunc<double, double> function, Expression value)
    {
      // The F# function is not invoked here; it travels with the payload to Arithmetic.MapFloat.
      // When value is Empty or an IndexValue, the function is dropped and Empty is returned.
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.MapFloat(function, known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The function is curried, as F# expects: it takes the first operand and returns a function of
    /// the second.
    /// </summary>
    public static Expression LiftFloat2(global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, double>> function, Expression first, Expression second)
    {
      // Both operands are required. Example: with first known as 5.0 and second known as 2.0, the
      // curried function and both payloads go to Arithmetic.Lift2Float in first, second order. If
      // second is Empty, Lift2Float is never called.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Lift2Float(function, x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// A null array throws. If any element is Empty the whole array is Empty. A zero-length array
    /// passes the check and yields a known array with no elements.
    /// </summary>
    public static Expression FromArray(int dimension, Expression[] items)
    {
      // The ArgumentNullException reports the parameter name "array", so code that matches on
      // ParamName must use that string rather than items.
      if (items == null) {
        throw new global::System.ArgumentNullException("array");
      }
      // After this check every item is a KnownValue, so the Get calls below cannot fail.
      if (AllAreSome(items, items.Length, 0))
      {
        // values has the same length as items, so position i of the unwrapped array matches
        // position i of the input.
        var values = new NumericValue[items.Length];
        for (var i = 0; i < values.Length; i = i + 1)
        {
          // Get cannot reach its failing branch here, because AllAreSome has already accepted
          // every element. Example: items [FromInt(1), FromInt(2)] gives values holding the two
          // int payloads, in that order.
          values[i] = Get(items[i]);
        }
        // dimension is passed on unchecked, so zero, negative or mismatched values reach
        // Arithmetic.FromArray as given.
        return Expression.NewKnownValue(Arithmetic.FromArray(dimension, values));
      }
      // Reached when any element is Empty, an IndexValue or null, since AllAreSome accepts only
      // KnownValue. Example: [FromInt(1), Expression.Empty, FromInt(3)] stops at position 1 and
      // ends here.
      return Expression.Empty;
    }

    /// <summary>
    /// The array is tested before the indices. A missing array therefore returns Empty even when
    /// indices is null, and only a known array with null indices throws.
    /// </summary>
    public static Expression Nth(Expression array, Expression[] indices)
    {
      // known keeps the array payload, which becomes the first argument of Arithmetic.Nths without
      // change.
      if (array is Expression.KnownValue known)
      {
        if (indices == null) {
          // The exception reports the parameter name "array", the same string that FromArray and
          // Apply use.
          throw new global::System.ArgumentNullException("array");
        }
        // Every index must be known. One missing index blanks the whole lookup.
        if (AllAreSomeForApply(indices, indices.Length, 0))
        {
          // For two indices [i, j], values becomes [Get(i), Get(j)], and one Arithmetic.Nths call
          // receives the array payload together with both.
          var values = new NumericValue[indices.Length];
          for (var i = 0; i < values.Length; i = i + 1)
          {
            values[i] = Get(indices[i]);
          }
          return Expression.NewKnownValue(Arithmetic.Nths(known.Value, values));
        }
        // Reached when any index is Empty or an IndexValue. AllAreSomeForApply accepts only
        // KnownValue, so an index tagged by FromIndex blanks the lookup just as a missing one
        // does.
        return Expression.Empty;
      }
      return Expression.Empty;
    }

    /// <summary>
    /// The current simulation time, taken from the shared catalogue of result expressions.
    /// </summary>
    public static Expression Time
    {
      get {
        // Reads SimulationCatalog.TimeResult on each access. Nothing is stored in this class, so
        // the property returns whatever the catalogue holds at that moment.
        return SimulationCatalog.TimeResult;
      }
    }

    public static Expression StartTime
    {
      get {
        // Forwards to the catalogue's start-time entry, in the same way as Time.
        return SimulationCatalog.StartTimeResult;
      }
    }

    public static Expression StopTime
    {
      get {
        // Forwards to the catalogue's stop-time entry. No conversion happens here.
        return SimulationCatalog.StopTimeResult;
      }
    }

    public static Expression DT
    {
      get {
        // Forwards to the catalogue's DeltaTimeResult entry. No conversion happens here.
        return SimulationCatalog.DeltaTimeResult;
      }
    }

    /// <summary>
    /// Keeps the tag of its input: an index stays an index and Empty stays Empty. Anything else is
    /// treated as a KnownValue.
    /// </summary>
    public static Expression Init(Expression expression)
    {
      // IndexValue is tested first, so an index keeps its tag through Arithmetic.Init:
      // Init(FromIndex(x)) is an IndexValue, Init(x) is a KnownValue and Init(Expression.Empty) is
      // Empty. The last branch casts without a test, so it relies on the input being KnownValue
      // once the other two cases are ruled out.
      if (expression is Expression.IndexValue index)
        return Expression.NewIndexValue(Arithmetic.Init(index.IndexedValue));
      else if (expression is Expression.EmptyValue)
        return Expression.Empty;
      else
        return Expression.NewKnownValue(Arithmetic.Init(((Expression.KnownValue)expression).Value));
    }

    /// <summary>
    /// Follows the same three-way tag rule as Init.
    /// </summary>
    public static Expression Discrete(Expression expression)
    {
      // Uses the same three-way order as Init, with Arithmetic.Discrete in both value branches, so
      // Discrete(FromIndex(x)) can still be read back with ToIndex.
      if (expression is Expression.IndexValue index)
        return Expression.NewIndexValue(Arithmetic.Discrete(index.IndexedValue));
      else if (expression is Expression.EmptyValue)
        return Expression.Empty;
      else
        return Expression.NewKnownValue(Arithmetic.Discrete(((Expression.KnownValue)expression).Value));
    }

    /// <summary>
    /// Only the condition has to be known here. A missing branch value is read as float 0.0 through
    /// IdentityFunction, so an Empty branch yields zero rather than Empty.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> IfThenElse(Expression condition, global::Simulation.Qualeto.Simulation<Expression> thenBranch, global::Simulation.Qualeto.Simulation<Expression> elseBranch)
    {
      // Only the condition is unwrapped at this point. thenBranch and elseBranch stay simulations
      // and go through extract without an Empty test of their own.
      if (condition is Expression.KnownValue known)
      {
        // IdentityFunction turns an Empty branch value into a float 0.0 cell, so
        // Arithmetic.IfThenElse always receives NumericValue branches. Example: a known condition,
        // an Empty then-branch and an else-branch of 4.0 deliver 0.0 and 4.0 as the two
        // candidates.
        var extract = IdentityFunction.Instance;
        // Both branches share one extract instance. That class has no fields, so using it again
        // for the else branch carries no state from the then branch.
        var thenValue = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(extract, thenBranch);
        var elseValue = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(extract, elseBranch);
        // WrapFunction tags every computed NumericValue as KnownValue again, so once the condition
        // is known, no value coming out of this mapping is Empty.
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFunction.Instance, Arithmetic.IfThenElse(known.Value, thenValue, elseValue));
      }
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantSimulation(Expression.Empty));
    }

    /// <summary>
    /// The initial value must be known. Points where the derivative is Empty count as 0.0, so the
    /// integral holds its level there instead of becoming Empty.
    /// </summary>
    public static Expression Integ(global::Simulation.Qualeto.Simulation<Expression> derivative, Expression initial)
    {
      // Only initial is tested. derivative is never checked, so an integral can be built even when
      // every derivative value is Empty; in that case every slope reads 0.0.
      if (initial is Expression.KnownValue known)
      {
        // Example: derivative values 2.0, Empty, 2.0 reach Arithmetic.Integ as 2.0, 0.0, 2.0, with
        // the middle one supplied by ExtractFloatOrZero.
        var mapped = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(ExtractFloatOrZero.Instance, derivative);
        // In the Arithmetic.Integ call, the mapped derivative comes first and the initial level
        // second.
        return Expression.NewKnownValue(Arithmetic.Integ(mapped, known.Value));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Both the input and the lag time are time-varying, and each reads Empty as 0.0. Only the
    /// initial value is required up front.
    /// </summary>
    public static Expression SmoothN(global::Simulation.Qualeto.Simulation<Expression> input, global::Simulation.Qualeto.Simulation<Expression> lagTime, int order, Expression initial)
    {
      // Only initial is checked here. order is passed on untouched, so zero or negative orders
      // reach Arithmetic.SmoothN unfiltered.
      if (initial is Expression.KnownValue known)
      {
        // One extract instance serves both input and lagTime. An Empty lag time therefore becomes
        // a lag of 0.0 rather than making the result Empty.
        var extract = ExtractFloatOrZeroSmooth.Instance;
        var inputValue = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(extract, input);
        var lagValue = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(extract, lagTime);
        // The arguments go in the order input, lag, order, initial. Swapping input and lag would
        // compile, since both are Simulation<NumericValue>.
        return Expression.NewKnownValue(Arithmetic.SmoothN(inputValue, lagValue, order, known.Value));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Unlike SmoothN, the lag time here must be known when the expression is built, together with
    /// the initial value. The input alone may vary and reads Empty as 0.0.
    /// </summary>
    public static Expression DelayN(global::Simulation.Qualeto.Simulation<Expression> input, Expression lagTime, int order, Expression initial)
    {
      // lagTime is a plain Expression here, not a simulation, so its value is fixed when the
      // expression is built. Both it and initial must match before anything is mapped.
      if (lagTime is Expression.KnownValue lag && initial is Expression.KnownValue init)
      {
        // Only input is mapped. The lag has already passed its KnownValue test, so no zero
        // fallback applies to it.
        var inputValue = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(ExtractFloatOrZeroDelay.Instance, input);
        // order is passed on unchecked, as in SmoothN. lag.Value and init.Value come from the two
        // matched patterns above.
        return Expression.NewKnownValue(Arithmetic.DelayN(inputValue, lag.Value, order, init.Value));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Wraps a lookup table as a known value. The table itself is not checked.
    /// </summary>
    public static Expression Table(global::Simulation.Qualeto.Table table)
    {
      // Wraps through Cell2.Create, unlike the literal constructors, which use Cell<T>. There is
      // no Empty branch, so the result is known whatever table is passed.
      return Expression.NewKnownValue(NumericValue.Wrap(Cell2.Create(Boxed<global::Simulation.Qualeto.Table>.Create(table))));
    }

    /// <summary>
    /// Takes the table as an Expression, so an Empty table from upstream gives Empty. Table above
    /// never produces Empty itself.
    /// </summary>
    public static Expression StepwiseTable(Expression table)
    {
      if (table is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StepwiseTable(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The function is tested first, so a missing function returns Empty before the null check on
    /// arguments.
    /// </summary>
    public static Expression Apply(Expression function, Expression[] arguments)
    {
      // known holds the function payload. The arguments are examined only after this match
      // succeeds.
      if (function is Expression.KnownValue known)
      {
        if (arguments == null) {
          // The reported ParamName is "array" here as well, as in FromArray and Nth.
          throw new global::System.ArgumentNullException("array");
        }
        // All arguments must be known. One missing argument makes the whole application Empty.
        if (AllAreSomeForMean(arguments, arguments.Length, 0))
        {
          // Example: Apply(f, [a, b]) with both arguments known unwraps them to [Get(a), Get(b)]
          // and makes one Arithmetic.Apply call with the function payload and that array. The
          // check above calls AllAreSomeForMean, and every AllAreSome* helper runs the same loop,
          // so the choice of helper does not change the outcome.
          var values = new NumericValue[arguments.Length];
          for (var i = 0; i < values.Length; i = i + 1)
          {
            values[i] = Get(arguments[i]);
          }
          return Expression.NewKnownValue(Arithmetic.Apply(known.Value, values));
        }
        // Reached when any argument is Empty or an IndexValue. A zero-length arguments array
        // instead passes the check and calls Arithmetic.Apply with no values.
        return Expression.Empty;
      }
      return Expression.Empty;
    }

    /// <summary>
    /// The length comes back as a new KnownValue built by Arithmetic.Length, unlike Card, which
    /// returns a bare int.
    /// </summary>
    public static Expression Length(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Length(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// dimension is a plain int, so only value can make the result Empty. No range check on
    /// dimension is made before Arithmetic.LengthByDim.
    /// </summary>
    public static Expression LengthByDim(Expression value, int dimension)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.LengthByDim(known.Value, dimension));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Unwraps value for Arithmetic.Low. An Empty or IndexValue input skips the call.
    /// </summary>
    public static Expression Low(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Low(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The per-dimension form of Low. The int dimension reaches Arithmetic.LowByDim without a range
    /// check.
    /// </summary>
    public static Expression LowByDim(Expression value, int dimension)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.LowByDim(known.Value, dimension));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The counterpart of Low, computed through Arithmetic.High.
    /// </summary>
    public static Expression High(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.High(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The per-dimension form of High. Only value is checked; dimension is passed on as is.
    /// </summary>
    public static Expression HighByDim(Expression value, int dimension)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.HighByDim(known.Value, dimension));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Returns a plain int, not an Expression. A missing value therefore reads as 0, which cannot
    /// be told apart from a known empty set.
    /// </summary>
    public static int Card(Expression value)
    {
      // Example: Card(Expression.Empty) returns 0, and so does a known value for which
      // Arithmetic.Card gives 0. A caller that must tell these apart has to call IsSome first.
      if (value is Expression.KnownValue known)
        return Arithmetic.Card(known.Value);
      else
        return 0;
    }

    /// <summary>
    /// Both payloads go to Arithmetic.Random in first, second order. If either operand is not a
    /// KnownValue, the distribution is not built.
    /// </summary>
    public static Expression Random(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Random(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Same shape as Random, through Arithmetic.RandomInt. The operands are not checked for being
    /// whole numbers here.
    /// </summary>
    public static Expression RandomInt(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.RandomInt(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Three operands. The &amp;&amp; chain stops at the first operand that is not known, so later
    /// operands are not pattern-matched.
    /// </summary>
    public static Expression Triangular(Expression first, Expression second, Expression third)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y && third is Expression.KnownValue z)
        return Expression.NewKnownValue(Arithmetic.Triangular(x.Value, y.Value, z.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two operands go to Arithmetic.Normal in the given order; if either is missing, the result is
    /// Empty.
    /// </summary>
    public static Expression Normal(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Normal(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Exponential2, whereas the Exp translator further down calls
    /// Arithmetic.Exponential. A change to one leaves the other untouched.
    /// </summary>
    public static Expression Exponential(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Exponential2(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two operands go to Arithmetic.Erlang in order.
    /// </summary>
    public static Expression Erlang(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Erlang(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// One operand goes to Arithmetic.Poisson. An Empty or IndexValue input skips the call.
    /// </summary>
    public static Expression Poisson(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Poisson(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two operands go to Arithmetic.Binomial in order.
    /// </summary>
    public static Expression Binomial(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Binomial(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The *Param variants build the same distributions as the plain ones above through separate
    /// Arithmetic entry points. Missing operands are treated the same way.
    /// </summary>
    public static Expression RandomParam(Expression first, Expression second)
    {
      // Matches both operands as Random does, but calls Arithmetic.RandomParam.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.RandomParam(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression RandomIntParam(Expression first, Expression second)
    {
      // The integer form, through Arithmetic.RandomIntParam, keeping the operand order.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.RandomIntParam(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression TriangularParam(Expression first, Expression second, Expression third)
    {
      // Three required operands, passed to Arithmetic.TriangularParam in order.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y && third is Expression.KnownValue z)
        return Expression.NewKnownValue(Arithmetic.TriangularParam(x.Value, y.Value, z.Value));
      else
        return Expression.Empty;
    }

    public static Expression NormalParam(Expression first, Expression second)
    {
      // Two required operands for Arithmetic.NormalParam.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.NormalParam(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression ExponentialParam(Expression value)
    {
      // One operand, through Arithmetic.ExponentialParam. Exponential above calls Exponential2,
      // but here the Arithmetic member has the same name as the translator.
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ExponentialParam(known.Value));
      else
        return Expression.Empty;
    }

    public static Expression ErlangParam(Expression first, Expression second)
    {
      // Two required operands for Arithmetic.ErlangParam.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.ErlangParam(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression PoissonParam(Expression value)
    {
      // One operand for Arithmetic.PoissonParam.
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.PoissonParam(known.Value));
      else
        return Expression.Empty;
    }

    public static Expression BinomialParam(Expression first, Expression second)
    {
      // Two required operands for Arithmetic.BinomialParam.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.BinomialParam(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The *BlockExpression variants also differ from the others only in the Arithmetic call they
    /// make.
    /// </summary>
    public static Expression RandomBlockExpression(Expression first, Expression second)
    {
      // Two operands go to Arithmetic.RandomBlockExpression, and whatever that call returns is
      // wrapped as a KnownValue.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.RandomBlockExpression(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression RandomIntBlockExpression(Expression first, Expression second)
    {
      // Two operands go to Arithmetic.RandomIntBlockExpression in order.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.RandomIntBlockExpression(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression TriangularBlockExpression(Expression first, Expression second, Expression third)
    {
      // Three required operands; the first that is not known ends the match.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y && third is Expression.KnownValue z)
        return Expression.NewKnownValue(Arithmetic.TriangularBlockExpression(x.Value, y.Value, z.Value));
      else
        return Expression.Empty;
    }

    public static Expression NormalBlockExpression(Expression first, Expression second)
    {
      // Two operands for Arithmetic.NormalBlockExpression.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.NormalBlockExpression(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression ExponentialBlockExpression(Expression value)
    {
      // One operand for Arithmetic.ExponentialBlockExpression.
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ExponentialBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    public static Expression ErlangBlockExpression(Expression first, Expression second)
    {
      // Two operands for Arithmetic.ErlangBlockExpression.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.ErlangBlockExpression(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression PoissonBlockExpression(Expression value)
    {
      // One operand for Arithmetic.PoissonBlockExpression.
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.PoissonBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    public static Expression BinomialBlockExpression(Expression first, Expression second)
    {
      // Two operands for Arithmetic.BinomialBlockExpression.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.BinomialBlockExpression(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression RunIndex
    {
      get {
        // Forwards to the catalogue's run-index entry. As with Time, nothing is held here.
        return SimulationCatalog.RunIndexResult;
      }
    }

    public static Expression RunCount
    {
      get {
        // Forwards to the catalogue's run-count entry.
        return SimulationCatalog.RunCountResult;
      }
    }

    /// <summary>
    /// For Min, Max, Sum, Product and Mean: a null array throws, and any Empty item makes the
    /// result Empty. A zero-length array reaches Arithmetic with no values.
    /// </summary>
    public static Expression Min(Expression[] items)
    {
      // The null check comes first, so items.Length below is never read on a null array. The
      // reported ParamName is "array".
      if (items == null) {
        throw new global::System.ArgumentNullException("array");
      }
      // Example: [FromInt(3), Expression.Empty, FromInt(1)] fails at index 1 and returns Empty,
      // while [FromInt(3), FromInt(1)] passes and yields Arithmetic.Min of both payloads.
      if (AllAreSomeForMin(items, items.Length, 0))
      {
        var values = new NumericValue[items.Length];
        for (var i = 0; i < values.Length; i = i + 1)
        {
          // Every Get here succeeds, because the check above accepted all elements.
          values[i] = Get(items[i]);
        }
        return Expression.NewKnownValue(Arithmetic.Min(values));
      }
      return Expression.Empty;
    }

    /// <summary>
    /// Same sequence as Min: the null check, the all-known check, unwrapping in order, then one
    /// Arithmetic.Max call.
    /// </summary>
    public static Expression Max(Expression[] items)
    {
      if (items == null) {
        throw new global::System.ArgumentNullException("array");
      }
      // A zero-length array passes this check, so Arithmetic.Max receives an empty values array.
      if (AllAreSomeForMax(items, items.Length, 0))
      {
        var values = new NumericValue[items.Length];
        for (var i = 0; i < values.Length; i = i + 1)
        {
          values[i] = Get(items[i]);
        }
        return Expression.NewKnownValue(Arithmetic.Max(values));
      }
      return Expression.Empty;
    }

    /// <summary>
    /// Same pattern as Min, with Arithmetic.Sum. One Empty item makes the whole sum Empty rather
    /// than being skipped.
    /// </summary>
    public static Expression Sum(Expression[] items)
    {
      if (items == null) {
        throw new global::System.ArgumentNullException("array");
      }
      // Example: [1, 2, 3], all known, reaches Arithmetic.Sum with three values, while [1, Empty,
      // 3] returns Empty, not a partial sum of 4.
      if (AllAreSomeForSum(items, items.Length, 0))
      {
        var values = new NumericValue[items.Length];
        for (var i = 0; i < values.Length; i = i + 1)
        {
          values[i] = Get(items[i]);
        }
        return Expression.NewKnownValue(Arithmetic.Sum(values));
      }
      return Expression.Empty;
    }

    /// <summary>
    /// Same pattern, with Arithmetic.Product and the AllAreSomeForProd check.
    /// </summary>
    public static Expression Product(Expression[] items)
    {
      if (items == null) {
        throw new global::System.ArgumentNullException("array");
      }
      // A single Empty factor blanks the product; it is not treated as 1.
      if (AllAreSomeForProd(items, items.Length, 0))
      {
        var values = new NumericValue[items.Length];
        for (var i = 0; i < values.Length; i = i + 1)
        {
          values[i] = Get(items[i]);
        }
        return Expression.NewKnownValue(Arithmetic.Product(values));
      }
      return Expression.Empty;
    }

    /// <summary>
    /// Same pattern, with Arithmetic.Mean. An empty array passes the check, so Arithmetic.Mean
    /// decides how zero items are averaged.
    /// </summary>
    public static Expression Mean(Expression[] items)
    {
      if (items == null) {
        throw new global::System.ArgumentNullException("array");
      }
      // Example: [2, Empty] returns Empty, not the mean of the one known value.
      if (AllAreSomeForMeanArray(items, items.Length, 0))
      {
        var values = new NumericValue[items.Length];
        for (var i = 0; i < values.Length; i = i + 1)
        {
          values[i] = Get(items[i]);
        }
        return Expression.NewKnownValue(Arithmetic.Mean(values));
      }
      return Expression.Empty;
    }

    /// <summary>
    /// Unary plus still routes the payload through Arithmetic.Lifting rather than returning value
    /// unchanged.
    /// </summary>
    public static Expression Plus(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Lifting(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Unary minus, through Arithmetic.Negate.
    /// </summary>
    public static Expression Negate(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Negate(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Both operands are required; their payloads go to Arithmetic.Add in first, second order.
    /// </summary>
    public static Expression Add(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Add(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Order matters here: first is passed as the left operand of Arithmetic.Subtract, so
    /// Subtract(5, 2) and Subtract(2, 5) reach it differently.
    /// </summary>
    public static Expression Subtract(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Subtract(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Both operands are required for Arithmetic.Multiply.
    /// </summary>
    public static Expression Multiply(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Multiply(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// A known zero divisor is not intercepted here, so Arithmetic.Divide decides the result.
    /// </summary>
    public static Expression Divide(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Divide(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Operand order is kept for Arithmetic.Modulo, and a zero second operand is not checked here.
    /// </summary>
    public static Expression Modulo(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Modulo(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// One operand, through Arithmetic.Abs.
    /// </summary>
    public static Expression Abs(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Abs(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.ArcCosine. Inputs outside its domain are not filtered here.
    /// </summary>
    public static Expression Acos(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ArcCosine(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.ArcSine, with no domain check here.
    /// </summary>
    public static Expression Asin(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ArcSine(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.ArcTangent on the single operand.
    /// </summary>
    public static Expression Atan(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ArcTangent(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two operands go to Arithmetic.ArcTangent2 in first, second order. Swapping them changes what
    /// Arithmetic receives.
    /// </summary>
    public static Expression Atan2(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.ArcTangent2(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Ceiling.
    /// </summary>
    public static Expression Ceil(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Ceiling(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Exponential, the plain function, not the Exponential2 that the Exponential
    /// distribution translator uses.
    /// </summary>
    public static Expression Exp(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Exponential(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Floor.
    /// </summary>
    public static Expression Floor(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Floor(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Truncate.
    /// </summary>
    public static Expression Truncate(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Truncate(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Round, so the rule for halves is the one Arithmetic.Round applies.
    /// </summary>
    public static Expression Round(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Round(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The natural logarithm, through Arithmetic.NaturalLogarithm. Zero or negative inputs are not
    /// filtered.
    /// </summary>
    public static Expression Log(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.NaturalLogarithm(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The base-ten logarithm, through Arithmetic.Logarithm10.
    /// </summary>
    public static Expression Log10(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Logarithm10(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.SquareRoot. Negative inputs pass through unchecked.
    /// </summary>
    public static Expression Sqrt(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.SquareRoot(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Cosine.
    /// </summary>
    public static Expression Cos(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Cosine(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.HyperbolicCosine.
    /// </summary>
    public static Expression Cosh(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.HyperbolicCosine(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Sine.
    /// </summary>
    public static Expression Sin(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Sine(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.HyperbolicSine.
    /// </summary>
    public static Expression Sinh(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.HyperbolicSine(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.Tangent.
    /// </summary>
    public static Expression Tan(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.Tangent(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.HyperbolicTangent.
    /// </summary>
    public static Expression Tanh(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.HyperbolicTangent(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The base comes first and the exponent second, passed to Arithmetic.Power in that order.
    /// </summary>
    public static Expression Pow(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.Power(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Combines two int sampling-statistics values through Arithmetic.IntSamplingStatsAdd; both
    /// must be known.
    /// </summary>
    public static Expression IntSamplingStatsAdd(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.IntSamplingStatsAdd(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The float counterpart, through Arithmetic.FloatSamplingStatsAdd.
    /// </summary>
    public static Expression FloatSamplingStatsAdd(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.FloatSamplingStatsAdd(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Combines two int timing-statistics values through Arithmetic.IntTimingStatsAdd.
    /// </summary>
    public static Expression IntTimingStatsAdd(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.IntTimingStatsAdd(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The float counterpart, through Arithmetic.FloatTimingStatsAdd.
    /// </summary>
    public static Expression FloatTimingStatsAdd(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.FloatTimingStatsAdd(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Reads a count through Arithmetic.SamplingStatsCount. The payload is not checked to be
    /// statistics here.
    /// </summary>
    public static Expression SamplingStatsCount(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsCount(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.SamplingStatsMinimum.
    /// </summary>
    public static Expression SamplingStatsMinimum(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsMinimum(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.SamplingStatsMaximum.
    /// </summary>
    public static Expression SamplingStatsMaximum(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsMaximum(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.SamplingStatsMean.
    /// </summary>
    public static Expression SamplingStatsMean(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsMean(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.SamplingStatsMean2, a separate entry point from SamplingStatsMean.
    /// </summary>
    public static Expression SamplingStatsMean2(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsMean2(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.SamplingStatsVariance.
    /// </summary>
    public static Expression SamplingStatsVariance(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsVariance(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.SamplingStatsDeviation.
    /// </summary>
    public static Expression SamplingStatsDeviation(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsDeviation(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two-operand addition through Arithmetic.SamplingStatsAdd, separate from the typed Int and
    /// Float variants above.
    /// </summary>
    public static Expression SamplingStatsAdd(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsAdd(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.SamplingStatsAppend, a different entry point from SamplingStatsAdd, with
    /// the operands in the given order.
    /// </summary>
    public static Expression SamplingStatsAppend(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.SamplingStatsAppend(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsCount.
    /// </summary>
    public static Expression TimingStatsCount(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsCount(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsMinimum.
    /// </summary>
    public static Expression TimingStatsMinimum(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsMinimum(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsMaximum.
    /// </summary>
    public static Expression TimingStatsMaximum(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsMaximum(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsLast.
    /// </summary>
    public static Expression TimingStatsLast(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsLast(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsMinimumTime.
    /// </summary>
    public static Expression TimingStatsMinimumTime(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsMinimumTime(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsMaximumTime.
    /// </summary>
    public static Expression TimingStatsMaximumTime(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsMaximumTime(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsStartTime.
    /// </summary>
    public static Expression TimingStatsStartTime(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsStartTime(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsLastTime.
    /// </summary>
    public static Expression TimingStatsLastTime(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsLastTime(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsSum.
    /// </summary>
    public static Expression TimingStatsSum(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsSum(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsSum2.
    /// </summary>
    public static Expression TimingStatsSum2(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsSum2(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsMean.
    /// </summary>
    public static Expression TimingStatsMean(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsMean(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsMean2.
    /// </summary>
    public static Expression TimingStatsMean2(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsMean2(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsVariance.
    /// </summary>
    public static Expression TimingStatsVariance(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsVariance(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Calls Arithmetic.TimingStatsDeviation.
    /// </summary>
    public static Expression TimingStatsDeviation(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TimingStatsDeviation(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Takes three operands, unlike the two-operand stats additions above. All three must be known.
    /// </summary>
    public static Expression TimingStatsAdd(Expression first, Expression second, Expression third)
    {
      // The && chain tests first, second and third in order and stops at the first that is not
      // known.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y && third is Expression.KnownValue z)
        return Expression.NewKnownValue(Arithmetic.TimingStatsAdd(x.Value, y.Value, z.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// A block that ends a transact's path. It is always known, and it is also the fallback the
    /// branch functions below use for a missing block.
    /// </summary>
    public static Expression TerminateBlock()
    {
      // The block type is Block<Transact<FSharpMap<string, object>>, Unit>, wrapped by ProcessRef.
      // TerminateFunction and each branch function build this same value inline instead of calling
      // this method, so a change to the Terminate form has to be made in each of those places.
      return Expression.NewKnownValue(NumericValue.Wrap(ProcessRef.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Terminate<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>()))));
    }

    /// <summary>
    /// A pass-through block, the neutral element for ComposeBlock.
    /// </summary>
    public static Expression IdentityBlock()
    {
      // Wrapped by BlockNode rather than ProcessRef. Its input and output types are both
      // Transact<FSharpMap<string, object>>, unlike TerminateBlock, whose output type is Unit.
      return Expression.NewKnownValue(NumericValue.Wrap(BlockNode.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Identity<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>()))));
    }

    /// <summary>
    /// Both blocks must be known. If either is missing, the composition is Empty rather than a
    /// partial chain.
    /// </summary>
    public static Expression ComposeBlock(Expression first, Expression second)
    {
      // Operand order is kept: first and second reach Arithmetic.ComposeBlock in that order.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.ComposeBlock(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// A stream with no arrivals. It is always known, so it can seed stream expressions.
    /// </summary>
    public static Expression EmptyStream()
    {
      // Wrapped by Matrix.Create around a Stream of Arrival<FSharpMap<string, object>>. It takes
      // no operand, so there is no Empty case.
      return Expression.NewKnownValue(NumericValue.Wrap(Matrix.Create(Boxed<global::Simulation.Qualeto.Stream<global::Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>.Create(global::Simulation.Qualeto.StreamModule.Empty<global::Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>()))));
    }

    /// <summary>
    /// Both operands are required for Arithmetic.TakeStream, and their order is kept.
    /// </summary>
    public static Expression TakeStream(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.TakeStream(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The stream form of Random, through Arithmetic.RandomStream.
    /// </summary>
    public static Expression RandomStream(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.RandomStream(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The stream form of RandomInt, through Arithmetic.RandomIntStream.
    /// </summary>
    public static Expression RandomIntStream(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.RandomIntStream(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Three required operands for Arithmetic.TriangularStream.
    /// </summary>
    public static Expression TriangularStream(Expression first, Expression second, Expression third)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y && third is Expression.KnownValue z)
        return Expression.NewKnownValue(Arithmetic.TriangularStream(x.Value, y.Value, z.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two required operands for Arithmetic.NormalStream.
    /// </summary>
    public static Expression NormalStream(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.NormalStream(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// One operand for Arithmetic.ExponentialStream.
    /// </summary>
    public static Expression ExponentialStream(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ExponentialStream(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two required operands for Arithmetic.ErlangStream.
    /// </summary>
    public static Expression ErlangStream(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.ErlangStream(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// One operand for Arithmetic.PoissonStream.
    /// </summary>
    public static Expression PoissonStream(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.PoissonStream(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two required operands for Arithmetic.BinomialStream.
    /// </summary>
    public static Expression BinomialStream(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.BinomialStream(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// A signal that never fires. It is always known.
    /// </summary>
    public static Expression EmptySignal()
    {
      // Wrapped by AwaitSignal.Create around a Signal of the same Arrival type that EmptyStream
      // uses.
      return Expression.NewKnownValue(NumericValue.Wrap(AwaitSignal.Create(Boxed<global::Simulation.Qualeto.Signal<global::Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>.Create(global::Simulation.Qualeto.SignalModule.Empty<global::Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>()))));
    }

    /// <summary>
    /// Both signals must be known for Arithmetic.MergeSignal. If one is missing, the result is
    /// Empty, not the other signal alone.
    /// </summary>
    public static Expression MergeSignal(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.MergeSignal(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// One operand for Arithmetic.ExponentialSignal.
    /// </summary>
    public static Expression ExponentialSignal(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ExponentialSignal(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// One operand for Arithmetic.DoAction.
    /// </summary>
    public static Expression DoAction(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.DoAction(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// One operand for Arithmetic.MemoAction.
    /// </summary>
    public static Expression MemoAction(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.MemoAction(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two required operands for Arithmetic.RunGeneratorBlock, in the given order.
    /// </summary>
    public static Expression RunGeneratorBlock(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.RunGeneratorBlock(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Builds a generator block from a known stream through Arithmetic.GeneratorBlockByStream.
    /// </summary>
    public static Expression GeneratorBlockByStream(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.GeneratorBlockByStream(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Builds a generator block from a known signal through Arithmetic.GeneratorBlockBySignal.
    /// </summary>
    public static Expression GeneratorBlockBySignal(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.GeneratorBlockBySignal(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// There is no Empty check here. A missing target block is replaced by a Terminate block
    /// through TerminateFunction, so transacts sent there are terminated.
    /// </summary>
    public static Expression TransferBlock(global::Simulation.Qualeto.Simulation<Expression> block)
    {
      // No operand is tested, so the result is a KnownValue in every case. Each Empty value of
      // block is replaced by a Terminate block before Arithmetic.TransferBlock sees it.
      var mapped = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(TerminateFunction.Instance, block);
      return Expression.NewKnownValue(Arithmetic.TransferBlock(mapped));
    }

    /// <summary>
    /// One operand for Arithmetic.AdvanceBlock.
    /// </summary>
    public static Expression AdvanceBlock(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.AdvanceBlock(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// One operand for Arithmetic.PriorityBlock.
    /// </summary>
    public static Expression PriorityBlock(Expression value)
    {
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.PriorityBlock(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The attribute name is passed as is. Only the assigned value must be known.
    /// </summary>
    public static Expression AssignmentBlock(string name, Expression value)
    {
      // name is not inspected before Arithmetic.AssignmentBlock, so only value can make the result
      // Empty.
      if (value is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.AssignmentBlock(name, known.Value));
      else
        return Expression.Empty;
    }

    public static Expression AssignmentReferenceComputationBlock(Expression first, Expression second)
    {
      // Two required operands for Arithmetic.AssignmentReferenceComputationBlock.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.AssignmentReferenceComputationBlock(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Always known, whatever name is given. The name is resolved later by Arithmetic.
    /// </summary>
    public static Expression TransactAttribute(string name)
    {
      // There is no Expression operand, so there is no Empty branch.
      return Expression.NewKnownValue(Arithmetic.TransactAttribute(name));
    }

    public static Expression ThatAttribute(string name)
    {
      // Same as TransactAttribute, but resolved through Arithmetic.ThatAttribute. It is also never
      // Empty.
      return Expression.NewKnownValue(Arithmetic.ThatAttribute(name));
    }

    /// <summary>
    /// A missing branch block becomes a Terminate block through SelectBranchFunction, so the select
    /// still produces a block.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> SelectBlock(Expression condition, global::Simulation.Qualeto.Simulation<Expression> thenBlock, global::Simulation.Qualeto.Simulation<Expression> elseBlock)
    {
      // Same structure as IfThenElse, except that a missing branch becomes a Terminate block
      // rather than 0.0, and the Empty fallback uses ConstantSimulationIo.
      if (condition is Expression.KnownValue known)
      {
        // SelectBranchFunction puts a Terminate block in place of each Empty branch value, so
        // Arithmetic.SelectBlock always receives two blocks.
        var extract = SelectBranchFunction.Instance;
        var thenValue = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(extract, thenBlock);
        var elseValue = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(extract, elseBlock);
        // WrapValueFunction tags the selected block as KnownValue again, exactly as WrapFunction
        // does in IfThenElse.
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapValueFunction.Instance, Arithmetic.SelectBlock(known.Value, thenValue, elseValue));
      }
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantSimulationIo(Expression.Empty));
    }

    /// <summary>
    /// Two required operands for Arithmetic.QueueBlock.
    /// </summary>
    public static Expression QueueBlock(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.QueueBlock(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Two required operands for Arithmetic.DepartBlock.
    /// </summary>
    public static Expression DepartBlock(Expression first, Expression second)
    {
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.DepartBlock(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Converts the facility to a block handle before building the seize process.
    /// </summary>
    public static Expression SeizeBlock(Expression facility)
    {
      // Works in two steps, in order: Arithmetic.ToBlockHandle converts the facility payload, then
      // ProcessBuilders.Seize builds the process, which NumericValue.Wrap stores as the payload.
      if (facility is Expression.KnownValue known)
      {
        var handle = Arithmetic.ToBlockHandle(known.Value);
        // Once facility is known, there is no other Empty path, so the wrapped process is always a
        // KnownValue here.
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.Seize(handle)));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// All four operands must be known. The name is passed on unchecked.
    /// </summary>
    public static Expression PreemptBlockViaTransfer(Expression first, Expression second, Expression third, Expression fourth, string name)
    {
      // Tests w, x, y and z in order and stops at the first operand that is not known. name
      // travels as the fifth argument without a check.
      if (first is Expression.KnownValue w && second is Expression.KnownValue x && third is Expression.KnownValue y && fourth is Expression.KnownValue z)
        return Expression.NewKnownValue(Arithmetic.PreemptBlockViaTransfer(w.Value, x.Value, y.Value, z.Value, name));
      else
        return Expression.Empty;
    }

    public static Expression PreemptBlock(Expression first, Expression second, Expression third)
    {
      // Three required operands for Arithmetic.PreemptBlock.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y && third is Expression.KnownValue z)
        return Expression.NewKnownValue(Arithmetic.PreemptBlock(x.Value, y.Value, z.Value));
      else
        return Expression.Empty;
    }

    public static Expression ReleaseBlock(Expression facility)
    {
      if (facility is Expression.KnownValue known)
      {
        // The same handle conversion as SeizeBlock; only the ProcessBuilders call differs.
        var handle = Arithmetic.ToBlockHandle(known.Value);
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.Release(handle)));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Builds its process with ProcessBuilders.Preempt on the facility handle.
    /// </summary>
    public static Expression ReturnBlock(Expression facility)
    {
      if (facility is Expression.KnownValue known)
      {
        // The same handle conversion as SeizeBlock and ReleaseBlock comes before the
        // ProcessBuilders call.
        var handle = Arithmetic.ToBlockHandle(known.Value);
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.Preempt(handle)));
      }
      else
        return Expression.Empty;
    }

    public static Expression EnterBlock(Expression first, Expression second)
    {
      // Two required operands for Arithmetic.EnterBlock.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.EnterBlock(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    public static Expression LeaveBlock(Expression first, Expression second)
    {
      // Two required operands for Arithmetic.LeaveBlock.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.LeaveBlock(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The count must be known. A missing split branch becomes a Terminate block.
    /// </summary>
    public static Expression SplitBlock(Expression count, global::Simulation.Qualeto.Simulation<Expression> block)
    {
      // count is required, but block is only mapped, so an Empty split target does not blank the
      // result.
      if (count is Expression.KnownValue known)
      {
        // SplitBranchFunction puts a Terminate block in place of each Empty target value.
        var mapped = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(SplitBranchFunction.Instance, block);
        return Expression.NewKnownValue(Arithmetic.SplitBlock(known.Value, mapped));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The count is converted to an int cell before the block is built. GatherBlock below does the
    /// same.
    /// </summary>
    public static Expression AssembleBlock(Expression count)
    {
      if (count is Expression.KnownValue known)
      {
        // Arithmetic.ToIntCell turns the count payload into an int cell. Any conversion that a
        // float count needs happens there, not here.
        var cell = Arithmetic.ToIntCell(known.Value);
        // ProcessBuilders.IntSourceBlock builds the block from that cell.
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.IntSourceBlock(cell)));
      }
      else
        return Expression.Empty;
    }

    public static Expression GatherBlock(Expression count)
    {
      if (count is Expression.KnownValue known)
      {
        // The same ToIntCell step as AssembleBlock, followed by ProcessBuilders.AwaitIntBlock.
        var cell = Arithmetic.ToIntCell(known.Value);
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.AwaitIntBlock(cell)));
      }
      else
        return Expression.Empty;
    }

    public static Expression MatchChainBlock(Expression chain)
    {
      if (chain is Expression.KnownValue known)
      {
        // The chain payload goes through Arithmetic.ToBlockHandle, the same conversion used for
        // facilities and counters.
        var handle = Arithmetic.ToBlockHandle(known.Value);
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.MatchChainBlock(handle)));
      }
      else
        return Expression.Empty;
    }

    public static Expression AwaitBlock(Expression signal)
    {
      if (signal is Expression.KnownValue known)
      {
        // Arithmetic.ToAwaitSignal converts the signal payload before
        // ProcessBuilders.AwaitSignalBlock builds the block.
        var awaited = Arithmetic.ToAwaitSignal(known.Value);
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.AwaitSignalBlock(awaited)));
      }
      else
        return Expression.Empty;
    }

    public static Expression AwaitAssignBlock(string name, Expression signal)
    {
      if (signal is Expression.KnownValue known)
      {
        // name goes unchecked to ProcessBuilders.AwaitAssignSignalBlock along with the converted
        // signal, so only signal can make the result Empty.
        var awaited = Arithmetic.ToAwaitSignal(known.Value);
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.AwaitAssignSignalBlock(name, awaited)));
      }
      else
        return Expression.Empty;
    }

    public static Expression LinkBlock(Expression chain)
    {
      if (chain is Expression.KnownValue known)
      {
        var handle = Arithmetic.ToBlockHandle(known.Value);
        // Built by BlockComposer.FromLinkChain rather than a ProcessBuilders method, after the
        // usual handle conversion.
        return Expression.NewKnownValue(NumericValue.Wrap(BlockComposer.FromLinkChain(handle)));
      }
      else
        return Expression.Empty;
    }

    public static Expression LinkBlockByPriority(Expression first, Expression second)
    {
      // Two required operands for Arithmetic.LinkBlockByPriority.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
        return Expression.NewKnownValue(Arithmetic.LinkBlockByPriority(x.Value, y.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The chain must be known. A missing target block becomes a Terminate block.
    /// </summary>
    public static Expression UnlinkBlock(Expression chain, global::Simulation.Qualeto.Simulation<Expression> block)
    {
      // Only chain is tested. block is mapped, so a missing target becomes Terminate instead of
      // blanking the result.
      if (chain is Expression.KnownValue known)
      {
        var mapped = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(UnlinkBranchFunction.Instance, block);
        return Expression.NewKnownValue(Arithmetic.UnlinkBlock(known.Value, mapped));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The chain and the predicate must be known. A missing block becomes Terminate.
    /// </summary>
    public static Expression UnlinkBlockByPredicate(Expression chain, global::Simulation.Qualeto.Simulation<Expression> block, Expression predicate)
    {
      // chain and predicate are tested. block sits between them in the Arithmetic call but is only
      // mapped.
      if (chain is Expression.KnownValue x && predicate is Expression.KnownValue y)
      {
        var mapped = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(UnlinkByPredicateBranchFunction.Instance, block);
        return Expression.NewKnownValue(Arithmetic.UnlinkBlockByPredicate(x.Value, mapped, y.Value));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The chain and the count must be known. A missing block becomes Terminate.
    /// </summary>
    public static Expression UnlinkBlockN(Expression chain, global::Simulation.Qualeto.Simulation<Expression> block, Expression count)
    {
      // chain and count are tested. As in UnlinkBlockByPredicate, the mapped block is passed
      // between them.
      if (chain is Expression.KnownValue x && count is Expression.KnownValue y)
      {
        var mapped = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(UnlinkNBranchFunction.Instance, block);
        return Expression.NewKnownValue(Arithmetic.UnlinkBlockN(x.Value, mapped, y.Value));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The first two operands must be known. A missing timeout branch becomes a Terminate block.
    /// </summary>
    public static Expression TimeoutBlock(Expression first, Expression second, global::Simulation.Qualeto.Simulation<Expression> block)
    {
      // first and second are required. The block argument is a simulation and is only mapped.
      if (first is Expression.KnownValue x && second is Expression.KnownValue y)
      {
        var mapped = global::Simulation.Qualeto.SimulationModule.Map<Expression, NumericValue>(TimeoutBranchFunction.Instance, block);
        return Expression.NewKnownValue(Arithmetic.TimeoutBlock(x.Value, y.Value, mapped));
      }
      else
        return Expression.Empty;
    }

    public static Expression CountBlock(Expression counter)
    {
      if (counter is Expression.KnownValue known)
      {
        // The counter payload is converted with Arithmetic.ToBlockHandle before
        // ProcessBuilders.TransactCounterBlock builds the block.
        var handle = Arithmetic.ToBlockHandle(known.Value);
        return Expression.NewKnownValue(NumericValue.Wrap(ProcessBuilders.TransactCounterBlock(handle)));
      }
      else
        return Expression.Empty;
    }

    /// <summary>
    /// Creates the resource inside a simulation, so each run gets its own queue. The same holds for
    /// the other Create* methods.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> CreateQueue()
    {
      // There is no operand, so there is no Empty case: WrapQueueFunction tags each queue value
      // that Arithmetic.CreateQueue yields as KnownValue.
      return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapQueueFunction.Instance, Arithmetic.CreateQueue());
    }

    public static global::Simulation.Qualeto.Simulation<Expression> CreateFacility()
    {
      // The same pattern for facilities, through WrapFacilityFunction.
      return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityFunction.Instance, Arithmetic.CreateFacility());
    }

    public static global::Simulation.Qualeto.Simulation<Expression> CreateLinkChainFifo()
    {
      // The FIFO link chain. The CreateLinkChain* methods differ only in the Arithmetic call and
      // the wrap instance they use.
      return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainFifoFunction.Instance, Arithmetic.CreateLinkChainFIFO());
    }

    public static global::Simulation.Qualeto.Simulation<Expression> CreateLinkChainLifo()
    {
      // The LIFO link chain, through Arithmetic.CreateLinkChainLIFO.
      return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainLifoFunction.Instance, Arithmetic.CreateLinkChainLIFO());
    }

    public static global::Simulation.Qualeto.Simulation<Expression> CreateLinkChainSiro()
    {
      // The SIRO link chain, through Arithmetic.CreateLinkChainSIRO.
      return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainSiroFunction.Instance, Arithmetic.CreateLinkChainSIRO());
    }

    public static global::Simulation.Qualeto.Simulation<Expression> CreateLinkChainByPriorities()
    {
      // A priority-ordered link chain, through Arithmetic.CreateLinkChainByPriorities.
      return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainByPrioritiesFunction.Instance, Arithmetic.CreateLinkChainByPriorities());
    }

    /// <summary>
    /// Capacity must be known. Otherwise the simulation yields Empty in every run and creates no
    /// storage.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> CreateStorage(Expression capacity)
    {
      // Example: CreateStorage(FromInt(3)) maps the storage simulation through
      // WrapStorageFunction, while CreateStorage(Expression.Empty) returns a simulation that
      // yields Empty in every run from ConstantStorageSimulation.
      if (capacity is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageFunction.Instance, Arithmetic.CreateStorage(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageSimulation(Expression.Empty));
    }

    public static global::Simulation.Qualeto.Simulation<Expression> CreateMatchChain()
    {
      // There is no operand, so the match chain is always created and wrapped as KnownValue.
      return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapMatchChainFunction.Instance, Arithmetic.CreateMatchChain());
    }

    public static global::Simulation.Qualeto.Simulation<Expression> CreateTransactCounter()
    {
      // There is no operand, so the transact counter is always created and wrapped as KnownValue.
      return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapTransactCounterFunction.Instance, Arithmetic.CreateTransactCounter());
    }

    /// <summary>
    /// The initial value must be known. Otherwise every run yields Empty.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> CreateReferenceComputation(Expression initial)
    {
      // Splits in the same way as CreateStorage, with ConstantReferenceComputationSimulation as
      // the Empty fallback.
      if (initial is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapReferenceComputationFunction.Instance, Arithmetic.CreateReferenceComputation(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantReferenceComputationSimulation(Expression.Empty));
    }

    /// <summary>
    /// From here on, each statistic comes in two forms. The *BlockExpression form is a plain
    /// expression. The *DynamicsExpression form is a per-run simulation that yields Empty in every
    /// run when its resource is missing.
    /// </summary>
    public static Expression FacilityInterruptedBlockExpression(Expression facility)
    {
      // The Block form: a plain KnownValue from Arithmetic.FacilityInterruptedBlockExpression, or
      // Empty.
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityInterruptedBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form maps the Arithmetic simulation through its own wrap instance. A missing
    /// facility gives a simulation that is Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityInterruptedDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityInterruptedFunction.Instance, Arithmetic.FacilityInterruptedDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityInterruptedSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the facility count, through Arithmetic.FacilityCountBlockExpression.
    /// </summary>
    public static Expression FacilityCountBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityCountBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the facility count. Its fallback is ConstantFacilityCountSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityCountDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityCountFunction.Instance, Arithmetic.FacilityCountDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityCountSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the count statistics.
    /// </summary>
    public static Expression FacilityCountStatsBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityCountStatsBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the count statistics, wrapped by WrapFacilityCountStatsFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityCountStatsDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityCountStatsFunction.Instance, Arithmetic.FacilityCountStatsDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityCountStatsSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the capture count.
    /// </summary>
    public static Expression FacilityCaptureCountBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityCaptureCountBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the capture count. A missing facility gives Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityCaptureCountDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityCaptureCountFunction.Instance, Arithmetic.FacilityCaptureCountDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityCaptureCountSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the utilisation count.
    /// </summary>
    public static Expression FacilityUtilisationCountBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityUtilisationCountBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the utilisation count, wrapped by WrapFacilityUtilisationCountFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityUtilisationCountDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityUtilisationCountFunction.Instance, Arithmetic.FacilityUtilisationCountDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityUtilisationCountSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the utilisation count statistics.
    /// </summary>
    public static Expression FacilityUtilisationCountStatsBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityUtilisationCountStatsBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the utilisation count statistics. Its fallback is
    /// ConstantFacilityUtilisationCountStatsSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityUtilisationCountStatsDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityUtilisationCountStatsFunction.Instance, Arithmetic.FacilityUtilisationCountStatsDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityUtilisationCountStatsSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the facility queue length.
    /// </summary>
    public static Expression FacilityQueueLengthBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityQueueLengthBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the facility queue length, wrapped by WrapFacilityQueueLengthFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityQueueLengthDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityQueueLengthFunction.Instance, Arithmetic.FacilityQueueLengthDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityQueueLengthSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the queue-length statistics.
    /// </summary>
    public static Expression FacilityQueueLengthStatsBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityQueueLengthStatsBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the queue-length statistics. A missing facility gives Empty in every
    /// run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityQueueLengthStatsDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityQueueLengthStatsFunction.Instance, Arithmetic.FacilityQueueLengthStatsDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityQueueLengthStatsSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the total wait time.
    /// </summary>
    public static Expression FacilityTotalWaitTimeBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityTotalWaitTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the total wait time. Its fallback is
    /// ConstantFacilityTotalWaitTimeSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityTotalWaitTimeDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityTotalWaitTimeFunction.Instance, Arithmetic.FacilityTotalWaitTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityTotalWaitTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the wait time.
    /// </summary>
    public static Expression FacilityWaitTimeBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityWaitTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the wait time, wrapped by WrapFacilityWaitTimeFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityWaitTimeDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityWaitTimeFunction.Instance, Arithmetic.FacilityWaitTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityWaitTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the total holding time.
    /// </summary>
    public static Expression FacilityTotalHoldingTimeBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityTotalHoldingTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the total holding time. A missing facility gives Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityTotalHoldingTimeDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityTotalHoldingTimeFunction.Instance, Arithmetic.FacilityTotalHoldingTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityTotalHoldingTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the holding time.
    /// </summary>
    public static Expression FacilityHoldingTimeBlockExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.FacilityHoldingTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the holding time, the last of the facility statistics.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> FacilityHoldingTimeDynamicsExpression(Expression facility)
    {
      if (facility is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapFacilityHoldingTimeFunction.Instance, Arithmetic.FacilityHoldingTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantFacilityHoldingTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// Capacity has only a plain form here; no Dynamics counterpart is built for it.
    /// </summary>
    public static Expression StorageCapacityExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageCapacityExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Block form of the storage content.
    /// </summary>
    public static Expression StorageContentBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageContentBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the storage content. A missing storage gives Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageContentDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageContentFunction.Instance, Arithmetic.StorageContentDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageContentSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the content statistics.
    /// </summary>
    public static Expression StorageContentStatsBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageContentStatsBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the content statistics, wrapped by WrapStorageContentStatsFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageContentStatsDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageContentStatsFunction.Instance, Arithmetic.StorageContentStatsDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageContentStatsSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the use count.
    /// </summary>
    public static Expression StorageUseCountBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageUseCountBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the use count. Its fallback is ConstantStorageUseCountSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageUseCountDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageUseCountFunction.Instance, Arithmetic.StorageUseCountDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageUseCountSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the used content.
    /// </summary>
    public static Expression StorageUsedContentBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageUsedContentBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the used content, wrapped by WrapStorageUsedContentFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageUsedContentDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageUsedContentFunction.Instance, Arithmetic.StorageUsedContentDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageUsedContentSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the content utilisation.
    /// </summary>
    public static Expression StorageContentUtilisationBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageContentUtilisationBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the content utilisation. A missing storage gives Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageContentUtilisationDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageContentUtilisationFunction.Instance, Arithmetic.StorageContentUtilisationDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageContentUtilisationSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the content utilisation statistics.
    /// </summary>
    public static Expression StorageContentUtilisationStatsBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageContentUtilisationStatsBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the content utilisation statistics. Its fallback is
    /// ConstantStorageContentUtilisationStatsSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageContentUtilisationStatsDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageContentUtilisationStatsFunction.Instance, Arithmetic.StorageContentUtilisationStatsDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageContentUtilisationStatsSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the storage queue length.
    /// </summary>
    public static Expression StorageQueueLengthBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageQueueLengthBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the storage queue length, wrapped by WrapStorageQueueLengthFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageQueueLengthDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageQueueLengthFunction.Instance, Arithmetic.StorageQueueLengthDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageQueueLengthSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the storage queue-length statistics.
    /// </summary>
    public static Expression StorageQueueLengthStatsBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageQueueLengthStatsBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the storage queue-length statistics. A missing storage gives Empty in
    /// every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageQueueLengthStatsDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageQueueLengthStatsFunction.Instance, Arithmetic.StorageQueueLengthStatsDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageQueueLengthStatsSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the storage total wait time.
    /// </summary>
    public static Expression StorageTotalWaitTimeBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageTotalWaitTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the storage total wait time. Its fallback is
    /// ConstantStorageTotalWaitTimeSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageTotalWaitTimeDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageTotalWaitTimeFunction.Instance, Arithmetic.StorageTotalWaitTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageTotalWaitTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the storage wait time.
    /// </summary>
    public static Expression StorageWaitTimeBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageWaitTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the storage wait time, wrapped by WrapStorageWaitTimeFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageWaitTimeDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageWaitTimeFunction.Instance, Arithmetic.StorageWaitTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageWaitTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the average holding time.
    /// </summary>
    public static Expression StorageAverageHoldingTimeBlockExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.StorageAverageHoldingTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the average holding time, the last of the storage statistics.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> StorageAverageHoldingTimeDynamicsExpression(Expression storage)
    {
      if (storage is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapStorageAverageHoldingTimeFunction.Instance, Arithmetic.StorageAverageHoldingTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantStorageAverageHoldingTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the queue content.
    /// </summary>
    public static Expression QueueContentBlockExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.QueueContentBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the queue content. A missing queue gives Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> QueueContentDynamicsExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapQueueContentFunction.Instance, Arithmetic.QueueContentDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantQueueContentSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the queue content statistics.
    /// </summary>
    public static Expression QueueContentStatsBlockExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.QueueContentStatsBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the queue content statistics, wrapped by WrapQueueContentStatsFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> QueueContentStatsDynamicsExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapQueueContentStatsFunction.Instance, Arithmetic.QueueContentStatsDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantQueueContentStatsSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the enqueue count.
    /// </summary>
    public static Expression QueueEnqueueCountBlockExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.QueueEnqueueCountBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the enqueue count. Its fallback is ConstantQueueEnqueueCountSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> QueueEnqueueCountDynamicsExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapQueueEnqueueCountFunction.Instance, Arithmetic.QueueEnqueueCountDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantQueueEnqueueCountSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the zero-entry enqueue count.
    /// </summary>
    public static Expression QueueZeroEntryEnqueueCountBlockExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.QueueZeroEntryEnqueueCountBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the zero-entry enqueue count, wrapped by its own Wrap* instance.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> QueueZeroEntryEnqueueCountDynamicsExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapQueueZeroEntryEnqueueCountFunction.Instance, Arithmetic.QueueZeroEntryEnqueueCountDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantQueueZeroEntryEnqueueCountSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the queue wait time.
    /// </summary>
    public static Expression QueueWaitTimeBlockExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.QueueWaitTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the queue wait time. A missing queue gives Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> QueueWaitTimeDynamicsExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapQueueWaitTimeFunction.Instance, Arithmetic.QueueWaitTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantQueueWaitTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the non-zero-entry wait time.
    /// </summary>
    public static Expression QueueNonZeroEntryWaitTimeBlockExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.QueueNonZeroEntryWaitTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the non-zero-entry wait time, the last of the queue statistics.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> QueueNonZeroEntryWaitTimeDynamicsExpression(Expression queue)
    {
      if (queue is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapQueueNonZeroEntryWaitTimeFunction.Instance, Arithmetic.QueueNonZeroEntryWaitTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantQueueNonZeroEntryWaitTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the link-chain queue length.
    /// </summary>
    public static Expression LinkChainQueueLengthBlockExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.LinkChainQueueLengthBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the link-chain queue length, wrapped by
    /// WrapLinkChainQueueLengthFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> LinkChainQueueLengthDynamicsExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainQueueLengthFunction.Instance, Arithmetic.LinkChainQueueLengthDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantLinkChainQueueLengthSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the link-chain queue-length statistics.
    /// </summary>
    public static Expression LinkChainQueueLengthStatsBlockExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.LinkChainQueueLengthStatsBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the link-chain queue-length statistics. A missing chain gives Empty in
    /// every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> LinkChainQueueLengthStatsDynamicsExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainQueueLengthStatsFunction.Instance, Arithmetic.LinkChainQueueLengthStatsDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantLinkChainQueueLengthStatsSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the link-chain total wait time.
    /// </summary>
    public static Expression LinkChainTotalWaitTimeBlockExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.LinkChainTotalWaitTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the link-chain total wait time. Its fallback is
    /// ConstantLinkChainTotalWaitTimeSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> LinkChainTotalWaitTimeDynamicsExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainTotalWaitTimeFunction.Instance, Arithmetic.LinkChainTotalWaitTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantLinkChainTotalWaitTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the link-chain wait time.
    /// </summary>
    public static Expression LinkChainWaitTimeBlockExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.LinkChainWaitTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the link-chain wait time, wrapped by WrapLinkChainWaitTimeFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> LinkChainWaitTimeDynamicsExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainWaitTimeFunction.Instance, Arithmetic.LinkChainWaitTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantLinkChainWaitTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the average residence time.
    /// </summary>
    public static Expression LinkChainAverageResidenceTimeBlockExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.LinkChainAverageResidenceTimeBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the average residence time. A missing chain gives Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> LinkChainAverageResidenceTimeDynamicsExpression(Expression chain)
    {
      if (chain is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapLinkChainAverageResidenceTimeFunction.Instance, Arithmetic.LinkChainAverageResidenceTimeDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantLinkChainAverageResidenceTimeSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the counter's total count.
    /// </summary>
    public static Expression TransactCounterTotalCountBlockExpression(Expression counter)
    {
      if (counter is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TransactCounterTotalCountBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the total count. Its fallback is
    /// ConstantTransactCounterTotalCountSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> TransactCounterTotalCountDynamicsExpression(Expression counter)
    {
      if (counter is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapTransactCounterTotalCountFunction.Instance, Arithmetic.TransactCounterTotalCountDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantTransactCounterTotalCountSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the counter's count.
    /// </summary>
    public static Expression TransactCounterCountBlockExpression(Expression counter)
    {
      if (counter is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TransactCounterCountBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the count, wrapped by WrapTransactCounterCountFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> TransactCounterCountDynamicsExpression(Expression counter)
    {
      if (counter is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapTransactCounterCountFunction.Instance, Arithmetic.TransactCounterCountDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantTransactCounterCountSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form of the counter's rate.
    /// </summary>
    public static Expression TransactCounterRateBlockExpression(Expression counter)
    {
      if (counter is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.TransactCounterRateBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the rate. A missing counter gives Empty in every run.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> TransactCounterRateDynamicsExpression(Expression counter)
    {
      if (counter is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapTransactCounterRateFunction.Instance, Arithmetic.TransactCounterRateDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantTransactCounterRateSimulation(Expression.Empty));
    }

    /// <summary>
    /// The initial value has only a plain form; there is no Dynamics counterpart.
    /// </summary>
    public static Expression ReferenceComputationInitialValue(Expression reference)
    {
      if (reference is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ReferenceComputationInitialValue(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Block form of the current value.
    /// </summary>
    public static Expression ReferenceComputationValueBlockExpression(Expression reference)
    {
      if (reference is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ReferenceComputationValueBlockExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the current value, wrapped by WrapReferenceComputationValueFunction.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> ReferenceComputationValueDynamicsExpression(Expression reference)
    {
      if (reference is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapReferenceComputationValueFunction.Instance, Arithmetic.ReferenceComputationValueDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantReferenceComputationValueSimulation(Expression.Empty));
    }

    /// <summary>
    /// The Block form calls Arithmetic.ReferenceComputationChangedExpression, whose name lacks the
    /// Block part that the other Block forms carry.
    /// </summary>
    public static Expression ReferenceComputationChangedBlockExpression(Expression reference)
    {
      if (reference is Expression.KnownValue known)
        return Expression.NewKnownValue(Arithmetic.ReferenceComputationChangedExpression(known.Value));
      else
        return Expression.Empty;
    }

    /// <summary>
    /// The Dynamics form of the changed value. Its fallback is
    /// ConstantReferenceComputationChangedSimulation.
    /// </summary>
    public static global::Simulation.Qualeto.Simulation<Expression> ReferenceComputationChangedDynamicsExpression(Expression reference)
    {
      if (reference is Expression.KnownValue known)
        return global::Simulation.Qualeto.SimulationModule.Map<NumericValue, Expression>(WrapReferenceComputationChangedFunction.Instance, Arithmetic.ReferenceComputationChangedDynamicsExpression(known.Value));
      else
        return new global::Simulation.Qualeto.Simulation<Expression>(new ConstantReferenceComputationChangedSimulation(Expression.Empty));
    }

    /// <summary>
    /// A missing value still gives a result source under the same name and id, built as an empty
    /// source, so result listings keep the entry.
    /// </summary>
    public static global::Simulation.Qualeto.Results.ResultSource ResultSource(string name, Expression value, global::Simulation.Qualeto.Results.ResultId id)
    {
      // Example: ResultSource("x", Expression.Empty, id) still returns a source named x with that
      // id, built by ResultSourceModule.Empty rather than Arithmetic.CreateResultSource.
      if (value is Expression.KnownValue known)
        return Arithmetic.CreateResultSource(name, known.Value, id);
      else
        return global::Simulation.Qualeto.Results.ResultSourceModule.Empty(name, id);
    }

    /// <summary>
    /// Checks items from index up to count. It returns true when there is nothing to check, so an
    /// empty range counts as all known. The AllAreSomeFor* helpers below apply the same rule.
    /// </summary>
    internal static bool AllAreSome(Expression[] items, int count, int index)
    {
      // index doubles as the loop variable, so the scan starts wherever the caller points it.
      // Every caller in this class passes the array length and 0. Example: [Known, Known, Empty]
      // with count 3 passes positions 0 and 1 and returns false at 2.
      for (; index < count; index = index + 1)
      {
        // This is a pure type test: Empty, IndexValue and a null element all fail it. count must
        // not exceed items.Length, because nothing here guards the index.
        if (!(items[index] is Expression.KnownValue))
          return false;
      }
      // Reached when the scan rejects nothing, including when index already equals count at the
      // start.
      return true;
    }

    /// <summary>
    /// The same loop as AllAreSome. Nth calls this helper for its indices.
    /// </summary>
    internal static bool AllAreSomeForApply(Expression[] items, int count, int index)
    {
      for (; index < count; index = index + 1)
      {
        if (!(items[index] is Expression.KnownValue))
          return false;
      }
      return true;
    }

    /// <summary>
    /// The same loop. Apply, not Mean, calls this helper for its arguments; Mean calls
    /// AllAreSomeForMeanArray.
    /// </summary>
    internal static bool AllAreSomeForMean(Expression[] items, int count, int index)
    {
      for (; index < count; index = index + 1)
      {
        if (!(items[index] is Expression.KnownValue))
          return false;
      }
      return true;
    }

    /// <summary>
    /// The same loop, called by Min.
    /// </summary>
    internal static bool AllAreSomeForMin(Expression[] items, int count, int index)
    {
      for (; index < count; index = index + 1)
      {
        if (!(items[index] is Expression.KnownValue))
          return false;
      }
      return true;
    }

    /// <summary>
    /// The same loop, called by Max.
    /// </summary>
    internal static bool AllAreSomeForMax(Expression[] items, int count, int index)
    {
      for (; index < count; index = index + 1)
      {
        if (!(items[index] is Expression.KnownValue))
          return false;
      }
      return true;
    }

    /// <summary>
    /// The same loop, called by Sum.
    /// </summary>
    internal static bool AllAreSomeForSum(Expression[] items, int count, int index)
    {
      for (; index < count; index = index + 1)
      {
        if (!(items[index] is Expression.KnownValue))
          return false;
      }
      return true;
    }

    /// <summary>
    /// The same loop, called by Product.
    /// </summary>
    internal static bool AllAreSomeForProd(Expression[] items, int count, int index)
    {
      for (; index < count; index = index + 1)
      {
        if (!(items[index] is Expression.KnownValue))
          return false;
      }
      return true;
    }

    /// <summary>
    /// The same loop, called by Mean.
    /// </summary>
    internal static bool AllAreSomeForMeanArray(Expression[] items, int count, int index)
    {
      for (; index < count; index = index + 1)
      {
        if (!(items[index] is Expression.KnownValue))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Reads Empty as float 0.0, so conditional branches never propagate Empty.
    /// </summary>
    internal sealed class IdentityFunction : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      /// <summary>
      /// Returns the payload of a KnownValue unchanged. Anything else, IndexValue included, becomes
      /// a new float 0.0 cell.
      /// </summary>
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(Cell<double>.Create(Boxed<double>.Create(0.0)));
      }

      /// <summary>
      /// The class has no fields, so one shared instance serves every IfThenElse call.
      /// </summary>
      internal static readonly IdentityFunction Instance = new IdentityFunction();
    }

    /// <summary>
    /// Turns a computed value back into a KnownValue. The Wrap* classes below do the same.
    /// </summary>
    internal sealed class WrapFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      /// <summary>
      /// Never produces Empty: every NumericValue it receives becomes a KnownValue.
      /// </summary>
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      /// <summary>
      /// IfThenElse reuses this one instance, and it holds no state.
      /// </summary>
      internal static readonly WrapFunction Instance = new WrapFunction();
    }

    /// <summary>
    /// Ignores the run and returns the stored value, so every run gets the same result.
    /// </summary>
    internal sealed class ConstantSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      /// <summary>
      /// This field is public and writable. Invoke returns whatever it holds at the time of the
      /// call.
      /// </summary>
      public Expression Value;

      /// <summary>
      /// Stores value once. IfThenElse passes Expression.Empty here.
      /// </summary>
      internal ConstantSimulation(Expression value)
      {
        this.Value = value;
      }

      /// <summary>
      /// The run argument is ignored, so every run receives the same Value.
      /// </summary>
      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Gives an Empty derivative as 0.0 for Integ.
    /// </summary>
    internal sealed class ExtractFloatOrZero : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      /// <summary>
      /// The same logic as IdentityFunction, used only by Integ for its derivative.
      /// </summary>
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(Cell<double>.Create(Boxed<double>.Create(0.0)));
      }

      /// <summary>
      /// The single shared instance used by Integ.
      /// </summary>
      internal static readonly ExtractFloatOrZero Instance = new ExtractFloatOrZero();
    }

    /// <summary>
    /// Gives an Empty input or lag time as 0.0 for SmoothN.
    /// </summary>
    internal sealed class ExtractFloatOrZeroSmooth : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      /// <summary>
      /// The same logic again. SmoothN applies it to both the input and the lag time.
      /// </summary>
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(Cell<double>.Create(Boxed<double>.Create(0.0)));
      }

      internal static readonly ExtractFloatOrZeroSmooth Instance = new ExtractFloatOrZeroSmooth();
    }

    /// <summary>
    /// Gives an Empty input as 0.0 for DelayN.
    /// </summary>
    internal sealed class ExtractFloatOrZeroDelay : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      /// <summary>
      /// The same logic. DelayN applies it to the input only.
      /// </summary>
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(Cell<double>.Create(Boxed<double>.Create(0.0)));
      }

      internal static readonly ExtractFloatOrZeroDelay Instance = new ExtractFloatOrZeroDelay();
    }

    /// <summary>
    /// Substitutes a Terminate block for a missing block. The branch functions below use the same
    /// fallback.
    /// </summary>
    internal sealed class TerminateFunction : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      public override NumericValue Invoke(Expression expression)
      {
        // Passes a known block through. Anything else, IndexValue included, becomes a new
        // Terminate block built in the same way as TerminateBlock().
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(ProcessRef.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Terminate<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>())));
      }

      /// <summary>
      /// The single shared instance used by TransferBlock.
      /// </summary>
      internal static readonly TerminateFunction Instance = new TerminateFunction();
    }

    /// <summary>
    /// The same fallback as TerminateFunction, used by SelectBlock for both branches.
    /// </summary>
    internal sealed class SelectBranchFunction : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(ProcessRef.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Terminate<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>())));
      }

      internal static readonly SelectBranchFunction Instance = new SelectBranchFunction();
    }

    /// <summary>
    /// Identical to WrapFunction and used by SelectBlock to tag the selected block as KnownValue.
    /// </summary>
    internal sealed class WrapValueFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapValueFunction Instance = new WrapValueFunction();
    }

    /// <summary>
    /// Same behaviour as ConstantSimulation. SelectBlock uses it when the condition is not known.
    /// </summary>
    internal sealed class ConstantSimulationIo : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      /// <summary>
      /// A public mutable field that Invoke reads on each call.
      /// </summary>
      public Expression Value;

      internal ConstantSimulationIo(Expression value)
      {
        this.Value = value;
      }

      /// <summary>
      /// Ignores the run, so every run of an unknown select sees Empty.
      /// </summary>
      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// The Terminate fallback for SplitBlock's target.
    /// </summary>
    internal sealed class SplitBranchFunction : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(ProcessRef.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Terminate<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>())));
      }

      internal static readonly SplitBranchFunction Instance = new SplitBranchFunction();
    }

    /// <summary>
    /// The Terminate fallback for UnlinkBlock's target.
    /// </summary>
    internal sealed class UnlinkBranchFunction : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(ProcessRef.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Terminate<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>())));
      }

      internal static readonly UnlinkBranchFunction Instance = new UnlinkBranchFunction();
    }

    /// <summary>
    /// The Terminate fallback for UnlinkBlockByPredicate's target.
    /// </summary>
    internal sealed class UnlinkByPredicateBranchFunction : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(ProcessRef.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Terminate<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>())));
      }

      internal static readonly UnlinkByPredicateBranchFunction Instance = new UnlinkByPredicateBranchFunction();
    }

    /// <summary>
    /// The Terminate fallback for UnlinkBlockN's target.
    /// </summary>
    internal sealed class UnlinkNBranchFunction : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(ProcessRef.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Terminate<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>())));
      }

      internal static readonly UnlinkNBranchFunction Instance = new UnlinkNBranchFunction();
    }

    /// <summary>
    /// The Terminate fallback for TimeoutBlock's timeout branch.
    /// </summary>
    internal sealed class TimeoutBranchFunction : global::Microsoft.FSharp.Core.FSharpFunc<Expression, NumericValue>
    {
      public override NumericValue Invoke(Expression expression)
      {
        if (expression is Expression.KnownValue known)
          return known.Value;
        else
          return NumericValue.Wrap(ProcessRef.Create(Boxed<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>>.Create(global::Simulation.Qualeto.Blocks.BlockModule.Terminate<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>())));
      }

      internal static readonly TimeoutBranchFunction Instance = new TimeoutBranchFunction();
    }

    /// <summary>
    /// Used by CreateQueue to tag each created queue as KnownValue. Like the other Wrap* classes,
    /// it has no fields.
    /// </summary>
    internal sealed class WrapQueueFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapQueueFunction Instance = new WrapQueueFunction();
    }

    /// <summary>
    /// Used by CreateFacility.
    /// </summary>
    internal sealed class WrapFacilityFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityFunction Instance = new WrapFacilityFunction();
    }

    /// <summary>
    /// Used by CreateLinkChainFifo.
    /// </summary>
    internal sealed class WrapLinkChainFifoFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainFifoFunction Instance = new WrapLinkChainFifoFunction();
    }

    /// <summary>
    /// Used by CreateLinkChainLifo.
    /// </summary>
    internal sealed class WrapLinkChainLifoFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainLifoFunction Instance = new WrapLinkChainLifoFunction();
    }

    /// <summary>
    /// Used by CreateLinkChainSiro.
    /// </summary>
    internal sealed class WrapLinkChainSiroFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainSiroFunction Instance = new WrapLinkChainSiroFunction();
    }

    /// <summary>
    /// Used by CreateLinkChainByPriorities.
    /// </summary>
    internal sealed class WrapLinkChainByPrioritiesFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainByPrioritiesFunction Instance = new WrapLinkChainByPrioritiesFunction();
    }

    /// <summary>
    /// Used by CreateStorage when the capacity is known.
    /// </summary>
    internal sealed class WrapStorageFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageFunction Instance = new WrapStorageFunction();
    }

    /// <summary>
    /// Holds a fixed Empty for a storage that could not be created. The Constant* classes below
    /// follow the same pattern for their statistics.
    /// </summary>
    internal sealed class ConstantStorageSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      /// <summary>
      /// Public and writable. CreateStorage sets it to Expression.Empty.
      /// </summary>
      public Expression Value;

      internal ConstantStorageSimulation(Expression value)
      {
        this.Value = value;
      }

      /// <summary>
      /// Ignores the run, so every run of a storage without capacity sees the same Value.
      /// </summary>
      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by CreateMatchChain.
    /// </summary>
    internal sealed class WrapMatchChainFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapMatchChainFunction Instance = new WrapMatchChainFunction();
    }

    /// <summary>
    /// Used by CreateTransactCounter.
    /// </summary>
    internal sealed class WrapTransactCounterFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapTransactCounterFunction Instance = new WrapTransactCounterFunction();
    }

    /// <summary>
    /// Used by CreateReferenceComputation when the initial value is known.
    /// </summary>
    internal sealed class WrapReferenceComputationFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapReferenceComputationFunction Instance = new WrapReferenceComputationFunction();
    }

    /// <summary>
    /// The Empty fallback of CreateReferenceComputation. Invoke ignores the run.
    /// </summary>
    internal sealed class ConstantReferenceComputationSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantReferenceComputationSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Wraps the interrupted-facility values for FacilityInterruptedDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityInterruptedFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityInterruptedFunction Instance = new WrapFacilityInterruptedFunction();
    }

    /// <summary>
    /// The fallback of FacilityInterruptedDynamicsExpression when the facility is not known.
    /// </summary>
    internal sealed class ConstantFacilityInterruptedSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityInterruptedSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityCountDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityCountFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityCountFunction Instance = new WrapFacilityCountFunction();
    }

    /// <summary>
    /// The fallback of FacilityCountDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityCountSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityCountStatsDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityCountStatsFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityCountStatsFunction Instance = new WrapFacilityCountStatsFunction();
    }

    /// <summary>
    /// The fallback of FacilityCountStatsDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityCountStatsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityCountStatsSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityCaptureCountDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityCaptureCountFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityCaptureCountFunction Instance = new WrapFacilityCaptureCountFunction();
    }

    /// <summary>
    /// The fallback of FacilityCaptureCountDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityCaptureCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityCaptureCountSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityUtilisationCountDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityUtilisationCountFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityUtilisationCountFunction Instance = new WrapFacilityUtilisationCountFunction();
    }

    /// <summary>
    /// The fallback of FacilityUtilisationCountDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityUtilisationCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityUtilisationCountSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityUtilisationCountStatsDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityUtilisationCountStatsFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityUtilisationCountStatsFunction Instance = new WrapFacilityUtilisationCountStatsFunction();
    }

    /// <summary>
    /// The fallback of FacilityUtilisationCountStatsDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityUtilisationCountStatsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityUtilisationCountStatsSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityQueueLengthDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityQueueLengthFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityQueueLengthFunction Instance = new WrapFacilityQueueLengthFunction();
    }

    /// <summary>
    /// The fallback of FacilityQueueLengthDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityQueueLengthSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityQueueLengthSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityQueueLengthStatsDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityQueueLengthStatsFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityQueueLengthStatsFunction Instance = new WrapFacilityQueueLengthStatsFunction();
    }

    /// <summary>
    /// The fallback of FacilityQueueLengthStatsDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityQueueLengthStatsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityQueueLengthStatsSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityTotalWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityTotalWaitTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityTotalWaitTimeFunction Instance = new WrapFacilityTotalWaitTimeFunction();
    }

    /// <summary>
    /// The fallback of FacilityTotalWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityTotalWaitTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityTotalWaitTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityWaitTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityWaitTimeFunction Instance = new WrapFacilityWaitTimeFunction();
    }

    /// <summary>
    /// The fallback of FacilityWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityWaitTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityWaitTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityTotalHoldingTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityTotalHoldingTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityTotalHoldingTimeFunction Instance = new WrapFacilityTotalHoldingTimeFunction();
    }

    /// <summary>
    /// The fallback of FacilityTotalHoldingTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityTotalHoldingTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityTotalHoldingTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by FacilityHoldingTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapFacilityHoldingTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapFacilityHoldingTimeFunction Instance = new WrapFacilityHoldingTimeFunction();
    }

    /// <summary>
    /// The fallback of FacilityHoldingTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantFacilityHoldingTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantFacilityHoldingTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageContentDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageContentFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageContentFunction Instance = new WrapStorageContentFunction();
    }

    /// <summary>
    /// The fallback of StorageContentDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageContentSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageContentSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageContentStatsDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageContentStatsFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageContentStatsFunction Instance = new WrapStorageContentStatsFunction();
    }

    /// <summary>
    /// The fallback of StorageContentStatsDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageContentStatsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageContentStatsSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageUseCountDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageUseCountFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageUseCountFunction Instance = new WrapStorageUseCountFunction();
    }

    /// <summary>
    /// The fallback of StorageUseCountDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageUseCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageUseCountSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageUsedContentDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageUsedContentFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageUsedContentFunction Instance = new WrapStorageUsedContentFunction();
    }

    /// <summary>
    /// The fallback of StorageUsedContentDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageUsedContentSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageUsedContentSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageContentUtilisationDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageContentUtilisationFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageContentUtilisationFunction Instance = new WrapStorageContentUtilisationFunction();
    }

    /// <summary>
    /// The fallback of StorageContentUtilisationDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageContentUtilisationSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageContentUtilisationSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageContentUtilisationStatsDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageContentUtilisationStatsFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageContentUtilisationStatsFunction Instance = new WrapStorageContentUtilisationStatsFunction();
    }

    /// <summary>
    /// The fallback of StorageContentUtilisationStatsDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageContentUtilisationStatsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageContentUtilisationStatsSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageQueueLengthDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageQueueLengthFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageQueueLengthFunction Instance = new WrapStorageQueueLengthFunction();
    }

    /// <summary>
    /// The fallback of StorageQueueLengthDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageQueueLengthSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageQueueLengthSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageQueueLengthStatsDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageQueueLengthStatsFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageQueueLengthStatsFunction Instance = new WrapStorageQueueLengthStatsFunction();
    }

    /// <summary>
    /// The fallback of StorageQueueLengthStatsDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageQueueLengthStatsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageQueueLengthStatsSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageTotalWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageTotalWaitTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageTotalWaitTimeFunction Instance = new WrapStorageTotalWaitTimeFunction();
    }

    /// <summary>
    /// The fallback of StorageTotalWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageTotalWaitTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageTotalWaitTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageWaitTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageWaitTimeFunction Instance = new WrapStorageWaitTimeFunction();
    }

    /// <summary>
    /// The fallback of StorageWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageWaitTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageWaitTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by StorageAverageHoldingTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapStorageAverageHoldingTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapStorageAverageHoldingTimeFunction Instance = new WrapStorageAverageHoldingTimeFunction();
    }

    /// <summary>
    /// The fallback of StorageAverageHoldingTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantStorageAverageHoldingTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantStorageAverageHoldingTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by QueueContentDynamicsExpression.
    /// </summary>
    internal sealed class WrapQueueContentFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapQueueContentFunction Instance = new WrapQueueContentFunction();
    }

    /// <summary>
    /// The fallback of QueueContentDynamicsExpression.
    /// </summary>
    internal sealed class ConstantQueueContentSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantQueueContentSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by QueueContentStatsDynamicsExpression.
    /// </summary>
    internal sealed class WrapQueueContentStatsFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapQueueContentStatsFunction Instance = new WrapQueueContentStatsFunction();
    }

    /// <summary>
    /// The fallback of QueueContentStatsDynamicsExpression.
    /// </summary>
    internal sealed class ConstantQueueContentStatsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantQueueContentStatsSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by QueueEnqueueCountDynamicsExpression.
    /// </summary>
    internal sealed class WrapQueueEnqueueCountFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapQueueEnqueueCountFunction Instance = new WrapQueueEnqueueCountFunction();
    }

    /// <summary>
    /// The fallback of QueueEnqueueCountDynamicsExpression.
    /// </summary>
    internal sealed class ConstantQueueEnqueueCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantQueueEnqueueCountSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by QueueZeroEntryEnqueueCountDynamicsExpression.
    /// </summary>
    internal sealed class WrapQueueZeroEntryEnqueueCountFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapQueueZeroEntryEnqueueCountFunction Instance = new WrapQueueZeroEntryEnqueueCountFunction();
    }

    /// <summary>
    /// The fallback of QueueZeroEntryEnqueueCountDynamicsExpression.
    /// </summary>
    internal sealed class ConstantQueueZeroEntryEnqueueCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantQueueZeroEntryEnqueueCountSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by QueueWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapQueueWaitTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapQueueWaitTimeFunction Instance = new WrapQueueWaitTimeFunction();
    }

    /// <summary>
    /// The fallback of QueueWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantQueueWaitTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantQueueWaitTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by QueueNonZeroEntryWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapQueueNonZeroEntryWaitTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapQueueNonZeroEntryWaitTimeFunction Instance = new WrapQueueNonZeroEntryWaitTimeFunction();
    }

    /// <summary>
    /// The fallback of QueueNonZeroEntryWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantQueueNonZeroEntryWaitTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantQueueNonZeroEntryWaitTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by LinkChainQueueLengthDynamicsExpression.
    /// </summary>
    internal sealed class WrapLinkChainQueueLengthFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainQueueLengthFunction Instance = new WrapLinkChainQueueLengthFunction();
    }

    /// <summary>
    /// The fallback of LinkChainQueueLengthDynamicsExpression.
    /// </summary>
    internal sealed class ConstantLinkChainQueueLengthSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantLinkChainQueueLengthSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by LinkChainQueueLengthStatsDynamicsExpression.
    /// </summary>
    internal sealed class WrapLinkChainQueueLengthStatsFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainQueueLengthStatsFunction Instance = new WrapLinkChainQueueLengthStatsFunction();
    }

    /// <summary>
    /// The fallback of LinkChainQueueLengthStatsDynamicsExpression.
    /// </summary>
    internal sealed class ConstantLinkChainQueueLengthStatsSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantLinkChainQueueLengthStatsSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by LinkChainTotalWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapLinkChainTotalWaitTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainTotalWaitTimeFunction Instance = new WrapLinkChainTotalWaitTimeFunction();
    }

    /// <summary>
    /// The fallback of LinkChainTotalWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantLinkChainTotalWaitTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantLinkChainTotalWaitTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by LinkChainWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapLinkChainWaitTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainWaitTimeFunction Instance = new WrapLinkChainWaitTimeFunction();
    }

    /// <summary>
    /// The fallback of LinkChainWaitTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantLinkChainWaitTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantLinkChainWaitTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by LinkChainAverageResidenceTimeDynamicsExpression.
    /// </summary>
    internal sealed class WrapLinkChainAverageResidenceTimeFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapLinkChainAverageResidenceTimeFunction Instance = new WrapLinkChainAverageResidenceTimeFunction();
    }

    /// <summary>
    /// The fallback of LinkChainAverageResidenceTimeDynamicsExpression.
    /// </summary>
    internal sealed class ConstantLinkChainAverageResidenceTimeSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantLinkChainAverageResidenceTimeSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by TransactCounterTotalCountDynamicsExpression.
    /// </summary>
    internal sealed class WrapTransactCounterTotalCountFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapTransactCounterTotalCountFunction Instance = new WrapTransactCounterTotalCountFunction();
    }

    /// <summary>
    /// The fallback of TransactCounterTotalCountDynamicsExpression.
    /// </summary>
    internal sealed class ConstantTransactCounterTotalCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantTransactCounterTotalCountSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by TransactCounterCountDynamicsExpression.
    /// </summary>
    internal sealed class WrapTransactCounterCountFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapTransactCounterCountFunction Instance = new WrapTransactCounterCountFunction();
    }

    /// <summary>
    /// The fallback of TransactCounterCountDynamicsExpression.
    /// </summary>
    internal sealed class ConstantTransactCounterCountSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantTransactCounterCountSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by TransactCounterRateDynamicsExpression.
    /// </summary>
    internal sealed class WrapTransactCounterRateFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapTransactCounterRateFunction Instance = new WrapTransactCounterRateFunction();
    }

    /// <summary>
    /// The fallback of TransactCounterRateDynamicsExpression.
    /// </summary>
    internal sealed class ConstantTransactCounterRateSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantTransactCounterRateSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by ReferenceComputationValueDynamicsExpression.
    /// </summary>
    internal sealed class WrapReferenceComputationValueFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapReferenceComputationValueFunction Instance = new WrapReferenceComputationValueFunction();
    }

    /// <summary>
    /// The fallback of ReferenceComputationValueDynamicsExpression.
    /// </summary>
    internal sealed class ConstantReferenceComputationValueSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantReferenceComputationValueSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Used by ReferenceComputationChangedDynamicsExpression.
    /// </summary>
    internal sealed class WrapReferenceComputationChangedFunction : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, Expression>
    {
      public override Expression Invoke(NumericValue value)
      {
        return Expression.NewKnownValue(value);
      }

      internal static readonly WrapReferenceComputationChangedFunction Instance = new WrapReferenceComputationChangedFunction();
    }

    /// <summary>
    /// The fallback of ReferenceComputationChangedDynamicsExpression, the last of the Constant*
    /// classes. Its Invoke, like theirs, ignores the run.
    /// </summary>
    internal sealed class ConstantReferenceComputationChangedSimulation : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, Expression>
    {
      public Expression Value;

      internal ConstantReferenceComputationChangedSimulation(Expression value)
      {
        this.Value = value;
      }

      public override Expression Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Value;
      }
    }
  }
}
