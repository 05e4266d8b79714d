using System;
using Microsoft.FSharp.Core;

using RenreNex.Lang.Simulations;
using RenreNex.Lang.Simulations.Utils;

namespace RenreNex.Lang.Simulations.Utils
{
	/// <summary>
	/// Represents an unit converter, since implicit conversion to any type is not defined in C#.
	/// </summary>
	public class UnitConvert
	{
		/// <summary>
		/// Convert to Unit.
		/// </summary>
		public static Unit ToUnit(Object arg)
        {
            // The argument is ignored; Unit is always null.
            return null;
        }
    }
}
