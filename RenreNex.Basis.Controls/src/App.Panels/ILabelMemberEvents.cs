namespace App.Panels
{
    /// <summary>
    /// An element that tells the handlers of its label members about their changes.
    /// </summary>
    public interface ILabelMemberEvents
    {
        void AddRenderedHandler(global::Model.FocusHandler handler);

        void RemoveRenderedHandler(global::Model.FocusHandler handler);

        void AddMeasuredHandler(global::Model.FocusHandler handler);

        void RemoveMeasuredHandler(global::Model.FocusHandler handler);
    }
}
