using System.Threading;

namespace Abstractions
{
    public partial class ChangeNotifier
    {
        private static long lastStamp;
        private long stamp;

        /// <summary>
        /// Gets a stamp that no object has had before.
        /// </summary>
        private static long NewStamp()
        {
            return Interlocked.Increment(ref lastStamp);
        }

        /// <summary>
        /// Gets the current stamp; two objects match while their stamps are equal.
        /// </summary>
        public long CurrentStamp()
        {
            return stamp;
        }

        /// <summary>
        /// Tells whether the object still matches the one whose stamp it took.
        /// </summary>
        public bool Matches(ChangeNotifier other)
        {
            return other != null && other.stamp == stamp;
        }

        /// <summary>
        /// Gives the object a fresh stamp and tells the listeners that it has changed.
        /// </summary>
        public void NotifyChanged()
        {
            stamp = NewStamp();
            OnChanged(System.EventArgs.Empty);
        }
    }
}
