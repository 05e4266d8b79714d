namespace Model
{
    /// <summary>
    /// A changed member of a label: its text, secondary value, title, flag or style.
    /// </summary>
    public enum Sizing
    {
        A,
        a,
        B,
        b,
        C,
        Count = A,
        Style = C
    }
}
