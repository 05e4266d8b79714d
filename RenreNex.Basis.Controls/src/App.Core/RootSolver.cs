using System;
using System.Collections.Generic;
using System.Numerics;

namespace App.Core
{
    /// <summary>
    /// Finds the real roots of polynomial equations.
    /// </summary>
    public static class RootSolver
    {
        /// <summary>
        /// Solves x^4 + Left x^3 + Top x^2 + Right x + Bottom = 0, the coefficients being taken from
        /// the rectangle's fields in that order, and gives its real roots.
        /// </summary>
        public static void SolveQuarticRoots(ref Rectangle coefficients, out QuarticRoots roots)
        {
            double[] c = { 1.0, coefficients.Left, coefficients.Top, coefficients.Right, coefficients.Bottom };
            // Durand-Kerner: all four complex roots are refined together from distinct starts.
            Complex[] z = new Complex[4];
            Complex seed = new Complex(0.4, 0.9);
            double scale = 1.0 + Math.Max(Math.Max(Math.Abs(c[1]), Math.Abs(c[2])), Math.Max(Math.Abs(c[3]), Math.Abs(c[4])));
            for (int i = 0; i < 4; i++)
            {
                z[i] = scale * Complex.Pow(seed, i);
            }
            for (int iteration = 0; iteration < 500; iteration++)
            {
                double change = 0.0;
                for (int i = 0; i < 4; i++)
                {
                    Complex denominator = Complex.One;
                    for (int j = 0; j < 4; j++)
                    {
                        if (j != i)
                        {
                            denominator *= z[i] - z[j];
                        }
                    }
                    if (denominator == Complex.Zero)
                    {
                        denominator = new Complex(1e-12, 1e-12);
                    }
                    Complex step = Evaluate(c, z[i]) / denominator;
                    z[i] -= step;
                    change = Math.Max(change, step.Magnitude);
                }
                if (change < 1e-14 * scale)
                {
                    break;
                }
            }
            List<double> real = new List<double>();
            foreach (Complex root in z)
            {
                if (Math.Abs(root.Imaginary) <= 1e-7 * (1.0 + root.Magnitude))
                {
                    real.Add(Polish(c, root.Real));
                }
            }
            real.Sort();
            roots = new QuarticRoots(real.ToArray());
        }

        private static Complex Evaluate(double[] c, Complex x)
        {
            Complex value = Complex.Zero;
            foreach (double coefficient in c)
            {
                value = value * x + coefficient;
            }
            return value;
        }

        /// <summary>
        /// A few Newton steps on the real polynomial sharpen a root found in complex arithmetic.
        /// </summary>
        private static double Polish(double[] c, double x)
        {
            for (int i = 0; i < 3; i++)
            {
                double value = 0.0, slope = 0.0;
                foreach (double coefficient in c)
                {
                    slope = slope * x + value;
                    value = value * x + coefficient;
                }
                if (slope == 0.0)
                {
                    break;
                }
                x -= value / slope;
            }
            return x;
        }
    }
}
