using Switching;

namespace StockFlow.Labels {
    /// <summary>
    /// Represents the primary label.
    /// </summary>
    public class PrimaryLabel : IChannelSource {

        /// <summary>
        /// Each label displays its text unchanged.
        /// </summary>
        protected override string GetDisplayLabel () {
            return Text;
        }

        public PrimaryLabel () {
        }
    }

    /// <summary>
    /// Represents the secondary label.
    /// </summary>
    public class SecondaryLabel : IChannelSource {

        protected override string GetDisplayLabel () {
            return Text;
        }

        public SecondaryLabel () {
        }
    }

    /// <summary>
    /// Represents the tertiary label.
    /// </summary>
    public class TertiaryLabel : IChannelSource {

        protected override string GetDisplayLabel () {
            return Text;
        }

        public TertiaryLabel () {
        }
    }
}
