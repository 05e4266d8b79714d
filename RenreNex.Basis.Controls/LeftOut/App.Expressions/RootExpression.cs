namespace App.Expressions;

/// <summary>
/// Represents the 'root' operator.
/// </summary>
public class RootExpression: global::E.ExpressionBase
{
    private bool negativeRootHandling;
    /// <summary>
    /// Creates a new operator.
    /// </summary>
    public RootExpression(global::a.EvaluationContext x, global::a.EvaluationContext y) : base()
    {
        this.left = x;
        this.right = y;
        this.negativeRootHandling = false;
    }

    /// <summary>
    /// Keeps the negative-root flag settable only from inside this class; the public constructor
    /// always leaves it false.
    /// </summary>
    private RootExpression(global::a.EvaluationContext x, global::a.EvaluationContext y, bool negativeRootHandling) : base()
    {
        this.left = x;
        this.right = y;
        this.negativeRootHandling = negativeRootHandling;
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override global::b.ExpressionValue Evaluate(global::a.EvaluationContext x)
    {
        // TryEvaluate throws the same way, so it gives no non-throwing path either.
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override global::b.ExpressionValue TryEvaluate(global::a.EvaluationContext x)
    {
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override global::a.ReferenceKind ResolveReference()
    {
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Get the type of the unit value.
    /// </summary>
    public override global::a.ValueKind GetKind()
    {
        // This is the only analysis member that does not throw, so a type check on this node
        // succeeds and the failure surfaces later, at evaluation or code generation.
        return global::a.ValueKind.age;
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override global::a.ValueKind GetDefaultKind()
    {
        // Unlike GetKind, asking for the default kind fails, so callers that fall back to the
        // default kind cannot handle this node.
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override void GenerateMembers(System.CodeDom.CodeTypeMemberCollection oz, global::a.GenerationContext li)
    {
        // Every code generation step throws, so any model using this operator stops before
        // simulation code is emitted.
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override void GenerateStatements(System.CodeDom.CodeStatementCollection oz, global::a.GenerationContext li)
    {
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override void GenerateIndentedStatements(System.CodeDom.CodeStatementCollection oz, global::a.GenerationContext li, int va)
    {
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override void GenerateInitializers(System.CodeDom.CodeStatementCollection oz, global::a.GenerationContext li)
    {
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override void GenerateCleanup(System.CodeDom.CodeStatementCollection oz, global::a.GenerationContext li)
    {
        throw new System.NotSupportedException("Yet not supported the root() operator");
    }

    /// <summary>
    /// Returns a placeholder text for the operator.
    /// </summary>
    public override string ToString()
    {
        // Printing must not throw, so diagnostics and error messages that format this node still
        // work.
        return "(... root ...)";
    }

    /// <summary>
    /// Raises an exception.
    /// </summary>
    public override global::b.CompiledResult GetNativeForm()
    {
        // This is the only throw here without a message, so its text differs from the other
        // members.
        throw new System.NotSupportedException();
    }
}
