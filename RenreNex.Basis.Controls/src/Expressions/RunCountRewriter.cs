/*
 * Replaces the runCount function, on derivative or gradient, with a reference to a newly created
 * variable that holds a RunCount value under the level's context. Each call makes a new variable,
 * named from a static counter.
 */
namespace Expressions;

using System;
using CacheMetricExpressions;
using Models;
using ModelGraph;
using CodeDomAdapters;
using App.Blocks;
using App.Expressions;

/// <summary>
/// Represents the "runCount" function.
/// </summary>
public partial class RunCountRewriter : ComputationFunction
{
    /// <summary>
    /// Shared by all instances and starts at 1, so successive calls yield the names (run-count-1),
    /// (run-count-2) and so on.
    /// </summary>
    private static long runCount;
    static RunCountRewriter()
    {
        runCount = 1L;
    }

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public RunCountRewriter()
    {
    }

    /// <summary>
    /// Creates the run counter variable.
    /// </summary>
    private Expression make(DataUnit level)
    {
        ChangeArgs scopeLevel = level.GetContext();
        String variableName = "(run-count-" + (runCount++) + ")";
        DataUnit variableLevel;
        variableLevel = new TimerNode(
            scopeLevel, variableName).Value().Lookup("(value)");
        DataUnit variableLevel2 = variableLevel.GetInitUnit();
        // Adds the new variable to the level's inputs before its init unit and value are set.
        level.GetInputs().Add(variableLevel);
        variableLevel2.SetCategory(Status.Value2);
        variableLevel.SetValue(new RunCount());
        return new MapReference(variableLevel);
    }

    public override Expression Derivative(DataUnit level)
    {
        return this.make(level);
    }

    public override Expression Gradient(DataUnit level)
    {
        return this.make(level);
    }

    public override string ToString()
    {
        return "runCount";
    }
}
