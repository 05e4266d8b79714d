namespace EnqueueFunctions;

/// <summary>
/// Represents a computation returning queue enqueue count.
/// </summary>
public class EnqueueCountFunction : global::Functions.Function
{
    private readonly global::Values.IEvalResult queue;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="queue">Queue</param>
    public EnqueueCountFunction (global::Values.IEvalResult queue)
    {
        this.queue = queue;
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    public override global::Values.IEvalResult Evaluate (Calc.CodeBlock unit)
    {
        // A transact space always takes the nested series; the error is reached only for a nested
        // sub-space that is not a transact space.
        if (unit.Space ().IsTransactSpace ())
        {
            return new global::Generation.NestedEnqueueCountSeries (queue).Evaluate (unit);
        }
        else if (unit.Space ().IsNestedTransactSubSpace ())
        {
            return new global::Results.ErrorTerm ("The Queue.enqueueCount function cannot be nested within block computation");
        }
        else
        {
            // This branch runs only outside both kinds of space, which satisfies the assertion in
            // QueueEnqueueCountFunction, whose Evaluate then yields the constant 0.
            return new global::Generation.QueueEnqueueCountFunction (queue).Evaluate (unit);
        }
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    public override global::Values.IEvalResult EvaluateInBlock (Calc.CodeBlock unit)
    {
        if (unit.Space ().IsTransactSpace ())
        {
            return new global::Generation.NestedEnqueueCountSeries (queue).EvaluateInBlock (unit);
        }
        else if (unit.Space ().IsNestedTransactSubSpace ())
        {
            return new global::Results.ErrorTerm ("The Queue.enqueueCount function cannot be nested within block computation");
        }
        else 
        {
            return new global::Generation.QueueEnqueueCountFunction (queue).EvaluateInBlock (unit);
        }
    }

    /// <summary>
    /// Return a string representation of the expression.
    /// </summary>
    public override string ToString ()
    {
        return "Queue.enqueueCount(" + queue + ")";
    }
}
