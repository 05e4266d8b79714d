namespace Generation;

/// <summary>
/// Represents a computation converting queue enqueue count statistics into a value of the 'Value' type.
/// </summary>
public class QueueEnqueueCountFunction : global::Functions.Function
{
    /// <summary>
    /// This counter is separate from the content-stats counter, and the "(queue-enqueue-count-"
    /// prefix keeps the names apart.
    /// </summary>
    private static long counter;

    private readonly global::Values.IEvalResult queue;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="queue">Queue computation</param>
    public QueueEnqueueCountFunction (global::Values.IEvalResult queue)
    {
        this.queue = queue;
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    public override global::Values.IEvalResult Evaluate (Calc.CodeBlock unit)
    {
        System.Diagnostics.Trace.Assert (! (unit.Space ().IsTransactSpace ()) || unit.Space ().IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
        // Outside a block the count is the constant 0, not read from the queue.
        return new global::Poisson.ConstantTerm (0).Evaluate (unit);
    }

    /// <summary>
    /// Perform the computation.
    /// </summary>
    public override global::Values.IEvalResult EvaluateInBlock (Calc.CodeBlock unit)
    {
        // The space precondition is the same as in Evaluate.
        System.Diagnostics.Trace.Assert (! (unit.Space ().IsTransactSpace ()) || unit.Space ().IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
        Calc.CalcSpace space = unit.Space ();
        string prefix = "(queue-enqueue-count-";
        // Ids run 0, 1, 2, so the third call names its sub-unit "(queue-enqueue-count-2)".
        var id = counter;
        counter = id + 1L;
        var index = id ;
        var block = new Units.SubUnit (space, prefix + index.ToString () + ")").Body ().NewBlock ("(value)");
        unit.SubUnits ().Add (block);
        block.Append (global::Calc.Statements.Begin);
        block.Append (new global::Syntax.EnqueueSource (queue));
        return new global::EnqueueFunctions.BlockResult (block);
    }

    /// <summary>
    /// Return a string representation of the expression.
    /// </summary>
    public override string ToString ()
    {
        return "Queue.enqueueCount(" + queue + ")";
    }
}
