/*
 * Brackets graph clearing with log records: a text record before the base clearing step, and an
 * empty record after the base cleared step, each written only when the logger reports that logging
 * is on.
 */
namespace App.Charts;

/// <summary>
/// Clears the graphs and logs when it happens.
/// </summary>
public partial class GraphCleaner : global::b.CleanerBase
{
    public GraphCleaner(global::b.GraphSet graphs, global::App.Definitions.AuxiliaryKind logger)
        : base(graphs)
    {
        _logger = logger;
    }

    protected override void OnClearing(System.EventArgs args)
    {
        if (_logger.IsLogging())
        {
            _logger.Log(new global::Listening.TextRecord("Clearing the graphs"));
        }
        base.OnClearing(args);
    }

    protected override void OnCleared(System.EventArgs args)
    {
        base.OnCleared(args);
        // The empty record is written only after base.OnCleared returns, so it marks the end of
        // the clearing.
        if (_logger.IsLogging())
        {
            _logger.Log(new global::Listening.EmptyRecord());
        }
    }
}
