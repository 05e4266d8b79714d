namespace Core
{
    /// <summary>
    /// The parts of a time series definition.
    /// </summary>
    public class TimeSeriesParts
    {
        public int? Width;
        public int? Height;
        /// <summary>
        /// Series starts empty rather than null, so printing a time series works when no names were
        /// set.
        /// </summary>
        public string[] Series = new string[0];

        public TimeSeriesParts()
        {
        }
    }
}
