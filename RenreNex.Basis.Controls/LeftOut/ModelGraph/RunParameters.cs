/*
 * Creates five built-in run-parameter units in a model's experiment space and later reads their
 * numbers back. Configure expects none of the five names to exist yet. It fetches each unit and
 * sets its category, default value expression and priority. It then attaches handlers that throw,
 * so those units reject change. The four getters look up the same names and return each unit's
 * value as a double or int, throwing InvalidUnitException when there is none. The define keeps the
 * Trace.Assert checks compiled into this file whatever the build's own symbols are.
 */
#define TRACE

namespace ModelGraph
{
    using System;
    using System.Diagnostics;
    using App.Expressions;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using ComputeNodes;
    using Core;
    using CodeGenerator = CodeDomAdapters.CodeGenerator;

    /// <summary>
    /// Holds no state: every member is static and works only through the ModelDocument passed in.
    /// </summary>
    public class RunParameters
    {
        public static void Configure(ModelDocument model)
        {
            ExperimentSpace space = model.GetExperiment().GetSpace();
            // Each assert fails if its name is already present in the space; the message text
            // shows which parameter was meant.
            Trace.Assert(!space.GetUnits().Contains(ResourceStrings.FirstString), "! space.Units.Contains (CompUnitNames.StartTime)");
            Trace.Assert(!space.GetUnits().Contains(ResourceStrings.SecondString), "! space.Units.Contains (CompUnitNames.StopTime)");
            Trace.Assert(!space.GetUnits().Contains(ResourceStrings.ThirdString), "! space.Units.Contains (CompUnitNames.Time)");
            Trace.Assert(!space.GetUnits().Contains(ResourceStrings.FourthString), "! space.Units.Contains (CompUnitNames.DTime)");
            Trace.Assert(!space.GetUnits().Contains(ResourceStrings.SeventhString), "! space.Units.Contains (CompUnitNames.RunCount)");

            // The getters below use these same five keys, so a key changed here must be changed
            // there too.
            DataUnit startTime = space.GetUnits().Get(ResourceStrings.FirstString);
            DataUnit stopTime = space.GetUnits().Get(ResourceStrings.SecondString);
            DataUnit time = space.GetUnits().Get(ResourceStrings.ThirdString);
            DataUnit deltaTime = space.GetUnits().Get(ResourceStrings.FourthString);
            DataUnit runCount = space.GetUnits().Get(ResourceStrings.SeventhString);

            // Time alone gets Value4; the other four share Value1.
            startTime.SetCategory(Status.Value1);
            stopTime.SetCategory(Status.Value1);
            time.SetCategory(Status.Value4);
            deltaTime.SetCategory(Status.Value1);
            runCount.SetCategory(Status.Value1);

            // Each constant is wrapped in an IExpressionEmitter, turned into an expression,
            // materialized and cast to CodeGenerator, giving defaults of start 0, stop 10, dt 0.02
            // and run count 1; time takes a TimeNode's expression instead.
            startTime.SetValue((CodeGenerator)Expression.Materialize(new IExpressionEmitter((Expression)0d).ToExpression()));
            stopTime.SetValue((CodeGenerator)Expression.Materialize(new IExpressionEmitter((Expression)10d).ToExpression()));
            time.SetValue((CodeGenerator)Expression.Materialize(new TimeNode().ToExpression()));
            deltaTime.SetValue((CodeGenerator)Expression.Materialize(new IExpressionEmitter((Expression)0.02).ToExpression()));
            runCount.SetValue((CodeGenerator)Expression.Materialize(new IExpressionEmitter((Expression)1).ToExpression()));

            // Each priority is read, raised with the type's ++ operator and written back, so each
            // unit ends one step above the priority it had before.
            Priority priority = startTime.GetPriority();
            startTime.SetPriority(++priority);
            priority = stopTime.GetPriority();
            stopTime.SetPriority(++priority);
            priority = time.GetPriority();
            time.SetPriority(++priority);
            priority = deltaTime.GetPriority();
            deltaTime.SetPriority(++priority);
            priority = runCount.GetPriority();
            runCount.SetPriority(++priority);

            // All handlers point to OnInvalidOperation, which always throws, so any deleting,
            // renaming, editing or retyping call that reaches a handler raises
            // InvalidUnitException.
            startTime.AddDeletingHandler(new TermAction(OnInvalidOperation));
            startTime.AddRenamingHandler(new TermAction(OnInvalidOperation));
            startTime.AddEditingHandler(new TermAction(OnInvalidOperation));
            startTime.AddRetypingHandler(new TermAction(OnInvalidOperation));
            stopTime.AddDeletingHandler(new TermAction(OnInvalidOperation));
            stopTime.AddRenamingHandler(new TermAction(OnInvalidOperation));
            stopTime.AddEditingHandler(new TermAction(OnInvalidOperation));
            stopTime.AddRetypingHandler(new TermAction(OnInvalidOperation));
            time.AddDeletingHandler(new TermAction(OnInvalidOperation));
            // Only time also gets a redefining handler.
            time.AddRedefiningHandler(new TermAction(OnInvalidOperation));
            time.AddRenamingHandler(new TermAction(OnInvalidOperation));
            time.AddEditingHandler(new TermAction(OnInvalidOperation));
            time.AddRetypingHandler(new TermAction(OnInvalidOperation));
            deltaTime.AddDeletingHandler(new TermAction(OnInvalidOperation));
            deltaTime.AddRenamingHandler(new TermAction(OnInvalidOperation));
            deltaTime.AddEditingHandler(new TermAction(OnInvalidOperation));
            deltaTime.AddRetypingHandler(new TermAction(OnInvalidOperation));
            runCount.AddDeletingHandler(new TermAction(OnInvalidOperation));
            runCount.AddRenamingHandler(new TermAction(OnInvalidOperation));
            runCount.AddEditingHandler(new TermAction(OnInvalidOperation));
            runCount.AddRetypingHandler(new TermAction(OnInvalidOperation));
        }

