namespace App.Core
{
    /// <summary>
    /// The real roots of a quartic equation, in ascending order.
    /// </summary>
    public struct QuarticRoots
    {
        private double[] roots;

        internal QuarticRoots(double[] roots)
        {
            this.roots = roots;
        }

        public int Count
        {
            get { return roots == null ? 0 : roots.Length; }
        }

        /// <summary>
        /// The root at the given position.
        /// </summary>
        public double A(int index)
        {
            return roots[index];
        }
    }
}
