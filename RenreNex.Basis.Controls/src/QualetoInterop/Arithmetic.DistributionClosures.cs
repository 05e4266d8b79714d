/*
 * Builds the closures behind random-distribution blocks for transacts: normal, exponential, Erlang
 * and Poisson draws, plus the fields of a binomial one. Each chain has three layers. A block class
 * turns a transact into an Eventive by capturing that transact in an application closure. When
 * that Eventive runs at a Point, the application resolves its parameter functions against the
 * captured transact and evaluates them at the same Point. The distribution closure then asks
 * ParameterModule for a Parameter and reads it with the Point's Run. Nothing is cached between
 * calls, so every evaluation rebuilds the Parameter and re-evaluates its inputs.
 */
using System;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
  public static partial class Arithmetic
  {
    internal sealed partial class EventiveTransactFunction : FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>>
    {
      /// <summary>
      /// The debugger steps over this constructor because it is marked as non-user code. It only
      /// stores the two transact-to-Eventive functions, which Invoke later combines for each
      /// transact.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EventiveTransactFunction(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> first, FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> second)
      {
        this.First = first;
        this.Second = second;
      }

      public override Eventive<double> Invoke(Transact<FSharpMap<string,object>> transact)
      {
        // No evaluation happens here. The returned Eventive hands both functions and this transact
        // to TransactDoubleCompose, so neither function runs before that Eventive is itself run at
        // a Point.
        return new Eventive<double>(new TransactDoubleCompose(this.First, this.Second, transact));
      }
    }

    /// <summary>
    /// Turns a Parameter into an Eventive body by reading the Parameter with the Run of the given
    /// Point. No other part of the Point is used. The class is serializable, so its captured
    /// Parameter travels with the closure when serialized.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NormalParameterPoint : FSharpFunc<Point, double>
    {
      /// <summary>
      /// NormalDistribution supplies a new Parameter for every draw. The field is hidden from the
      /// debugger's variable view.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Parameter<double> SamplingParameter;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NormalParameterPoint(Parameter<double> parameter)
      {
        this.SamplingParameter = parameter;
      }

      public override double Invoke(Point point)
      {
        // Parameter.Invoke is itself an F# function, and applying it to the run gives the value.
        return this.SamplingParameter.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Returns the number fixed at construction, whatever Point it gets. EvaluatedEventivePoint
    /// fills it with a sample that has already been drawn, not with the mean given to
    /// NormalDistribution.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NormalMeanConstant : FSharpFunc<Point, double>
    {
      public double ConstantValue;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NormalMeanConstant(double value)
      {
        this.ConstantValue = value;
      }

      public override double Invoke(Point point)
      {
        return this.ConstantValue;
      }
    }

    /// <summary>
    /// Evaluates the inner Eventive once at the Point, then returns that number through a constant
    /// Eventive evaluated at the same Point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EvaluatedEventivePoint : FSharpFunc<Point, double>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<double> InnerEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EvaluatedEventivePoint(Eventive<double> inner)
      {
        this.InnerEventive = inner;
      }

      public override double Invoke(Point point)
      {
        // The inner Eventive wraps NormalParameterPoint, so the Parameter is actually read in this
        // call.
        double value = this.InnerEventive.Invoke.Invoke(point);
        // A constant Eventive returns the stored number for any Point. An inner result of 4.2
        // therefore comes back as 4.2.
        Eventive<double> result = new Eventive<double>(new NormalMeanConstant(value));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Holds a mean that is already a number and a deviation that is still an Eventive. Each Invoke
    /// evaluates the deviation at the Point, asks RandomNormal for a Parameter, and returns that
    /// Parameter's value for the Point's run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NormalDistribution : FSharpFunc<Point, double>
    {
      /// <summary>
      /// NormalTransactApplication sets this plain number after evaluating its mean Eventive at the
      /// same Point.
      /// </summary>
      public double Mean;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<double> DeviationEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NormalDistribution(double mean, Eventive<double> deviation)
      {
        this.Mean = mean;
        DeviationEventive = deviation;
      }

      public override double Invoke(Point point)
      {
        // The deviation is evaluated at the Point before the Parameter is built, so its current
        // value is the one used. For example, a mean of 10 and a deviation Eventive that yields 2
        // here pass (10, 2) to RandomNormal.
        double deviation = DeviationEventive.Invoke.Invoke(point);
        Eventive<double> result, sample;
        // A new Parameter is created on every Invoke and none is kept between calls.
        Parameter<double> parameter = global::Simulation.Qualeto.ParameterModule.RandomNormal(this.Mean, deviation);
        sample = new Eventive<double>(new NormalParameterPoint(parameter));
        // The sample Eventive is nested inside EvaluatedEventivePoint, so the returned number is
        // whatever the Parameter gives for point.Run.
        result = new Eventive<double>(new EvaluatedEventivePoint(sample));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Runs at a Point for one captured transact. It evaluates the mean Eventive, builds the
    /// deviation Eventive from the transact, and hands both to NormalDistribution.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NormalTransactApplication : FSharpFunc<Point, double>
    {
      /// <summary>
      /// Maps the transact to the deviation Eventive. It is called again on every Invoke, not once
      /// at construction.
      /// </summary>
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;
      /// <summary>
      /// The transact captured when the Eventive was created. Every evaluation of that Eventive
      /// reuses this same transact.
      /// </summary>
      public Transact<FSharpMap<string,object>> TransactInput;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<double> MeanEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NormalTransactApplication(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> function, Transact<FSharpMap<string,object>> transact, Eventive<double> mean)
      {
        this.TransactFunction = function;
        TransactInput = transact;
        MeanEventive = mean;
      }

      public override double Invoke(Point point)
      {
        // The mean is evaluated first. The deviation Eventive is only produced afterwards and is
        // evaluated inside NormalDistribution, at the same Point.
        double mean = MeanEventive.Invoke.Invoke(point);
        Eventive<double> result;
        Eventive<double> deviation = this.TransactFunction.Invoke(TransactInput);
        result = new Eventive<double>(new NormalDistribution(mean, deviation));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Resolves the rate Eventive from the captured transact, then samples through
    /// ExponentialDistribution at the same Point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExponentialTransactApplication : FSharpFunc<Point, double>
    {
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;
      public Transact<FSharpMap<string,object>> TransactInput;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ExponentialTransactApplication(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> function, Transact<FSharpMap<string,object>> transact)
      {
        this.TransactFunction = function;
        TransactInput = transact;
      }

      public override double Invoke(Point point)
      {
        Eventive<double> result;
        // The rate function runs on each Invoke, so a rate that depends on the transact's data is
        // read again for every draw.
        Eventive<double> rate = this.TransactFunction.Invoke(TransactInput);
        result = new Eventive<double>(new ExponentialDistribution(rate));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Entry point of the exponential chain. For a given transact it returns an Eventive that
    /// leaves all work to ExponentialTransactApplication, so the rate function is not called until
    /// that Eventive runs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExponentialBlock : FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>>
    {
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ExponentialBlock(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> function)
      {
        this.TransactFunction = function;
      }

      public override Eventive<double> Invoke(Transact<FSharpMap<string,object>> transact)
      {
        return new Eventive<double>(new ExponentialTransactApplication(this.TransactFunction, transact));
      }
    }

    /// <summary>
    /// Plays the same role as NormalParameterPoint for the exponential chain: it reads the
    /// Parameter with the Point's Run only.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExponentialParameterPoint : FSharpFunc<Point, double>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Parameter<double> ParameterSource;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ExponentialParameterPoint(Parameter<double> parameter)
      {
        this.ParameterSource = parameter;
      }

      public override double Invoke(Point point)
      {
        return this.ParameterSource.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Returns the number fixed at construction for any Point. ExponentialRateEventivePoint fills
    /// it with the drawn sample, so RateValue holds a sample, not the rate.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExponentialRateConstant : FSharpFunc<Point, double>
    {
      public double RateValue;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ExponentialRateConstant(double value)
      {
        this.RateValue = value;
      }

      public override double Invoke(Point point)
      {
        return this.RateValue;
      }
    }

    /// <summary>
    /// Evaluates the wrapped sample Eventive once at the Point and returns the number through
    /// ExponentialRateConstant.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExponentialRateEventivePoint : FSharpFunc<Point, double>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<double> RateEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ExponentialRateEventivePoint(Eventive<double> rate)
      {
        this.RateEventive = rate;
      }

      public override double Invoke(Point point)
      {
        double value = this.RateEventive.Invoke.Invoke(point);
        Eventive<double> result = new Eventive<double>(new ExponentialRateConstant(value));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Holds the rate as an Eventive and, on each Invoke, turns its current value into an
    /// exponential Parameter read for the Point's run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExponentialDistribution : FSharpFunc<Point, double>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<double> RateEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ExponentialDistribution(Eventive<double> rate)
      {
        this.RateEventive = rate;
      }

      public override double Invoke(Point point)
      {
        // The rate is evaluated at the Point on every Invoke. For example, a rate Eventive that
        // gives 0.5 here makes RandomExponential(0.5) the Parameter read below.
        double rate = this.RateEventive.Invoke.Invoke(point);
        Eventive<double> result, sample;
        Parameter<double> parameter = global::Simulation.Qualeto.ParameterModule.RandomExponential(rate);
        sample = new Eventive<double>(new ExponentialParameterPoint(parameter));
        // The sample goes through ExponentialRateEventivePoint, which evaluates it once and passes
        // the number on unchanged.
        result = new Eventive<double>(new ExponentialRateEventivePoint(sample));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// First stage of the Erlang chain at a Point. It builds the scale Eventive from the transact,
    /// then defers to ErlangEventiveApplication, which evaluates both scale and shape.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErlangTransactApplication : FSharpFunc<Point, double>
    {
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;
      /// <summary>
      /// Produces the integer shape Eventive from the same transact.
      /// </summary>
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> IntTransactFunction;
      public Transact<FSharpMap<string,object>> TransactInput;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ErlangTransactApplication(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> function, FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> intFunction, Transact<FSharpMap<string,object>> transact)
      {
        this.TransactFunction = function;
        IntTransactFunction = intFunction;
        TransactInput = transact;
      }

      public override double Invoke(Point point)
      {
        Eventive<double> result;
        // Only the scale Eventive is built here. The shape function and the transact are passed on
        // without being evaluated.
        Eventive<double> scale = this.TransactFunction.Invoke(TransactInput);
        result = new Eventive<double>(new ErlangEventiveApplication(IntTransactFunction, TransactInput, scale));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Entry point of the Erlang chain. It captures the transact in an ErlangTransactApplication,
    /// so neither function runs until the returned Eventive is evaluated.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErlangBlock : FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>>
    {
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> IntTransactFunction;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ErlangBlock(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> function, FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> intFunction)
      {
        this.TransactFunction = function;
        IntTransactFunction = intFunction;
      }

      public override Eventive<double> Invoke(Transact<FSharpMap<string,object>> transact)
      {
        return new Eventive<double>(new ErlangTransactApplication(this.TransactFunction, IntTransactFunction, transact));
      }
    }

    /// <summary>
    /// Reads the Erlang Parameter with the Point's Run only, as its normal and exponential
    /// counterparts do.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErlangParameterPoint : FSharpFunc<Point, double>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Parameter<double> ParameterSource;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ErlangParameterPoint(Parameter<double> parameter)
      {
        this.ParameterSource = parameter;
      }

      public override double Invoke(Point point)
      {
        return this.ParameterSource.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Returns the number fixed at construction for any Point. ErlangScaleEventivePoint stores the
    /// drawn Erlang sample here, so ShapeValue holds that sample.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErlangScaleConstant : FSharpFunc<Point, double>
    {
      public double ShapeValue;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ErlangScaleConstant(double value)
      {
        this.ShapeValue = value;
      }

      public override double Invoke(Point point)
      {
        return this.ShapeValue;
      }
    }

    /// <summary>
    /// Evaluates the wrapped sample Eventive once at the Point and returns the number through
    /// ErlangScaleConstant.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErlangScaleEventivePoint : FSharpFunc<Point, double>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<double> ShapeEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ErlangScaleEventivePoint(Eventive<double> eventive)
      {
        this.ShapeEventive = eventive;
      }

      public override double Invoke(Point point)
      {
        double value = this.ShapeEventive.Invoke.Invoke(point);
        Eventive<double> result = new Eventive<double>(new ErlangScaleConstant(value));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Holds an already evaluated scale and a shape Eventive. The shape is evaluated at each Invoke
    /// and passed with the scale to RandomErlang.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErlangDistribution : FSharpFunc<Point, double>
    {
      public double Scale;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<int> ShapeEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ErlangDistribution(double scale, Eventive<int> shape)
      {
        this.Scale = scale;
        ShapeEventive = shape;
      }

      public override double Invoke(Point point)
      {
        // The shape is an int read at the Point. For example, a scale of 2.0 and a shape of 3 make
        // the Parameter come from RandomErlang(2.0, 3).
        int shape = ShapeEventive.Invoke.Invoke(point);
        Eventive<double> result, sample;
        Parameter<double> parameter = global::Simulation.Qualeto.ParameterModule.RandomErlang(this.Scale, shape);
        sample = new Eventive<double>(new ErlangParameterPoint(parameter));
        result = new Eventive<double>(new ErlangScaleEventivePoint(sample));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Second Erlang stage. It evaluates the scale, then produces the shape Eventive from the
    /// captured transact and samples through ErlangDistribution.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErlangEventiveApplication : FSharpFunc<Point, double>
    {
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> IntTransactFunction;
      public Transact<FSharpMap<string,object>> TransactInput;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<double> ScaleEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ErlangEventiveApplication(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> intFunction, Transact<FSharpMap<string,object>> transact, Eventive<double> scale)
      {
        this.IntTransactFunction = intFunction;
        TransactInput = transact;
        ScaleEventive = scale;
      }

      public override double Invoke(Point point)
      {
        // The steps run in this order: the scale value, then creation of the shape Eventive, then
        // the shape value inside ErlangDistribution. All of them use the same Point.
        double scale = ScaleEventive.Invoke.Invoke(point);
        Eventive<double> result;
        Eventive<int> shape = this.IntTransactFunction.Invoke(TransactInput);
        result = new Eventive<double>(new ErlangDistribution(scale, shape));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Int-valued application closure. It resolves the double mean Eventive from the captured
    /// transact and samples through PoissonDistribution.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PoissonTransactApplication : FSharpFunc<Point, int>
    {
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;
      public Transact<FSharpMap<string,object>> TransactInput;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PoissonTransactApplication(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> function, Transact<FSharpMap<string,object>> transact)
      {
        this.TransactFunction = function;
        TransactInput = transact;
      }

      public override int Invoke(Point point)
      {
        Eventive<int> result;
        // The mean function runs again on every evaluation, so each draw sees the transact's
        // current data.
        Eventive<double> mean = this.TransactFunction.Invoke(TransactInput);
        result = new Eventive<int>(new PoissonDistribution(mean));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Entry point of the Poisson chain. Its function gives a double mean, while the Eventive it
    /// returns yields int samples.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PoissonBlock : FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>>
    {
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PoissonBlock(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> function)
      {
        this.TransactFunction = function;
      }

      public override Eventive<int> Invoke(Transact<FSharpMap<string,object>> transact)
      {
        return new Eventive<int>(new PoissonTransactApplication(this.TransactFunction, transact));
      }
    }

    /// <summary>
    /// Reads the integer Parameter with the Point's Run only.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PoissonParameterPoint : FSharpFunc<Point, int>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Parameter<int> ParameterSource;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PoissonParameterPoint(Parameter<int> parameter)
      {
        this.ParameterSource = parameter;
      }

      public override int Invoke(Point point)
      {
        return this.ParameterSource.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Returns the integer fixed at construction for any Point. PoissonMeanEventivePoint stores the
    /// drawn sample here, so MeanValue holds that sample, not the mean.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PoissonMeanConstant : FSharpFunc<Point, int>
    {
      public int MeanValue;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PoissonMeanConstant(int value)
      {
        this.MeanValue = value;
      }

      public override int Invoke(Point point)
      {
        return this.MeanValue;
      }
    }

    /// <summary>
    /// Evaluates the wrapped integer sample Eventive once and returns it through
    /// PoissonMeanConstant.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PoissonMeanEventivePoint : FSharpFunc<Point, int>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<int> MeanEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PoissonMeanEventivePoint(Eventive<int> eventive)
      {
        this.MeanEventive = eventive;
      }

      public override int Invoke(Point point)
      {
        int value = this.MeanEventive.Invoke.Invoke(point);
        Eventive<int> result = new Eventive<int>(new PoissonMeanConstant(value));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Holds the mean as a double Eventive. Each Invoke evaluates it at the Point and reads a
    /// RandomPoisson Parameter with the Point's run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PoissonDistribution : FSharpFunc<Point, int>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<double> MeanEventive;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PoissonDistribution(Eventive<double> mean)
      {
        this.MeanEventive = mean;
      }

      public override int Invoke(Point point)
      {
        // The mean stays a double even though samples are ints. For example, a mean of 3.5 gives
        // RandomPoisson(3.5), and its Parameter<int> is read below.
        double mean = this.MeanEventive.Invoke.Invoke(point);
        Eventive<int> result, sample;
        Parameter<int> parameter = global::Simulation.Qualeto.ParameterModule.RandomPoisson(mean);
        sample = new Eventive<int>(new PoissonParameterPoint(parameter));
        result = new Eventive<int>(new PoissonMeanEventivePoint(sample));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Int-valued application closure that pairs a double-valued function with an int-valued one
    /// for a single captured transact. It builds the double Eventive and hands it, together with
    /// the int function and the transact, to TransactEvaluator.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PoissonTransactSampler : FSharpFunc<Point, int>
    {
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> IntTransactFunction;
      public Transact<FSharpMap<string,object>> TransactInput;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PoissonTransactSampler(FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> function, FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> intFunction, Transact<FSharpMap<string,object>> transact) : base()
      {
        this.TransactFunction = function;
        IntTransactFunction = intFunction;
        TransactInput = transact;
      }

      public override int Invoke(Point point)
      {
        Eventive<int> result;
        // Only the double-valued function is called here. The int function and the transact reach
        // TransactEvaluator without being evaluated.
        Eventive<double> probability = this.TransactFunction.Invoke(TransactInput);
        result = new Eventive<int>(new TransactEvaluator(IntTransactFunction, TransactInput, probability));
        return result.Invoke.Invoke(point);
      }
    }

    [global::System.Serializable]
    internal sealed partial class BinomialBlock : FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>>
    {
      /// <summary>
      /// These two functions have the same shape as those PoissonTransactSampler takes: one gives a
      /// double Eventive for a transact and the other gives an int Eventive.
      /// </summary>
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<double>> TransactFunction;
      public FSharpFunc<Transact<FSharpMap<string,object>>, Eventive<int>> IntTransactFunction;
    }
  }
}