        /// <summary>
        /// Fits the TermAction shape; sender is ignored and the offending unit goes into both the
        /// exception and its message.
        /// </summary>
        private static void OnInvalidOperation(object sender, DataUnit unit)
        {
            throw new InvalidUnitException(unit, "An invalid operation with the built-in variable " + Convert.ToString(unit) + " has been found");
        }

        /// <summary>
        /// Returns the number from GetWeightOrNull; a null result throws rather than falling back
        /// to a default.
        /// </summary>
        public static double GetStartTime(ModelDocument model)
        {
            DataUnit unit = model.GetExperiment().GetSpace().GetUnits().Get(ResourceStrings.FirstString);
            double? value = unit.GetValue().GetWeightOrNull();
            if (value.HasValue)
            {
                return value.Value;
            }
            throw new InvalidUnitException(unit, "Expected that the starttime parameter should be a number");
        }

        /// <summary>
        /// Same lookup and null check as GetStartTime, on the stop-time key.
        /// </summary>
        public static double GetStopTime(ModelDocument model)
        {
            DataUnit unit = model.GetExperiment().GetSpace().GetUnits().Get(ResourceStrings.SecondString);
            double? value = unit.GetValue().GetWeightOrNull();
            if (value.HasValue)
            {
                return value.Value;
            }
            throw new InvalidUnitException(unit, "Expected that the stoptime parameter should be a number");
        }

        /// <summary>
        /// Same pattern for the time step; Configure sets it to 0.02.
        /// </summary>
        public static double GetDeltaTime(ModelDocument model)
        {
            DataUnit unit = model.GetExperiment().GetSpace().GetUnits().Get(ResourceStrings.FourthString);
            double? value = unit.GetValue().GetWeightOrNull();
            if (value.HasValue)
            {
                return value.Value;
            }
            throw new InvalidUnitException(unit, "Expected that the dt parameter should be a number");
        }

        /// <summary>
        /// Unlike the three double getters, this reads GetDepthOrNull and returns an int, throwing
        /// when that yields null.
        /// </summary>
        public static int GetRunCount(ModelDocument model)
        {
            DataUnit unit = model.GetExperiment().GetSpace().GetUnits().Get(ResourceStrings.SeventhString);
            int? value = unit.GetValue().GetDepthOrNull();
            if (value.HasValue)
            {
                return value.Value;
            }
            throw new InvalidUnitException(unit, "Expected that the runCount parameter should be an integer number");
        }
    }
}
