namespace Model
{
    /// <summary>
    /// The integration method of a simulation.
    /// </summary>
    public enum Theme
    {
        Euler,
        RungeKutta2,
        RungeKutta4
    }
}
