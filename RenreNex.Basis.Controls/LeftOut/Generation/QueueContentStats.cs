namespace Generation;

/// <summary>
/// Represents a computation converting queue content statistics into a value of the 'Value' type.
/// </summary>
public class QueueContentStats : global::Functions.Function
{
    /// <summary>
    /// Shared by every instance; each block evaluation takes one value, so generated sub-units get
    /// distinct names.
    /// </summary>
    private static long counter;

    private readonly global::Values.IEvalResult queue;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="queue">Queue computation</param>
    public QueueContentStats (global::Values.IEvalResult queue)
    {
        this.queue = queue;
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    public override global::Values.IEvalResult Evaluate (Calc.CodeBlock unit)
    {
        // Precondition: a transact space is allowed only if it is also a nested transact
        // sub-space.
        System.Diagnostics.Trace.Assert (! (unit.Space ().IsTransactSpace ()) || unit.Space ().IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
        // Outside a block the result is an accumulator over a zero term and the constant 0, not a
        // value read from the queue.
        return new Accumulator (new global::Results.ZeroTerm (), new global::Poisson.ConstantTerm (0)).Evaluate (unit);
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    public override global::Values.IEvalResult EvaluateInBlock (Calc.CodeBlock unit)
    {
        System.Diagnostics.Trace.Assert (! (unit.Space ().IsTransactSpace ()) || unit.Space ().IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
        Calc.CalcSpace space = unit.Space ();
        string prefix = "(queue-content-stats-";
        // Read then advance: the first call names its sub-unit "(queue-content-stats-0)", the
        // second "(queue-content-stats-1)".
        var id = counter;
        counter = id + 1L;
        var index = id;
        var block = new Units.SubUnit (space, prefix + index.ToString () + ")").Body ().NewBlock ("(value)");
        // The block joins the enclosing unit's sub-units, and the result below wraps this same
        // block.
        unit.SubUnits ().Add (block);
        block.Append (global::Calc.Statements.Begin);
        block.Append (new global::Syntax.QueueSource (queue));
        return new global::EnqueueFunctions.BlockResult (block);
    }

    /// <summary>
    /// Return a string representation of the expression.
    /// </summary>
    public override string ToString ()
    {
        return "Queue.contentStats(" + queue + ")";
    }
}

// Represents a computation returning a queue content.
public class QueueContentFunction : global::Functions.Function
{
    private readonly global::Values.IEvalResult queue;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="queue">Queue</param>
    public QueueContentFunction (global::Values.IEvalResult queue)
    {
        this.queue = queue;
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    public override global::Values.IEvalResult Evaluate (Calc.CodeBlock unit)
    {
        // The transact check comes first, so the error is reached only for a nested sub-space that
        // is not a transact space.
        if (unit.Space ().IsTransactSpace ())
        {
            return new NestedContentSeries (queue).Evaluate (unit);
        }
        else if (unit.Space ().IsNestedTransactSubSpace ())
        {
            return new global::Results.ErrorTerm ("The Queue.content function cannot be nested within block computation");
        }
        else
        {
            return new QueueContentSeries (queue).Evaluate (unit);
        }
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    public override global::Values.IEvalResult EvaluateInBlock (Calc.CodeBlock unit)
    {
        if (unit.Space ().IsTransactSpace ())
        {
            return new NestedContentSeries (queue).EvaluateInBlock (unit);
        }
        else if (unit.Space ().IsNestedTransactSubSpace ())
        {
            return new global::Results.ErrorTerm ("The Queue.content function cannot be nested within block computation");
        }
        else 
        {
            return new QueueContentSeries (queue).EvaluateInBlock (unit);
        }
    }

    /// <summary>
    /// Return a string representation of the expression.
    /// </summary>
    public override string ToString ()
    {
        return "Queue.content(" + queue + ")";
    }
}
