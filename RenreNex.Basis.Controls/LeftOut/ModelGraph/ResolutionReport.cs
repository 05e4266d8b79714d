/*
 * Turns a dependency graph of units into readable text in two ways. ResolutionReport prints a
 * snapshot as one block per unit, or prints a resolver's steps in three phases followed by an
 * appendix of unresolved variables. Both report kinds take a TextWriter, and an overload without
 * one writes to Console.Out. GraphLogger attaches a fixed set of static handlers to a
 * ModelingSystem's events, and each fired event then produces one "[log]" line through a single
 * shared static writer. RegisterLogging must run before anything is logged, and UnregisterLogging
 * detaches the same handlers.
 */
using System;
using System.IO;
using System.Collections;
using Core;
using CodeDomAdapters;
using App.Expressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ModelGraph;


using Domain = App.Expressions.Domain;
/// <summary>
/// Stateless static helpers, so reports can be written from any caller without creating an
/// instance; every public method has a console overload that forwards to the TextWriter version.
/// </summary>
public class ResolutionReport {

    public static void WriteGraphReport(TrackedSet resolver)
    {
        // Delegates to the TextWriter overload, so both produce identical text.
        WriteGraphReport(resolver, Console.Out);
    }

    /// <summary>
    /// Writes a header giving the snapshot size, then one WriteUnit block per unit, each followed
    /// by a blank line; with an empty snapshot nothing at all is written, not even the header.
    /// </summary>
    public static void WriteGraphReport(TrackedSet resolver, TextWriter w)
    {
        int varCount = resolver.GetOpenedView().Count;
        int errCount = resolver.GetClosedView().Count;

        // GetSnapshot is called again for the count and for the loop, so the printed count and the
        // units listed match only if the snapshot does not change between these calls.
        if (resolver.GetSnapshot().Count > 0)
        {
            var fmt = "There are {0} variables defined in the graph, where the resulting variables are marked as [*]:";
            w.WriteLine(fmt, resolver.GetSnapshot().Count);
            w.WriteLine();

            foreach (var unit in resolver.GetSnapshot())
            {
                WriteUnit(unit, w);
                w.WriteLine();
            }
        }
    }

    public static void WriteResolutionReport(Domain resolver)
    {
        WriteResolutionReport(resolver, Console.Out);
    }

    /// <summary>
    /// Writes two independent sections: the phased step listing when the opened view is non-empty,
    /// and the appendix when the closed view is non-empty, so the output can contain either, both
    /// or neither.
    /// </summary>
    public static void WriteResolutionReport(Domain resolver, TextWriter w)
    {
        // varCount decides whether the step listing is written, and errCount decides whether the
        // appendix is written; both are read once, before any output.
        int varCount = resolver.GetOpenedView().Count;
        int errCount = resolver.GetClosedView().Count;

        if (varCount > 0)
        {
            var fmt = "The resolving algorithm for {0} of {1} variable(s) is listed below, where the resulting steps are marked as [*]:";
            // The header shows opened units out of the whole snapshot, for example "for 3 of 5
            // variable(s)" when three of five units are in the opened view.
            w.WriteLine(fmt, varCount, resolver.GetSnapshot().Count);
            w.WriteLine();
            w.WriteLine("  I. Initialization phase");
            // j and cursor are shared by the three phases; j is reset to 1 before each phase, so
            // step numbers restart in every phase.
            int j;
            ICursor cursor;

            j = 1;
            cursor = resolver.GetStartedView().Filter(Status.Value1).GetCursor();
            // The finally block disposes the cursor whenever it implements IDisposable, even if
            // writing throws partway through the phase.
            try
            {
                while (cursor.MoveNext())
                {
                    ComponentBase item = cursor.NextNode();
                    w.WriteLine();
                    // Mark appends " [*]" after the step number, for example "step 2 [*]. set
                    // ...", when the unit or its activation chain has a nonzero priority.
                    w.WriteLine("    step {0}{1}. set {2}{3} = {4}",
                        j++,
                        Mark(item.Root()),
                        GetStatus(item.Root()),
                        item.Root(),
                        item.Root().GetValue());

                    foreach (var item2 in item.Owner())
                    {
                        // The root is skipped here because it was already printed as the node's
                        // own step; without this check it would appear twice with two numbers.
                        if (item2 != item.Root())
                        {
                            w.WriteLine("    step {0}{1}. calculate {2}{3} = {4}",
                                j++,
                                Mark(item2),
                                GetStatus(item2),
                                item2,
                                item2.GetValue());
                        }
                    }
                }
            }
            finally
            {
                (cursor as IDisposable)?.Dispose();
            }

            w.WriteLine();
            w.WriteLine("  II. Parametrization phase");
            j = 1;
            // Phase II uses the same walk over Status.Value2 nodes, but the root line reads
            // "iterate" and shows no value.
            cursor = resolver.GetStartedView().Filter(Status.Value2).GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    ComponentBase item = cursor.NextNode();
                    w.WriteLine();
                    w.WriteLine("    step {0}{1}. iterate {2}{3}",
                                j++,
                                Mark(item.Root()),
                                GetStatus(item.Root()),
                                item.Root());

                    foreach (var item2 in item.Owner())
                    {
                        if (item2 != item.Root())
                        {
                            w.WriteLine("    step {0}{1}. calculate {2}{3} = {4}",
                                j++,
                                Mark(item2),
                                GetStatus(item2),
                                item2,
                                item2.GetValue());
                        }
                    }
                }
            }
            finally
            {
                (cursor as IDisposable)?.Dispose();
            }

