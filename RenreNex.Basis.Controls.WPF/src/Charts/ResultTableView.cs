/*
 * Holds the settings of a per-run results table shown in a WPF panel: title, description, run
 * heading format and two result-set transforms. Every setting is fixed in the constructor and read
 * back through accessor methods. When the experiment asks for a renderer, it gets a
 * ResultTableFunctions.Renderer that carries this view, the experiment's format info and run
 * count, and a map from each zero-based run index to its own empty, mutable list of string pairs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace Charts
{
    /// <summary>
    /// Settings of a table of the results at the stop time of each run, shown in a WPF panel.
    /// </summary>
    [Serializable]
    public class ResultTableView : IExperimentProvider<ExperimentWriter>
    {
        /// <summary>
        /// Created holding null and pointed at this instance only as the last constructor step, so
        /// it is unset while the constructor runs.
        /// </summary>
        internal FSharpRef<ResultTableView> Self;
        internal Panel Panel;
        private readonly string title;
        private readonly string description;
        private readonly string runTitleFormat;
        private readonly FSharpFunc<ResultSet, ResultSet> primaryTransform;
        private readonly FSharpFunc<ResultSet, ResultSet> secondaryTransform;

        /// <summary>
        /// A results table shown in the given panel.
        /// </summary>
        public ResultTableView(Panel panel)
        {
            this.Self = new FSharpRef<ResultTableView>(null);
            this.Panel = panel;
            this.title = "Table";
            this.description = "";
            this.runTitleFormat = "Run $RUN_INDEX of $RUN_COUNT";
            // The transform defaults come from ResultTableFunctions instances and stay fixed,
            // because the fields are readonly.
            this.primaryTransform = ResultTableFunctions.IdentityTransform.Instance;
            this.secondaryTransform = ResultTableFunctions.IdentitySeries.Instance;
            this.Self.contents = this;
        }

        public string Title()
        {
            return title;
        }

        public string Description()
        {
            return description;
        }

        /// <summary>
        /// The heading of a run's table; $RUN_INDEX and $RUN_COUNT are replaced.
        /// </summary>
        public string RunTitleFormat()
        {
            return runTitleFormat;
        }

        public FSharpFunc<ResultSet, ResultSet> PrimaryTransform()
        {
            return primaryTransform;
        }

        public FSharpFunc<ResultSet, ResultSet> SecondaryTransform()
        {
            return secondaryTransform;
        }

        IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
        {
            Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
            int runCount = experiment.RunCount;
            // One empty cell a run, keyed by the zero-based run index.
            List<Tuple<int, FSharpRef<FSharpList<Tuple<string, string>>>>> cells = new List<Tuple<int, FSharpRef<FSharpList<Tuple<string, string>>>>>();
            // Makes exactly runCount entries; a run count of zero leaves the list, and so the map,
            // empty.
            for (int i = 0; i < runCount; i++)
            {
                // Each run gets its own reference cell, so filling one run's list leaves the
                // others untouched. For example, a run count of 3 gives keys 0, 1 and 2.
                cells.Add(Tuple.Create(i, new FSharpRef<FSharpList<Tuple<string, string>>>(FSharpList<Tuple<string, string>>.Empty)));
            }
            ResultTableFunctions.Renderer renderer = new ResultTableFunctions.Renderer();
            renderer.View = this;
            renderer.FormatInfo = experiment.FormatInfo;
            renderer.RunCount = runCount;
            // MapModule.OfSeq turns the index and cell pairs into an F# map; the indices are
            // distinct, so no entry is lost to a duplicate key.
            renderer.RunValues = MapModule.OfSeq(cells);
            return renderer;
        }
    }
}
