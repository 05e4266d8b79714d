namespace Model
{
    /// <summary>
    /// How the runs of a simulation task are made: one run, or a series of runs with random
    /// parameters (Monte Carlo).
    /// </summary>
    public enum TaskMode
    {
        Single,
        MonteCarlo
    }
}
