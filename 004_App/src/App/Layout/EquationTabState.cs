namespace App.Layout;


using RenreNex.UI.Documents;

using Factories;
using Model;

public class EquationTabState 
    : MementoBase
{
    private bool IsSelecting;

    public EquationTabState(DiagramPage diagramPage)
        : base(diagramPage)
    {
        IsSelecting = diagramPage.EquationTab().IsSelectionEnabled();
        savedState = CaptureState(diagramPage);
    }
    
    protected override void RestorePage(DiagramPage diagramPage)
    {
        diagramPage.EquationTab().SetSelectionEnabled(IsSelecting);
        RestoreState(diagramPage, savedState);
    }
    
    public override bool IsSameStateAs(Subject obj)
    {
        var pageState = obj as EquationTabState;
        
        // Two states match only when they share the same source and page objects by reference;
        // selection and saved state are not compared.
        return
            pageState is null == false &&
            ReferenceEquals(pageState.Source(), Source()) &&
            ReferenceEquals(pageState.Page(), Page());
    }
    
    public override void CopyStateFrom(Subject obj)
    {
        // A direct cast, so a subject of another type throws InvalidCastException.
        var pageState = (EquationTabState)obj;
        
        IsSelecting = pageState.IsSelecting;
        savedState = pageState.savedState;
    }
    
    /// <summary>
    /// If the document is null, the text ends after "for ".
    /// </summary>
    public override string ToString() => "state of the equation tab for " + Owner().Document()?.ToString();
}
