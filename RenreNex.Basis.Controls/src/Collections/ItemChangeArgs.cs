/*
 * Exposes a change's target as a DiagramList by casting the base target, either directly or
 * wrapped in a single-element collection.
 */
using App.Diagrams.Descriptors;

namespace Collections
{
    public class ItemChangeArgs : ItemChangeArgsBase
    {
        public new DiagramList Target { get => (DiagramList)base.Target; }

        public ItemChangeArgs(DiagramList aa, int ab) : base(aa, ab)
        {
        }

        public DiagramList GetItem()
        {
            return Target;
        }

        public System.Collections.ICollection GetItems()
        {
            // Each call builds a new one-element array around the target.
            return new DiagramList[] { Target };
        }
    }
}
