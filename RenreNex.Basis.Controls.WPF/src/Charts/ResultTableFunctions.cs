/*
 * Renders simulation results as a WPF table: for each run it formats the result values as
 * name/text pairs when that run's stop-time signal fires, and after the last run it rebuilds a
 * panel on the UI thread. Renderer.Simulate hands the results to SimulateFunc. SimulateFunc
 * applies the view's primary and then its secondary transform, formats the values as strings and
 * subscribes a StopTimeHandler. On the signal, RecordFunc reads the run index and
 * RecordRunValuesFunc turns each value into a pair through NameValuePairFunc, NameDataPairFunc and
 * ConstantPairFunc; StoreRunValuesFunc then writes the list into that run's cell of RunValues. All
 * closures share that map, whose cells must exist for every run index before runs start, and
 * EndRenderingAction reads it afterwards.
 */
using System;
using System.Diagnostics;

namespace Charts
{
  internal static class ResultTableFunctions
  {
    [global::System.Serializable]
    internal sealed class IdentityTransform : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Results.ResultSet, global::Simulation.Qualeto.Results.ResultSet>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IdentityTransform()
      {
      }

      public override global::Simulation.Qualeto.Results.ResultSet Invoke(global::Simulation.Qualeto.Results.ResultSet results)
      {
        return results;
      }

      internal static readonly global::Charts.ResultTableFunctions.IdentityTransform Instance = new global::Charts.ResultTableFunctions.IdentityTransform();
    }

    [global::System.Serializable]
    internal sealed class IdentitySeries : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Results.ResultSet, global::Simulation.Qualeto.Results.ResultSet>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IdentitySeries()
      {
      }

      public override global::Simulation.Qualeto.Results.ResultSet Invoke(global::Simulation.Qualeto.Results.ResultSet results)
      {
        return results;
      }

