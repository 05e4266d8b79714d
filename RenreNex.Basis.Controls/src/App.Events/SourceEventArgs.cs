using System;
using App.Contexts;

namespace App.Events
{
    // Represents an event argument with a single tracked collection.
    public class SourceEventArgs : EventArgs
    {
        // The tracked collection.
        private TrackedCollectionBase source;

        // Return the tracked collection.
        public TrackedCollectionBase GetSource() => source;

        // Create an event argument.
        public SourceEventArgs(TrackedCollectionBase source)
        {
            // The collection is stored as passed.
            this.source = source;
        }
    }
}
