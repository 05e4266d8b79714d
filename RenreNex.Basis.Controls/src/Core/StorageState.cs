namespace Core
{
    /// <summary>
    /// The text categories, each with one shared Category.
    /// </summary>
    public enum StorageState
    {
        Title = 0,
        Subtitle = 1,
        Body = 2,
        Footnote = 3,
        Caption = 4,
        Heading = 5,
        Label = 6,
        Tooltip = 7,
        Banner = 8,
        Notice = 9,
        Summary = 10,
        Legend = 11,
        Footer = 12,
    }
}
