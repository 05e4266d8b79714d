namespace Poisson;

/// <summary>
/// Represents a computation the call of the Poisson random function.
/// </summary>
public class PoissonFunction : Generation.SeriesFunction
{
    private readonly Values.IEvalResult lambda;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="lambda">Parameter lambda</param>
    public PoissonFunction (Values.IEvalResult lambda)
    {
        this.lambda = lambda;
    }

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="lambda">Parameter lambda</param>
    /// <param name="maxValue">Maximum value (may be null)</param>
    public PoissonFunction (Values.IEvalResult lambda, Values.IEvalResult maxValue) : base (maxValue)
    {
        this.lambda = lambda;
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    /// <param name="unit">Monadic unit</param>
    /// <returns>Result data</returns>
    public override Values.IEvalResult Evaluate (Calc.CodeBlock unit)
    {
        // A transact space gets the nested Poisson series, a nested transact sub-space gets an
        // error term, and any other space gets the base series. The transact check comes first, so
        // a space that is both never gets the error.
        if (unit.Space ().IsTransactSpace ())
        {
            return new NestedPoissonSeries (lambda).Evaluate (unit);
        }
        else if (unit.Space ().IsNestedTransactSubSpace ())
        {
            return new Results.ErrorTerm ("The poisson function can be used only on the top level of block computations");
        }
        else
        {
            return base.Evaluate (unit);
        }
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    /// <param name="unit">Monadic unit</param>
    /// <returns>Result data</returns>
    public override Values.IEvalResult EvaluateInBlock (Calc.CodeBlock unit)
    {
        // The dispatch is the same as in Evaluate, applied to evaluation inside a block.
        if (unit.Space ().IsTransactSpace ())
        {
            return new NestedPoissonSeries (lambda).EvaluateInBlock (unit);
        }
        else if (unit.Space ().IsNestedTransactSubSpace ())
        {
            return new Results.ErrorTerm ("The poisson function can be used only on the top level of block computations");
        }
        else
        {
            return base.EvaluateInBlock (unit);
        }
    }

    /// <summary>
    /// Create the operation generating Poisson random values.
    /// </summary>
    protected override Values.Expression CreateOperation ()
    {
        // A null maxValue selects the one-argument operation, so no absent bound is passed on.
        if (maxValue == null)
        {
            return new Operations.PoissonOperation (lambda);
        }
        else
        {
            return new Operations.PoissonOperation (lambda, maxValue);
        }
    }

    /// <summary>
    /// Return a text representation of the expression.
    /// </summary>
    public override string ToString ()
    {
        // Arguments print in call order, e.g. lambda 3 and maxValue 10 give "poisson (3, 10)".
        if (maxValue == null)
        {
            return "poisson (" + lambda + ")";
        }
        else
        {
            return "poisson (" + lambda + ", " + maxValue + ")";
        }
    }
}
