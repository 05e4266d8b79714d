/*
 * Snapshots the equation tab of a diagram page when constructed (whether selection is enabled and
 * which index is selected) and writes both back in HandlePage. Matches treats two snapshots as one
 * subject when they hold the same table and page instances, and Apply then copies the other
 * snapshot's values over this one's.
 */
namespace App.Layout;


using RenreNex.UI.Documents;

using Factories;
using global::Model;

public class EquationTabState 
    : MementoBase
{
    private bool IsSelecting;

    /// <summary>
    /// The index of the equation selected on the page at capture time, or -1.
    /// </summary>
    private int savedState;

    public EquationTabState(DiagramPage diagramPage)
        : base(diagramPage)
    {
        IsSelecting = diagramPage.EquationTab.IsSelectionEnabled();
        savedState = CaptureState(diagramPage);
    }
    
    protected override void HandlePage(DiagramPage diagramPage)
    {
        // The selection flag is restored before the index, in the same order the constructor reads
        // them.
        diagramPage.EquationTab.SetSelectionEnabled(IsSelecting);
        RestoreState(diagramPage, savedState);
    }
    
    public override bool Matches(Subject obj)
    {
        // The as-cast yields null for any other Subject type, so such an argument never matches.
        var pageState = obj as EquationTabState;
        
        return
            pageState is null == false &&
            ReferenceEquals(pageState.GetTable(), GetTable()) &&
            ReferenceEquals(pageState.Page(), Page());
    }
    
    public override void Apply(Subject obj)
    {
        var pageState = (EquationTabState)obj;
        
        IsSelecting = pageState.IsSelecting;
        savedState = pageState.savedState;
    }
    
    private static int CaptureState(DiagramPage diagramPage)
    {
        return diagramPage.EquationTab.SelectedIndex;
    }

    private static void RestoreState(DiagramPage diagramPage, int state)
    {
        diagramPage.EquationTab.SelectedIndex = state;
    }

    public override string ToString() => "state of the equation tab for " + Page().Element?.ToString();
}
