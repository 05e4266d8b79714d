using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace RenreNex.Lang.Simulations.Utils
{
	/// <summary>
	/// Provides with functions for creating an mutable array.
	/// </summary>
	public class ArrayCreator
	{
		/// <summary>
		/// Produces a two-dimensional array with some rows and columns.
		/// </summary>
		/// <remarks>
		/// Initial values of new elements will be zero.
		/// </remarks>
		public static double[][] Create (int rows, int cols)
		{
			// A jagged array: each row is its own array, all of width cols.
			double[][] arr = new double[rows][];

			for (int i = 0; i < rows; i++)
			{
				// New double arrays start at zero.
				arr [i] = new double [cols];
			}

			return arr;
		}
	}
}
