using System;

namespace Model
{
    /// <summary>
    /// Converts a task mode to and from the text stored in the run specs.
    /// </summary>
    public static class TaskModeConverter
    {
        private const string SingleText = "single";
        private const string MonteCarloText = "monte-carlo";

        /// <summary>
        /// Gets the stored text of a task mode.
        /// </summary>
        public static string A(TaskMode mode)
        {
            switch (mode)
            {
                case TaskMode.Single:
                    return SingleText;
                case TaskMode.MonteCarlo:
                    return MonteCarloText;
                default:
                    throw new ArgumentException("Invalid task mode: " + mode.ToString());
            }
        }

        /// <summary>
        /// Gets the task mode of a stored text.
        /// </summary>
        public static TaskMode A(string text)
        {
            switch (text)
            {
                case SingleText:
                    return TaskMode.Single;
                case MonteCarloText:
                    return TaskMode.MonteCarlo;
                default:
                    throw new FormatException("Invalid task mode: " + text);
            }
        }
    }
}
