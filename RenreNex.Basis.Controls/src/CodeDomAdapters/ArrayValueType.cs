/*
 * A type mask for arrays that pairs an element mask with an index-shape node. It is always Frozen
 * and takes the Nested flag from its element mask, so its polarity follows the element. Intersect,
 * ToPositive and ToNegative each build a new ArrayValueType over a transformed element while
 * keeping the same index shape. Both polarity conversions cache their result, so repeated calls
 * return one object.
 */
using ModelGraph;
using System;

namespace CodeDomAdapters
{
    public class ArrayValueType : TypeMask
    {
        private TypeMask array;
        private IExpressionNode indexShape;
        /// <summary>
        /// mapDefinition caches the ToPositive result and mapFlow the ToNegative result, each built
        /// at most once per instance.
        /// </summary>
        private ArrayValueType mapDefinition;
        private ArrayValueType mapFlow;

        public ArrayValueType(TypeMask array, IExpressionNode indexShape) : base(MaskFlags.Frozen | ((IsNested(array)) ? MaskFlags.Nested : 0))
        {
            this.array = array;
            this.indexShape = indexShape;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TypeMask GetQualifier()
        {
            return array;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public IExpressionNode HasMarked()
        {
            return indexShape;
        }

        public override string ToString()
        {
            return "Array x " + indexShape.Depth() + " of " + array;
        }

        public override TypeMask Intersect(TypeMask other)
        {
            if (TypeMask.IsFrozen(other) && other is ArrayValueType)
            {
                // Only the element masks are intersected; the other array's index shape is ignored
                // and this one's is kept.
                TypeMask element = ((ArrayValueType)other).array;
                element = array.Intersect(element);
                return new ArrayValueType(element, indexShape);
            }

            return base.Intersect(other);
        }

        public override TypeMask ToPositive()
        {
            // A nested array is returned unchanged as its own positive form.
            if (IsNested(this))
            {
                return this;
            }

            if (mapDefinition == null)
            {
                mapDefinition = new ArrayValueType(array.ToPositive(), indexShape);
            }

            return mapDefinition;
        }

        public override TypeMask ToNegative()
        {
            if (IsNested(this))
            {
                if (mapFlow == null)
                {
                    mapFlow = new ArrayValueType(array.ToNegative(), indexShape);
                }

                return mapFlow;
            }

            return this;
        }

        public override bool Equals(object obj)
        {
            ArrayValueType o = obj as ArrayValueType;

            if (o is null)
            {
                return false;
            }

            if (!array.Equals(o.array))
            {
                return false;
            }

            // Two null index shapes count as equal, and the hash below uses 0 for a null shape to
            // stay consistent with this.
            if (indexShape == null)
            {
                return o.indexShape == null;
            }

            return indexShape.Equals(o.indexShape);
        }

        public override int GetHashCode()
        {
            return array.GetHashCode() ^ ((indexShape != null) ? indexShape.GetHashCode() : 0);
        }
    }
}
