/*
 * While hidden, RequestRefresh marks a pending render and updates the overlay layout; the next
 * raised event clears the mark and renders once. Suspend and Resume toggle a second flag,
 * rendering or updating the layout on each change.
 */
namespace Factories;

using System;

public class DeferredRefresher : Model.DiagramCommandSet
{
    private bool IsPendingRender;

    public void RequestRefresh()
    {
        if (!IsVisible && !IsPendingRender)
        {
            IsPendingRender = true;

            UpdateOverlayLayout();
        }
    }
	
    protected override void OnEventRaised(EventArgs args)
    {
        base.OnEventRaised(args);
		
        if (IsPendingRender)
        {
            IsPendingRender = false;
			
            RenderProgress();
        }
    }

    public void Suspend()
    {
        if (!IsIndexChanged)
        {
            IsIndexChanged = true;

            RenderProgress();
        }
    }

    public void Resume()
    {
        if (IsIndexChanged)
        {
            IsIndexChanged = false;

            UpdateOverlayLayout();
        }
    }

    /// <summary>
    /// Starts true, so Suspend does nothing until Resume has run once.
    /// </summary>
    private bool IsIndexChanged = true;
}
