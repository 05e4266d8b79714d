/*
 * Holds constructor halves of partial types: a pair of disposables, and observables of a control's
 * key-down and key-up input. Each constructor only stores its arguments. SharedContext has no
 * members.
 */
using System;
using Avalonia.Controls;

namespace Interaction
{
    /// <summary>
    /// The context shared by every view of the process.
    /// </summary>
    public class SharedContext
    {
    }

    internal static partial class Helpers
    {
        internal sealed partial class DisposablePair
        {
            public DisposablePair(IDisposable first, IDisposable second)
            {
                // Neither argument is checked, so a null is stored as given.
                First = first;
                Second = second;
            }
        }
    }

    public static partial class InputObservables
    {
        internal sealed partial class KeyDownObservable
        {
            public KeyDownObservable(Control target)
            {
                // Only the target is kept; nothing subscribes to the control here.
                Target = target;
            }
        }

        internal sealed partial class KeyUpObservable
        {
            public KeyUpObservable(Control target)
            {
                Target = target;
            }
        }
    }
}
