namespace Model
{
    /// <summary>
    /// A changed member of a polarity mark: its sign.
    /// </summary>
    public enum Hint
    {
        A
    }

    /// <summary>
    /// Handles a change of a member of a polarity mark.
    /// </summary>
    public delegate void HoverHandler(Flows.PolarityElement element, Hint member);
}
