namespace Model
{
    /// <summary>
    /// The way a simulation generates its random numbers.
    /// </summary>
    public enum Layout2
    {
        Simple,
        SimpleWithSeed,
        Strong
    }
}
