using System;
using Microsoft.FSharp.Core;

namespace RenreNex.Lang.Simulations.Utils
{
	/// <summary>
	/// Provides with a method that helps invoking any delegates.
	/// </summary>
	public class DelegateInvoker
	{
        /// <summary>
        /// Invoke the specified delegate with the given arguments.
        /// </summary>
        public static Unit Invoke (Action action)
        {
			action ();
			// F# represents unit as null, so null is the Unit result.
			return null;
        }
    }
}
