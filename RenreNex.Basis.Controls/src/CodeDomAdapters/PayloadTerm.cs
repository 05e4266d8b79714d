/*
 * A sized type mask over a RangeValueType: Create makes it non-nested and CreateFlagged makes it
 * nested. ToPositive yields a nested term and ToNegative a non-nested one over the same range,
 * each built once and cached.
 */
using ModelGraph;

namespace CodeDomAdapters
{
    public class PayloadTerm : TypeMask
    {
        private RangeValueType range;
        private PayloadTerm positive;
        private PayloadTerm negative;

        [System.Runtime.CompilerServices.SpecialName]
        public RangeValueType GetQualifier()
        {
            return range;
        }

        /// <summary>
        /// Protected, so only the factories and subclasses choose the flags.
        /// </summary>
        protected PayloadTerm(TypeMask.MaskFlags kind, RangeValueType distribution) : base(kind)
        {
            range = distribution;
        }

        public static PayloadTerm Create(RangeValueType distribution)
        {
            return new PayloadTerm(TypeMask.MaskFlags.Sized, distribution);
        }

        public static PayloadTerm CreateFlagged(RangeValueType distribution)
        {
            return new PayloadTerm(TypeMask.MaskFlags.Sized | TypeMask.MaskFlags.Nested, distribution);
        }

        public override TypeMask ToPositive()
        {
            if (TypeMask.IsNested(this))
            {
                return this;
            }

            // Example: p = Create(r); p.ToPositive() returns a nested q, and q.ToNegative()
            // returns a new non-nested term over r, not p itself.
            if (positive == null)
            {
                positive = new PayloadTerm(TypeMask.MaskFlags.Sized | TypeMask.MaskFlags.Nested, range);
            }

            return positive;
        }

        public override TypeMask ToNegative()
        {
            if (TypeMask.IsNested(this))
            {
                if (negative == null)
                {
                    negative = new PayloadTerm(TypeMask.MaskFlags.Sized, range);
                }

                return negative;
            }

            return this;
        }
    }
}