            w.WriteLine();
            w.WriteLine("  III. Iteration phase");
            j = 1;
            // Phase III repeats the phase II layout for nodes filtered by Status.Value4.
            cursor = resolver.GetStartedView().Filter(Status.Value4).GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    ComponentBase item = cursor.NextNode();
                    w.WriteLine();
                    w.WriteLine("    step {0}{1}. iterate {2}{3}",
                        j++,
                        Mark(item.Root()),
                        GetStatus(item.Root()),
                        item.Root());

                    foreach (var item2 in item.Owner())
                    {
                        if (item2 != item.Root())
                        {
                            w.WriteLine("    step {0}{1}. calculate {2}{3} = {4}",
                                j++,
                                Mark(item2),
                                GetStatus(item2),
                                item2,
                                item2.GetValue());
                        }
                    }
                }
            }
            finally
            {
                (cursor as IDisposable)?.Dispose();
            }

            // Blank line that separates the step listing from the appendix or from any text that
            // follows.
            w.WriteLine();
        }

        // The appendix lists each closed-view unit as a numbered issue, joined by ";" and ended
        // with "."; two issues give "issue 1. A;" then "issue 2 [*]. B." on separate lines.
        if (errCount > 0)
        {
            var fmt = "There (is)are {0} of {1} unresolved variable(s) listed below, where the resulting variables are marked as [*]:";
            // The "Appendix." prefix is added to the format string itself, so the {0} and {1}
            // placeholders still take errCount and the snapshot size.
            w.WriteLine("  Appendix. " + fmt, errCount, resolver.GetSnapshot().Count);
            w.WriteLine();

            // This j is in a separate block from the step listing's j, so issue numbering always
            // starts at 1.
            int j = 1;
            foreach (var item in resolver.GetClosedView())
            {
                // Each issue is written without a line end, so the separator for the previous
                // issue is written here; the first issue gets none.
                if (j > 1)
                {
                    w.WriteLine(";");
                }

                w.Write("    issue {0}{1}. {2}", j++, Mark(item), item);
            }

            // Closes the last open issue line with a period and then ends it.
            w.Write(".");
            w.WriteLine();
        }
    }
    
    /// <summary>
    /// Classifies the unit by the first matching test: a null value gives "undefined", a keyed unit
    /// gives "resolved", an enabled unit gives "unresolved", and anything else gives "disabled". It
    /// then appends attribute lines, and for an unresolved unit it adds the inputs that hold it
    /// back.
    /// </summary>
    private static void WriteUnit(DataUnit unit, TextWriter w)
    {
        // Marked puts "[*] " before the unit name, unlike Mark, which puts the marker after the
        // step number.
        var mark = Marked(unit);

        // An undefined unit prints only its name, because there is no value to show beside the
        // initial one.
        if (unit.GetValue() == null)
        {
            w.WriteLine("  - undefined {0}{1}", mark, unit);
        }
        else if (DataUnit.IsKeyed(unit))
        {
            w.WriteLine("  - resolved {0}{1} := {2} = {3}", mark, unit, unit.GetInitialValue(), unit.GetValue());
        }
        else if (unit.IsEnabled())
        {
            w.WriteLine("  - unresolved {0}{1} := {2} = {3}", mark, unit, unit.GetInitialValue(), unit.GetValue());
        }
        else
        {
            w.WriteLine("  - disabled {0}{1} := {2} = {3}", mark, unit, unit.GetInitialValue(), unit.GetValue());
        }

        // Every attribute fragment below is written without a line end, and the next fragment's
        // WriteLine closes it; the final WriteLine after the index closes the last one.
        w.WriteLine();
        w.Write("      that depends on ");
        // Inputs and outputs are always listed, so a unit without either shows "{}".
        Write(unit.GetInputs(), w);

        w.WriteLine();
        w.Write("      that influences ");
        Write(unit.GetOutputs(), w);

        // Children, parent, partials and principal are written only when present, so a plain unit
        // shows just its inputs, outputs, signal and index.
        if (unit.GetChildren().Count > 0)
        {
            w.WriteLine();
            w.Write("      that has children ");
            Write(unit.GetChildren(), w);
        }

        if (unit.GetParent() != null)
        {
            w.WriteLine();
            w.Write("      that has parent " + unit.GetParent());
        }

        // HasActivations is tested first, and the && stops evaluation there, so GetActivations is
        // called only when HasActivations returns true.
        if (unit.HasActivations() && unit.GetActivations().Count > 0)
        {
            w.WriteLine();
            w.Write("      that has partial ");
            Write(unit.GetActivations(), w);
        }

        if (unit.GetOwnActivation() != null)
        {
            w.WriteLine();
            w.Write("      that has principal " + unit.GetOwnActivation());
        }

        w.WriteLine();
        // The signal style and category level are always written, using their ToString text.
        w.Write("      that returns signal " +
                unit.GetStyle().ToString() +
                " of level " +
                unit.GetCategory().ToString());

        // The index line appears only when the context has a layer; a null position concatenates
        // as empty text, which leaves "that has index at " with nothing after it.
        if (unit.GetContext().GetLayer() != null)
        {
            w.WriteLine();
            w.Write("      that has index at " + unit.GetContext().GetLayer().GetPosition()?.ToString());
        }

        // Ends the last open attribute fragment before any input diagnostics.
        w.WriteLine();

        // The same three tests as the "unresolved" branch, so the diagnostics below appear only
        // for units that were labelled unresolved.
        if (unit.GetValue() != null && 
            unit.IsEnabled() &&
            !DataUnit.IsKeyed(unit))
        {
            // Reports each input that is undefined or itself unresolved (enabled and not keyed);
            // keyed or disabled inputs are not listed. These are complete WriteLine lines.
            foreach (var input in unit.GetInputs())
            {
                if (input.GetValue() == null)
                {
                    w.WriteLine("      that has undefined input {0}", input);
                }
                else
                {
                    if (!DataUnit.IsKeyed(input) && input.IsEnabled())
                    {
                        w.WriteLine("      that has unresolved input {0}", input);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes any sequence as a braced, comma-separated list, for example "{A, B, C}"; an empty
    /// sequence gives "{}".
    /// </summary>
    private static void Write(IEnumerable units, TextWriter w)
    {
        w.Write("{");
        // ok is true only before the first element, so ", " goes between elements and never before
        // the first one.
        var ok = true;
        foreach (var item in units)
        {
            if (ok)
            {
                ok = false;
            }
            else
            {
                w.Write(", ");
            }
            w.Write(item.ToString());
        }
        w.Write("}");
    }

    private static string GetStatus(DataUnit x)
    {
        return "";
    }

    /// <summary>
    /// Returns "[*] " when the unit's priority is nonzero; otherwise it repeats the test on the
    /// unit's own activation, and so on down the chain. It returns "" at the first unit that has a
    /// zero priority and no own activation; with unit X at priority 0 whose activation Y has
    /// priority 2, X is marked.
    /// </summary>
    private static string Marked(DataUnit x)
    {
        if (x.GetPriority() != 0)
        {
            return "[*] ";
        }
        else if (x.GetOwnActivation() != null)
        {
            return Marked(x.GetOwnActivation());
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Same priority and activation-chain rule as Marked, but returns " [*]" so the marker can
    /// follow a step or issue number.
    /// </summary>
    private static string Mark(DataUnit x)
    {
        if (x.GetPriority() != 0)
        {
            return " [*]";
        }
        else if (x.GetOwnActivation() != null)
        {
            return Mark(x.GetOwnActivation());
        }
        else
        {
            return "";
        }
    }
}

/// <summary>
/// Writes resolver events to the console, one "[log]" line per event. Nothing is written until
/// RegisterLogging attaches the handlers to a global::App.Expressions.ModelingSystem instance.
/// </summary>
public class GraphLogger
{
    /// <summary>
    /// Every handler writes through this one field, which holds the writer Console.Out returned
    /// when the type was initialized; a later Console.SetOut therefore does not redirect the log.
    /// </summary>
    private static TextWriter Writer = Console.Out;

    /// <summary>
    /// Attaches one static handler to each event; because the handlers keep no state, the same
    /// handlers can serve any ModelingSystem passed in.
    /// </summary>
    public static void RegisterLogging(global::App.Expressions.ModelingSystem events)
    {
        events.AddGarbageCollectingHandler(OnGarbageCollecting);
        events.AddGarbageCollectedHandler(OnGarbageCollected);
        events.AddGarbageCollectionSuspendedHandler(OnGarbageCollectionSuspended);
        events.AddGarbageCollectionResumedHandler(OnGarbageCollectionResumed);
        events.AddOperationPerformedHandler(OnOperationPerformed);
        events.AddForegroundComputingHandler(OnForegroundComputing);
        events.AddForegroundComputedHandler(OnForegroundComputed);
        events.AddBackgroundComputingHandler(OnBackgroundComputing);
        events.AddBackgroundComputedHandler(OnBackgroundComputed);
        events.AddGraphResolvedChangedHandler(OnGraphResolvedChanged);
        events.AddGraphDefinedChangedHandler(OnGraphDefinedChanged);
        events.AddGraphComplexChangedHandler(OnGraphComplexChanged);
        events.AddGraphModifiedChangedHandler(OnGraphModifiedChanged);
        events.AddGraphOperationStartedHandler(OnGraphOperationStarted);
        events.AddGraphOperationCreatedHandler(OnGraphOperationCreated);
        events.AddGraphOperationCompletedHandler(OnGraphOperationCompleted);
        events.AddSpaceRenamingHandler(OnSpaceRenaming);
        events.AddSpaceRenamedHandler(OnSpaceRenamed);
        events.AddSpaceOperationStartedHandler(OnSpaceOperationStarted);
        events.AddSpaceOperationCreatedHandler(OnSpaceOperationCreated);
        events.AddSpaceOperationCompletedHandler(OnSpaceOperationCompleted);
        // The booting event is paired with OnUnitCreated, so booting is logged as "created".
        events.AddBootingHandler(OnUnitCreated);
        events.AddUnitRemovedHandler(OnUnitRemoved);
        events.AddUnitOperationStartedHandler(OnUnitOperationStarted);
        events.AddUnitOperationCreatedHandler(OnUnitOperationCreated);
        events.AddUnitOperationCompletedHandler(OnUnitOperationCompleted);
        events.AddUnitEnabledChangingHandler(OnUnitEnabledChanging);
        events.AddUnitEnabledChangedHandler(OnUnitEnabledChanged);
        events.AddUnitCounterChangingHandler(OnUnitCounterChanging);
        events.AddUnitCounterChangedHandler(OnUnitCounterChanged);
        events.AddUnitExprChangingHandler(OnUnitExprChanging);
        events.AddUnitExprChangedHandler(OnUnitExprChanged);
        events.AddUnitParameterChangingHandler(OnUnitParameterChanging);
        events.AddUnitParameterChangedHandler(OnUnitParameterChanged);
        events.AddUnitRenamingHandler(OnUnitRenaming);
        events.AddUnitRenamedHandler(OnUnitRenamed);
        events.AddUnitTagChangingHandler(OnUnitTagChanging);
        events.AddUnitTagChangedHandler(OnUnitTagChanged);
        events.AddUnitTracingHandler(OnUnitTracing);
        events.AddUnitRetracingHandler(OnUnitRetracing);
        events.AddUnitTracingRemovedHandler(OnUnitTracingRemoved);
        events.AddUnitBranchingHandler(OnUnitBranching);
        events.AddUnitUnbranchingHandler(OnUnitUnbranching);
        events.AddLinkAddedHandler(OnLinkAdded);
        events.AddLinkRemovedHandler(OnLinkRemoved);
        events.AddChildAddedHandler(OnChildAdded);
        events.AddChildRemovedHandler(OnChildRemoved);
        events.AddPartialAddedHandler(OnPartialAdded);
        events.AddPartialRemovedHandler(OnPartialRemoved);
        events.AddPartialActivatingHandler(OnPartialActivating);
        events.AddPartialActivatedHandler(OnPartialActivated);
        events.AddPartialDeactivatingHandler(OnPartialDeactivating);
        events.AddPartialDeactivatedHandler(OnPartialDeactivated);
        events.AddBranchCreatedHandler(OnBranchCreated);
        events.AddBranchRemovedHandler(OnBranchRemoved);
    }

    /// <summary>
    /// Mirrors RegisterLogging one event at a time; any handler added there but left out here stays
    /// attached after this call, so the two lists must be kept in step.
    /// </summary>
    public static void UnregisterLogging(global::App.Expressions.ModelingSystem events)
    {
        events.RemoveGarbageCollectingHandler(OnGarbageCollecting);
        events.RemoveGarbageCollectedHandler(OnGarbageCollected);
        events.RemoveGarbageCollectionSuspendedHandler(OnGarbageCollectionSuspended);
        events.RemoveGarbageCollectionResumedHandler(OnGarbageCollectionResumed);
        events.RemoveOperationPerformedHandler(OnOperationPerformed);
        events.RemoveForegroundComputingHandler(OnForegroundComputing);
        events.RemoveForegroundComputedHandler(OnForegroundComputed);
        events.RemoveBackgroundComputingHandler(OnBackgroundComputing);
        events.RemoveBackgroundComputedHandler(OnBackgroundComputed);
        events.RemoveGraphResolvedChangedHandler(OnGraphResolvedChanged);
        events.RemoveGraphDefinedChangedHandler(OnGraphDefinedChanged);
        events.RemoveGraphComplexChangedHandler(OnGraphComplexChanged);
        events.RemoveGraphModifiedChangedHandler(OnGraphModifiedChanged);
        events.RemoveGraphOperationStartedHandler(OnGraphOperationStarted);
        events.RemoveGraphOperationCreatedHandler(OnGraphOperationCreated);
        events.RemoveGraphOperationCompletedHandler(OnGraphOperationCompleted);
        events.RemoveSpaceRenamingHandler(OnSpaceRenaming);
        events.RemoveSpaceRenamedHandler(OnSpaceRenamed);
        events.RemoveSpaceOperationStartedHandler(OnSpaceOperationStarted);
        events.RemoveSpaceOperationCreatedHandler(OnSpaceOperationCreated);
        events.RemoveSpaceOperationCompletedHandler(OnSpaceOperationCompleted);
        events.RemoveBootingHandler(OnUnitCreated);
        events.RemoveUnitRemovedHandler(OnUnitRemoved);
        events.RemoveUnitOperationStartedHandler(OnUnitOperationStarted);
        events.RemoveUnitOperationCreatedHandler(OnUnitOperationCreated);
        events.RemoveUnitOperationCompletedHandler(OnUnitOperationCompleted);
        events.RemoveUnitEnabledChangingHandler(OnUnitEnabledChanging);
        events.RemoveUnitEnabledChangedHandler(OnUnitEnabledChanged);
        events.RemoveUnitCounterChangingHandler(OnUnitCounterChanging);
        events.RemoveUnitCounterChangedHandler(OnUnitCounterChanged);
        events.RemoveUnitExprChangingHandler(OnUnitExprChanging);
        events.RemoveUnitExprChangedHandler(OnUnitExprChanged);
        events.RemoveUnitParameterChangingHandler(OnUnitParameterChanging);
        events.RemoveUnitParameterChangedHandler(OnUnitParameterChanged);
        events.RemoveUnitRenamingHandler(OnUnitRenaming);
        events.RemoveUnitRenamedHandler(OnUnitRenamed);
        events.RemoveUnitTagChangingHandler(OnUnitTagChanging);
        events.RemoveUnitTagChangedHandler(OnUnitTagChanged);
        events.RemoveUnitTracingHandler(OnUnitTracing);
        events.RemoveUnitRetracingHandler(OnUnitRetracing);
        events.RemoveUnitTracingRemovedHandler(OnUnitTracingRemoved);
        events.RemoveUnitBranchingHandler(OnUnitBranching);
        events.RemoveUnitUnbranchingHandler(OnUnitUnbranching);
        events.RemoveLinkAddedHandler(OnLinkAdded);
        events.RemoveLinkRemovedHandler(OnLinkRemoved);
        events.RemoveChildAddedHandler(OnChildAdded);
        events.RemoveChildRemovedHandler(OnChildRemoved);
        events.RemovePartialAddedHandler(OnPartialAdded);
        events.RemovePartialRemovedHandler(OnPartialRemoved);
        events.RemovePartialActivatingHandler(OnPartialActivating);
        events.RemovePartialActivatedHandler(OnPartialActivated);
        events.RemovePartialDeactivatingHandler(OnPartialDeactivating);
        events.RemovePartialDeactivatedHandler(OnPartialDeactivated);
        events.RemoveBranchCreatedHandler(OnBranchCreated);
        events.RemoveBranchRemovedHandler(OnBranchRemoved);
    }

    /// <summary>
    /// The sender o is ignored by every handler; each line is built only from the event arguments.
    /// </summary>
    private static void OnGarbageCollecting(object o, global::App.Expressions.ModelingSystem e)
    {
        Writer.WriteLine("[log] starting the garbage collection (GC)...");
    }

    private static void OnGarbageCollected(object o, global::App.Expressions.ModelingSystem e)
    {
        // Reports the number of units left in the system once collection has finished.
        Writer.WriteLine("[log] completed the garbage collection (GC), units: {0}", e.GetUnits().Count);
    }

    private static void OnGarbageCollectionSuspended(object o, global::App.Expressions.ModelingSystem e)
    {
        Writer.WriteLine("[log] suspended the garbage collection (GC)");
    }

    private static void OnGarbageCollectionResumed(object o, global::App.Expressions.ModelingSystem e)
    {
        Writer.WriteLine("[log] resumed the garbage collection (GC)");
    }

    private static void OnOperationPerformed(object o, global::App.Expressions.ModelingSystem e, IRunnable op)
    {
        Writer.WriteLine("[log] system operation {0} has been performed", op);
    }

    private static void OnForegroundComputing(object o, global::App.Expressions.ModelingSystem e)
    {
        Writer.WriteLine("[log] start computing the system in foreground");
    }

    private static void OnForegroundComputed(object o, global::App.Expressions.ModelingSystem e)
    {
        Writer.WriteLine("[log] the system has been computed in foreground");
    }

    private static void OnBackgroundComputing(object o, global::App.Expressions.ModelingSystem e)
    {
        Writer.WriteLine("[log] start computing the system in background");
    }

    private static void OnBackgroundComputed(object o, global::App.Expressions.ModelingSystem e)
    {
        Writer.WriteLine("[log] the system has been computed in background");
    }

    /// <summary>
    /// Each graph state handler asks the graph for its current state when the event fires and picks
    /// the prefix from it; if AllClosed is false, the line reads "graph G has been un-resolved".
    /// The graph is argument {1} and the prefix is {0}.
    /// </summary>
    private static void OnGraphResolvedChanged(object o, TrackedSet g)
    {
        Writer.WriteLine("[log] graph {1} has been {0}resolved", g.AllClosed() ? "" : "un-", g);
    }

    private static void OnGraphDefinedChanged(object o, TrackedSet g)
    {
        Writer.WriteLine("[log] graph {1} has been {0}defined", g.AllStarted() ? "" : "un-", g);
    }

    private static void OnGraphComplexChanged(object o, TrackedSet g)
    {
        Writer.WriteLine("[log] graph {1} has been marked {0}complex", g.IsDeep() ? "" : "non-", g);
    }

    private static void OnGraphModifiedChanged(object o, TrackedSet g)
    {
        // The "modified" state is read from IsSuspended.
        Writer.WriteLine("[log] graph {1} has been marked {0}modified", g.IsSuspended() ? "" : "un-", g);
    }

    private static void OnGraphOperationStarted(object o, TrackedSet g)
    {
        Writer.WriteLine("[log] operation started for graph {0}", g);
    }

    private static void OnGraphOperationCreated(object o, TrackedSet g, IRunnable op)
    {
        Writer.WriteLine("[log] operation {1} created for graph {0}", g, op);
    }

    private static void OnGraphOperationCompleted(object o, TrackedSet g)
    {
        Writer.WriteLine("[log] operation completed for graph {0}", g);
    }

    /// <summary>
    /// Space events print the ChangeArgs through its ToString text.
    /// </summary>
    private static void OnSpaceRenaming(object o, ChangeArgs s)
    {
        Writer.WriteLine("[log] renaming space {0}...", s);
    }

    private static void OnSpaceRenamed(object o, ChangeArgs s)
    {
        Writer.WriteLine("[log] renamed space {0}", s);
    }

    private static void OnSpaceOperationStarted(object o, ChangeArgs s)
    {
        Writer.WriteLine("[log] operation started for space {0}", s);
    }

    private static void OnSpaceOperationCreated(object o, ChangeArgs s, IRunnable op)
    {
        Writer.WriteLine("[log] operation {1} created for space {0}", s, op);
    }

    private static void OnSpaceOperationCompleted(object o, ChangeArgs s)
    {
        Writer.WriteLine("[log] operation completed for space {0}", s);
    }

    private static void OnUnitCreated(object o, DataUnit b)
    {
        Writer.WriteLine("[log] created {0}", b);
    }

    private static void OnUnitRemoved(object o, DataUnit b)
    {
        Writer.WriteLine("[log] removed {0}", b);
    }

    private static void OnUnitOperationStarted(object o, DataUnit b)
    {
        Writer.WriteLine("[log] operation started for unit {0}", b);
    }

    private static void OnUnitOperationCreated(object o, DataUnit b, IRunnable op)
    {
        Writer.WriteLine("[log] operation {1} created for unit {0}", b, op);
    }

    private static void OnUnitOperationCompleted(object o, DataUnit b)
    {
        Writer.WriteLine("[log] operation completed for unit {0}", b);
    }

    /// <summary>
    /// Each changing/changed pair reads the unit's state at the moment the handler runs, and the
    /// "changing" line ends with "...".
    /// </summary>
    private static void OnUnitEnabledChanging(object o, DataUnit b)
    {
        Writer.WriteLine("[log] changing {0}.IsEnabled = {1}...", b, b.IsEnabled());
    }

    private static void OnUnitEnabledChanged(object o, DataUnit b)
    {
        Writer.WriteLine("[log] changed {0}.IsEnabled = {1}", b, b.IsEnabled());
    }

    private static void OnUnitCounterChanging(object o, DataUnit b)
    {
        // The Counter label prints the value returned by GetPriority.
        Writer.WriteLine("[log] changing {0}.Counter = {1}...", b, b.GetPriority());
    }

    private static void OnUnitCounterChanged(object o, DataUnit b)
    {
        Writer.WriteLine("[log] changed {0}.Counter = {1}", b, b.GetPriority());
    }

    private static void OnUnitExprChanging(object o, DataUnit b)
    {
        // Describe prints "undefined" when there is no value, so a null value does not throw while
        // formatting.
        Writer.WriteLine("[log] changing {0}.Expr = {1}...", b, Describe(b.GetValue()));
    }

    private static void OnUnitExprChanged(object o, DataUnit b)
    {
        Writer.WriteLine("[log] changed {0}.Expr = {1}", b, Describe(b.GetValue()));
    }

    private static void OnUnitParameterChanging(object o, DataUnit b)
    {
        // The Parameter label prints the unit's frame through the same Describe fallback.
        Writer.WriteLine("[log] changing {0}.Parameter = {1}...", b, Describe(b.GetFrame()));
    }

    private static void OnUnitParameterChanged(object o, DataUnit b)
    {
        Writer.WriteLine("[log] changed {0}.Parameter = {1}", b, Describe(b.GetFrame()));
    }

    private static void OnUnitRenaming(object o, DataUnit b)
    {
        Writer.WriteLine("[log] renaming {0}...", b);
    }

    private static void OnUnitRenamed(object o, DataUnit b)
    {
        Writer.WriteLine("[log] renamed {0}", b);
    }

    private static void OnUnitTagChanging(object o, DataUnit b, object n)
    {
        // Prints the tag key n and the unit's Evaluate result for that key.
        Writer.WriteLine("[log] changing {0}.GetTag ({1}) = {2}...", b, n, b.Evaluate(n));
    }

    private static void OnUnitTagChanged(object o, DataUnit b, object n)
    {
        Writer.WriteLine("[log] changed {0}.GetTag ({1}) = {2}...", b, n, b.Evaluate(n));
    }

    private static void OnUnitTracing(object o, DataUnit b)
    {
        // Tracing and retracing print the unit's current key as the branch.
        Writer.WriteLine("[log] traced {0} within branch {1}", b, b.GetCurrentKey());
    }

    private static void OnUnitRetracing(object o, DataUnit b)
    {
        Writer.WriteLine("[log] retraced {0} within branch {1}", b, b.GetCurrentKey());
    }

    private static void OnUnitTracingRemoved(object o, DataUnit b)
    {
        Writer.WriteLine("[log] untraced {0}", b);
    }

    private static void OnUnitBranching(object o, DataUnit b)
    {
        Writer.WriteLine("[log] branched {0}", b);
    }

    private static void OnUnitUnbranching(object o, DataUnit b)
    {
        Writer.WriteLine("[log] unbranched {0}", b);
    }

    private static void OnLinkAdded(object o, DataUnit parent, DataUnit child)
    {
        // Links print in parent --> child direction.
        Writer.WriteLine("[log] added link {0} --> {1}", parent, child);
    }

    private static void OnLinkRemoved(object o, DataUnit parent, DataUnit child)
    {
        Writer.WriteLine("[log] removed link {0} --> {1}", parent, child);
    }

    private static void OnChildAdded(object o, DataUnit x, DataUnit b)
    {
        // The added or removed unit b is printed first and the container x second, the reverse of
        // the parameter order.
        Writer.WriteLine("[log] child {0} has been added to {1}", b, x);
    }

    private static void OnChildRemoved(object o, DataUnit x, DataUnit b)
    {
        Writer.WriteLine("[log] child {0} has been removed from {1}", b, x);
    }

    private static void OnPartialAdded(object o, DataUnit x, DataUnit b)
    {
        // Partial events follow the same b-then-x order as the child events.
        Writer.WriteLine("[log] partial {0} has been added to {1}", b, x);
    }

    private static void OnPartialRemoved(object o, DataUnit x, DataUnit b)
    {
        Writer.WriteLine("[log] partial {0} has been removed from {1}", b, x);
    }

    private static void OnPartialActivating(object o, DataUnit x, DataUnit b)
    {
        Writer.WriteLine("[log] partial {0} is being activated for {1}...", b, x);
    }

    private static void OnPartialActivated(object o, DataUnit x, DataUnit b)
    {
        Writer.WriteLine("[log] partial {0} has been activated for {1}", b, x);
    }

    private static void OnPartialDeactivating(object o, DataUnit x, DataUnit b)
    {
        Writer.WriteLine("[log] partial {0} is being deactivated for {1}...", b, x);
    }

    private static void OnPartialDeactivated(object o, DataUnit x, DataUnit b)
    {
        Writer.WriteLine("[log] partial {0} has been deactivated for {1}", b, x);
    }

    private static void OnBranchCreated(object o, ComponentBase b)
    {
        // Branch events print the ComponentBase where the branch was created or removed.
        Writer.WriteLine("[log] a new branch has been created at {0}", b);
    }

    private static void OnBranchRemoved(object o, ComponentBase b)
    {
        Writer.WriteLine("[log] the branch has been removed from {0}", b);
    }

    /// <summary>
    /// The Describe overloads map null to "undefined" and anything else to its ToString text; the
    /// compiler chooses between them from the argument's static type.
    /// </summary>
    private static string Describe(CodeGenerator x)
    {
        if (x != null)
        {
            return x.ToString();
        }
        else
        {
            return "undefined";
        }
    }

    private static string Describe(DynamicValue x)
    {
        // The null test goes through the == operator, so any equality operator that DynamicValue
        // declares decides what counts as null here.
        if (!(x == null))
        {
            return x.ToString();
        }
        else
        {
            return "undefined";
        }
    }
}
