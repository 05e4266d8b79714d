namespace Model
{
    /// <summary>
    /// Handles a change of a member of a label.
    /// </summary>
    public delegate void FocusHandler(Flows.LabelElement label, Sizing member);
}
