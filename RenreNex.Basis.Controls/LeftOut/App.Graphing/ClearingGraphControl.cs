using System;
using Abstractions;
using Arcs;
using SfmElements;

namespace App.Graphing
{
	// Handle graph clearing and model changes with progress output.
	public class ClearingGraphControl
		: ExperimentExecutor
	{
		// Handle the event when clearing the graphs.
		protected override void OnClearingGraphs(EventArgs e)
		{
			// write information about the progress
			if (Model.IsVerboseProgress)
			{
				// The message is written before the base clears the graphs, so it comes ahead of
				// any output the clearing produces.
				Model.WriteProgress(new LogMessage("Clearing the graphs"));
			}

			// The base handler is still called when verbose progress is off.
			base.OnClearingGraphs(e);
		}

		// Handle the event when the graphs are cleared.
		protected override void OnGraphsCleared(EventArgs e)
		{
			// The notice is written only after the base has finished clearing.
			base.OnGraphsCleared(e);

			// write information about the progress
			if (Model.IsVerboseProgress)
			{
				Model.WriteProgress(new ResetNotice());
			}
		}

		// Handle the event when the model has changed.
		protected override void OnModelChanged(ModelChangeArgs e)
		{
			// print the message if asked
			if (Model.IsVerboseProgress)
			{
				// The log entry is written before the base handles the change, and only when
				// verbose progress is on.
				Model.WriteProgress(ModelLogRunCreator.Create(this, Model, e));
			}

			base.OnModelChanged(e);
		}
	}
}