      internal static readonly global::Charts.ResultTableFunctions.IdentitySeries Instance = new global::Charts.ResultTableFunctions.IdentitySeries();
    }

    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class Renderer : global::Simulation.Qualeto.Experiments.IExperimentRenderer
    {
      /// <summary>
      /// View whose Panel receives the table and whose Self cell supplies transforms, title and
      /// description.
      /// </summary>
      public global::Charts.ResultTableView View;

      public global::Simulation.Qualeto.Experiments.ExperimentFormatInfo FormatInfo;

      /// <summary>
      /// Number of runs; Render uses it to choose between the single-run and multi-run layouts.
      /// </summary>
      public int RunCount;

      /// <summary>
      /// Map from run index to a mutable cell holding that run's pairs; the map stays the same and
      /// only the cells' contents change.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> RunValues;

      /// <summary>
      /// Nothing is prepared up front; the panel is only touched once rendering ends.
      /// </summary>
      void global::Simulation.Qualeto.Experiments.IExperimentRenderer.BeginRendering()
      {
      }

      global::Simulation.Qualeto.Eventive<global::System.IDisposable> global::Simulation.Qualeto.Experiments.IExperimentRenderer.Simulate(global::Simulation.Qualeto.PredefinedSignalSet signals, global::Simulation.Qualeto.Results.ResultSet results)
      {
        // Wrapping the work in an Eventive defers the transform and the subscription until the run
        // evaluates it at a simulation point.
        return new global::Simulation.Qualeto.Eventive<global::System.IDisposable>(new global::Charts.ResultTableFunctions.SimulateFunc(View, FormatInfo, RunValues, signals, results));
      }

      void global::Simulation.Qualeto.Experiments.IExperimentRenderer.EndRendering()
      {
        // WPF elements may only be changed on their dispatcher's thread, so Render is queued there
        // and this method returns without waiting for it.
        global::System.Windows.Threading.DispatcherOperation operation = global::System.Windows.Threading.DispatcherExtensions.BeginInvoke(View.Panel.Dispatcher, new global::System.Action(new global::Charts.ResultTableFunctions.EndRenderingAction(View, FormatInfo, RunCount, RunValues).Render));
      }
    }

    [global::System.Serializable]
    internal sealed class SimulateFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::System.IDisposable>
    {
      public global::Charts.ResultTableView View;

      public global::Simulation.Qualeto.Experiments.ExperimentFormatInfo FormatInfo;

      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> RunValues;

      public global::Simulation.Qualeto.PredefinedSignalSet Signals;

      public global::Simulation.Qualeto.Results.ResultSet Results;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SimulateFunc(global::Charts.ResultTableView view, global::Simulation.Qualeto.Experiments.ExperimentFormatInfo formatInfo, global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> runValues, global::Simulation.Qualeto.PredefinedSignalSet signals, global::Simulation.Qualeto.Results.ResultSet results)
      {
        View = view;
        FormatInfo = formatInfo;
        RunValues = runValues;
        Signals = signals;
        Results = results;
      }

      public override global::System.IDisposable Invoke(global::Simulation.Qualeto.Point point)
      {
        global::Simulation.Qualeto.Eventive<global::System.IDisposable> subscription;
        // Both transforms are read through View.Self at evaluation time, so each run uses the
        // view's current settings.
        global::Simulation.Qualeto.Results.ResultSet transformed = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.ResultTableView>(View.Self.contents).PrimaryTransform().Invoke(Results);
        // The secondary transform works on the primary's output, so swapping the two calls can
        // change which values reach the table.
        global::Simulation.Qualeto.Results.ResultSet selected = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.ResultTableView>(View.Self.contents).SecondaryTransform().Invoke(transformed);
        // Formatting happens once per run, before the subscription, and the array is kept so that
        // stop time reads these same value objects.
        global::Simulation.Qualeto.Results.ResultValue<string>[] values = global::Microsoft.FSharp.Collections.SeqModule.ToArray<global::Simulation.Qualeto.Results.ResultValue<string>>(global::Simulation.Qualeto.Results.ResultSetModule.FormatStringValues(FormatInfo, selected));
        // Nothing is recorded before the stop-time signal; the handler ignores the signal's double
        // payload.
        subscription = Signals.SignalInStopTime.Subscribe(global::Charts.ResultTableRendering.CreateStopTimeHandler<double>(RunValues, values));
        // The subscription is evaluated at this point and returned to the caller, which decides
        // when to dispose it.
        return subscription.Invoke.Invoke(point);
      }
    }

    [global::System.Serializable]
    internal sealed class RecordFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> RunValues;

      public global::Simulation.Qualeto.Results.ResultValue<string>[] Values;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RecordFunc(global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> runValues, global::Simulation.Qualeto.Results.ResultValue<string>[] values)
      {
        RunValues = runValues;
        Values = values;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
      {
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> record;
        global::Simulation.Qualeto.Eventive<int> runIndex;
        // The run-index parameter is read later, through RunIndexFunc, at the point where
        // recording happens.
        global::Simulation.Qualeto.Parameter<int> parameter = global::Simulation.Qualeto.ParameterModule.RunIndex;
        runIndex = new global::Simulation.Qualeto.Eventive<int>(new global::Charts.ResultTableFunctions.RunIndexFunc(parameter));
        // Both Eventives are evaluated at one point, so the index and the stored values belong to
        // the same run.
        record = new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>(new global::Charts.ResultTableFunctions.RecordRunValuesFunc(RunValues, Values, runIndex));
        return record.Invoke.Invoke(point);
      }
    }

    [global::System.Serializable]
    internal sealed class StopTimeHandler<T> : global::Microsoft.FSharp.Core.FSharpFunc<T, global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> RunValues;

      public global::Simulation.Qualeto.Results.ResultValue<string>[] Values;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StopTimeHandler(global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> runValues, global::Simulation.Qualeto.Results.ResultValue<string>[] values)
      {
        RunValues = runValues;
        Values = values;
      }

      public override global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> Invoke(T value)
      {
        // A new RecordFunc is built on each signal, carrying the map and the formatted values
        // captured for this run.
        return new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>(new global::Charts.ResultTableFunctions.RecordFunc(RunValues, Values));
      }
    }

    [global::System.Serializable]
    internal sealed class RunIndexFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, int>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Parameter<int> Parameter;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunIndexFunc(global::Simulation.Qualeto.Parameter<int> parameter)
      {
        Parameter = parameter;
      }

      public override int Invoke(global::Simulation.Qualeto.Point point)
      {
        // Evaluates the parameter against the point's Run, which gives the index of the run that
        // is executing.
        return Parameter.Invoke.Invoke(point.Run);
      }
    }

    [global::System.Serializable]
    internal sealed class NameValuePairFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::System.Tuple<string, string>>
    {
      public global::Simulation.Qualeto.Results.ResultValue<string> Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NameValuePairFunc(global::Simulation.Qualeto.Results.ResultValue<string> value)
      {
        Value = value;
      }

      public override global::System.Tuple<string, string> Invoke(global::Simulation.Qualeto.Point point)
      {
        global::Simulation.Qualeto.Eventive<global::System.Tuple<string, string>> pair;
        // The name is taken now; only the data text depends on the point.
        string name = Value.Name;
        global::Simulation.Qualeto.Eventive<string> data = Value.Data;
        pair = new global::Simulation.Qualeto.Eventive<global::System.Tuple<string, string>>(new global::Charts.ResultTableFunctions.NameDataPairFunc(name, data));
        return pair.Invoke.Invoke(point);
      }
    }

    [global::System.Serializable]
    internal sealed class ConstantPairFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::System.Tuple<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Tuple<string, string> Pair;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantPairFunc(global::System.Tuple<string, string> pair)
      {
        Pair = pair;
      }

      public override global::System.Tuple<string, string> Invoke(global::Simulation.Qualeto.Point point)
      {
        return Pair;
      }
    }

    [global::System.Serializable]
    internal sealed class NameDataPairFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::System.Tuple<string, string>>
    {
      public string Name;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Eventive<string> Data;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NameDataPairFunc(string name, global::Simulation.Qualeto.Eventive<string> data)
      {
        Name = name;
        Data = data;
      }

      public override global::System.Tuple<string, string> Invoke(global::Simulation.Qualeto.Point point)
      {
        // The text is read at the recording point, so the table shows each value as it stands at
        // stop time.
        string text = Data.Invoke.Invoke(point);
        global::Simulation.Qualeto.Eventive<global::System.Tuple<string, string>> result;
        global::System.Tuple<string, string> pair = new global::System.Tuple<string, string>(Name, text);
        // ConstantPairFunc only returns the ready pair, which lifts it into an Eventive for the
        // caller.
        result = new global::Simulation.Qualeto.Eventive<global::System.Tuple<string, string>>(new global::Charts.ResultTableFunctions.ConstantPairFunc(pair));
        return result.Invoke.Invoke(point);
      }
    }

    [global::System.Serializable]
    internal sealed class StoreRunValuesFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> RunValues;

      public int RunIndex;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>> Values;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StoreRunValuesFunc(global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> runValues, int runIndex, global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>> values)
      {
        RunValues = runValues;
        RunIndex = runIndex;
        Values = values;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
      {
        // Evaluates every pair computation at this point to get the complete list for the run.
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> values = Values.Invoke.Invoke(point);
        // Replaces the run's earlier list, so a second recording for one run keeps only the latest
        // pairs; a run index missing from the map throws KeyNotFoundException.
        RunValues[RunIndex].contents = values;
        // The empty Eventive supplies the Unit result expected of this step.
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> zero = global::Simulation.Qualeto.EventiveWorkflow.eventive.Zero();
        return zero.Invoke.Invoke(point);
      }
    }

    [global::System.Serializable]
    internal sealed class RecordRunValuesFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> RunValues;

      public global::Simulation.Qualeto.Results.ResultValue<string>[] Values;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Eventive<int> RunIndex;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RecordRunValuesFunc(global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> runValues, global::Simulation.Qualeto.Results.ResultValue<string>[] values, global::Simulation.Qualeto.Eventive<int> runIndex)
      {
        RunValues = runValues;
        Values = values;
        RunIndex = runIndex;
      }

      /// <summary>
      /// Reads this run's index, then every value's name and text at this point, and stores them
      /// in the run's cell.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
      {
        // The index is read first so the store below targets the cell of the run that is
        // executing.
        int runIndex = RunIndex.Invoke.Invoke(point);
        // One pair computation per value, in array order, so table rows follow the order
        // FormatStringValues produced.
        global::Microsoft.FSharp.Collections.FSharpList<global::Simulation.Qualeto.Eventive<global::System.Tuple<string, string>>> pairs = global::Microsoft.FSharp.Collections.ListModule.Map(
          global::Microsoft.FSharp.Core.FuncConvert.FromFunc<global::Simulation.Qualeto.Results.ResultValue<string>, global::Simulation.Qualeto.Eventive<global::System.Tuple<string, string>>>(value => new global::Simulation.Qualeto.Eventive<global::System.Tuple<string, string>>(new global::Charts.ResultTableFunctions.NameValuePairFunc(value))),
          global::Microsoft.FSharp.Collections.ListModule.OfArray(Values));
        // Storing is itself an Eventive, run at the same point, so all pairs and the run index
        // come from one moment of the simulation.
        global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> store = new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>(new global::Charts.ResultTableFunctions.StoreRunValuesFunc(RunValues, runIndex, global::Simulation.Qualeto.EventiveModule.OfList(pairs)));
        return store.Invoke.Invoke(point);
      }
    }

    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class EndRenderingAction
    {
      public global::Charts.ResultTableView View;

      public global::Simulation.Qualeto.Experiments.ExperimentFormatInfo FormatInfo;

      public int RunCount;

      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> RunValues;

      public EndRenderingAction(global::Charts.ResultTableView view, global::Simulation.Qualeto.Experiments.ExperimentFormatInfo formatInfo, int runCount, global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>>> runValues)
      {
        View = view;
        FormatInfo = formatInfo;
        RunCount = runCount;
        RunValues = runValues;
      }

      internal void Render()
      {
        // Clearing first means a repeated render replaces the panel's content instead of adding to
        // it.
        View.Panel.Children.Clear();
        global::System.Windows.Controls.TextBlock title = new global::System.Windows.Controls.TextBlock();
        title.FontWeight = global::System.Windows.FontWeights.Bold;
        title.Text = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.ResultTableView>(View.Self.contents).Title();
        title.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Center;
        // Puts 20 units above the bold centred title and 10 below it.
        title.Margin = new global::System.Windows.Thickness(0, 20, 0, 10);
        int position = View.Panel.Children.Add(title);
        string description = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.ResultTableView>(View.Self.contents).Description();
        bool isEmpty;
        // A null description yields isEmpty false, so only a zero-length string is skipped; null
        // and non-empty text both lead to a description block.
        if (description != null)
        {
          isEmpty = description.Length == 0;
        }
        else
        {
          isEmpty = false;
        }
        bool hasDescription = !isEmpty;
        if (hasDescription)
        {
          global::System.Windows.Controls.TextBlock descriptionBlock = new global::System.Windows.Controls.TextBlock();
          // The description is fetched a second time from the view rather than reusing the value
          // tested above.
          descriptionBlock.Text = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.ResultTableView>(View.Self.contents).Description();
          descriptionBlock.Margin = new global::System.Windows.Thickness(0, 10, 0, 10);
          position = View.Panel.Children.Add(descriptionBlock);
        }
        // Exactly one run uses the single-run layout; every other count, including zero, goes to
        // RenderRuns with FormatInfo.
        if (RunCount == 1)
        {
          global::Charts.ResultTableRendering.RenderSingleRun(View, RunValues, null);
        }
        else
        {
          global::Charts.ResultTableRendering.RenderRuns(View, FormatInfo, RunCount, RunValues, null);
        }
      }
    }
  }
}
