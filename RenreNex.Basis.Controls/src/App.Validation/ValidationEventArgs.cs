using System;

namespace App.Validation
{
    /// <summary>
    /// A check of a graph before a change: setting the message refuses the change.
    /// </summary>
    [Serializable]
    public class ValidationEventArgs : EventArgs
    {
        internal string message;

        public string Message()
        {
            return this.message;
        }
    }
}
