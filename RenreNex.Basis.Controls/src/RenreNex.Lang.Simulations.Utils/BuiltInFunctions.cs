using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Results.Transform;
using Simulation.Qualeto.Results.IO;
using Simulation.Qualeto.Results.Locale;

namespace RenreNex.Lang.Simulations.Utils
{
	/// <summary>
	/// Provides with built-in functions.
	/// </summary>
	public class BuiltInFunctions
	{
		/// <summary>
		/// The epsilon value.
		/// </summary>
		private static readonly double epsilon = 0.0000000001;

		/// <summary>
		/// Interpolate the parameters using cubic Hermite splines.
		/// </summary>
		/// <param name="vx">Coordinates which should to increase.</param>
		/// <param name="vy">Values of function in the specified coordinates.</param>
		/// <param name="vk">Tangents in the specified coordinates.</param>
		/// <param name="x">Interpolated coordinate.</param>
		public static double Interpolate (double[] vx, double[] vy, double[] vk, double x)
		{
			int length = vx.Length - 1;
			int i0 = 0;
			int i1 = length;

			// Epsilon lets an x a hair below a knot, from rounding, still land on that knot.
			double v = x + epsilon;
			while (i0 <= i1)
			{
				// The midpoint rounds up, so k > i0 while i0 < i1 and setting i0 = k always makes
				// progress.
				int k = (i0 + 1 + i1) / 2;
				double d = vx [k];

				if (d <= v)
				{
					if (k < i1)
					{
						i0 = k;
					}
					else
					{
						if (i1 == length)
						{
							// At or past the last knot the last value is held.
							return vy [i1];
						}
						else
						{
							// Otherwise linear along the tangent from the knot: vy 2, vk 0.5, x -
							// d = 1 gives 2.5.
							return vy [k] + vk [k] * (x - d);
						}
					}
				}
				else if (i0 < k)
				{
					i1 = k - 1;
				}
				else
				{
					if (i0 == 0)
					{
						// Below the first knot the first value is held.
						return vy [i0];
					}

					return Double.NaN;
				}
			}

			return Double.NaN;
		}

		/// <summary>
		/// Translates the parameters using constant value between steps of the argument.
		/// </summary>
		/// <param name="vx">Coordinates which should to increase.</param>
		/// <param name="vy">Values of function in the specified coordinates.</param>
		/// <param name="x">Coordinate which should be translated.</param>
		public static double Transform (double[] vx, double[] vy, double x)
		{
			int length = vx.Length - 1;
			int i0 = 0;
			int i1 = length;

			// Epsilon keeps an x just under a knot on that knot's step.
			double v = x + epsilon;
			while (i0 <= i1)
			{
				// Rounding up keeps the search moving when i0 = k.
				int k = (i0 + 1 + i1) / 2;

				if (vx [k] <= v)
				{
					if (k < i1)
					{
						i0 = k;
					}
					else
					{
						if (i1 == length)
						{
							// Beyond the last knot the last value is held.
							return vy [i1];
						}
						else
						{
							// Step function: vx {0,1,2}, vy {5,6,7}, x 1.5 gives 6.
							return vy [k];
						}
					}
				}
				else if (i0 < k)
				{
					i1 = k - 1;
				}
				else
				{
					if (i0 == 0)
					{
						// Below the first knot the first value is returned.
						return vy [i0];
					}

					return Double.NaN;
				}
			}

			return Double.NaN;
		}

		/// <summary>
		/// Calculate the exponent.
		/// </summary>
		public static double Pow2 (double x)
		{
			return x * x;
		}

		/// <summary>
		/// Calculate the exponent.
		/// </summary>
		public static double Pow3 (double x)
		{
			return x * x * x;
		}

		/// <summary>
		/// Calculate the exponent.
		/// </summary>
		public static double Pow4 (double x)
		{
			return x * x * x * x;
		}

		/// <summary>
		/// Calculate the exponent.
		/// </summary>
		public static double Pow5 (double x)
		{
			return x * x * x * x * x;
		}

		/// <summary>
		/// Represents a conditional statement for double values.
		/// </summary>
		public static double If1(bool condition, double tvalue, double fvalue)
		{
			return condition ? tvalue : fvalue;
		}

		/// <summary>
		/// Represents a conditional statement for integer values.
		/// </summary>
		public static int If2(bool condition, int tvalue, int fvalue)
		{
			return condition ? tvalue : fvalue;
		}

		/// <summary>
		/// Represents a conditional statement for boolean values.
		/// </summary>
		public static bool If3(bool condition, bool tvalue, bool fvalue)
		{
			return condition ? tvalue : fvalue;
		}
	}	
}
