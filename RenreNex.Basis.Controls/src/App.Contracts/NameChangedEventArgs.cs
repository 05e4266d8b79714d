/*
 * Event arguments and delegates for a rename in two steps. NameChangingEventArgs carries the old
 * and new names with a settable Cancel flag, and NameChangedEventArgs carries the same pair
 * without one. The names can be set only through the constructors.
 */
using System;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public delegate void NameChangingEventHandler(object sender, NameChangingEventArgs e);

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public delegate void NameChangedEventHandler(object sender, NameChangedEventArgs e);

    /// <summary>
    /// A name about to change; a handler may cancel the change.
    /// </summary>
    [Serializable]
    public class NameChangingEventArgs : EventArgs
    {
        public NameChangingEventArgs(string oldName, string newName)
        {
            this.OldName = oldName;
            this.NewName = newName;
        }

        public string OldName { get; private set; }

        public string NewName { get; private set; }

        /// <summary>
        /// Starts false. Because the setter is public, any handler can set it, and nothing in these
        /// arguments clears it again.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A name changed.
    /// </summary>
    [Serializable]
    public class NameChangedEventArgs : EventArgs
    {
        public NameChangedEventArgs(string oldName, string newName)
        {
            this.OldName = oldName;
            this.NewName = newName;
        }

        public string OldName { get; private set; }

        public string NewName { get; private set; }
    }
}
