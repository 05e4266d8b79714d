namespace App.Panels
{
    /// <summary>
    /// An element that tells the handlers of its label members about their changes.
    /// </summary>
    public interface v
    {
        void AddRenderedHandler(Model.FocusHandler handler);

        void RemoveRenderedHandler(Model.FocusHandler handler);

        void AddMeasuredHandler(Model.FocusHandler handler);

        void RemoveMeasuredHandler(Model.FocusHandler handler);
    }
}
