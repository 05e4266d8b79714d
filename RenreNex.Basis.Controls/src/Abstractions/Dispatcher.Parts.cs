using System;

namespace Abstractions
{
    public partial class Dispatcher
    {
        /// <summary>
        /// Runs an action that was handed to the dispatcher.
        /// </summary>
        private static void Execute(Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        private sealed partial class Invoker
        {
            private Action action;

            /// <summary>
            /// Sets the action the invoker runs.
            /// </summary>
            internal void SetAction(Action value)
            {
                action = value;
            }
        }
    }
}
