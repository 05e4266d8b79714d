using System;

namespace QualetoInterop
{
    /// <summary>
    /// A range value: the lower and upper bound of each range, one pair or an array of pairs.
    /// </summary>
    [Serializable]
    public sealed class FloatConverter
    {
        internal readonly Boxed<Tuple<int, int>> ym;

        internal FloatConverter(Boxed<Tuple<int, int>> x)
        {
            ym = x;
        }

        public Boxed<Tuple<int, int>> Value => ym;

        public static FloatConverter Create(Boxed<Tuple<int, int>> x) => new FloatConverter(x);
    }
}
