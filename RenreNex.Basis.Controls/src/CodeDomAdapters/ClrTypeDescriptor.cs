/*
 * A reference type mask that wraps one element mask, carries the Nested and Async flags, and
 * prints as Ref<element>. Intersecting with another Async ClrTypeDescriptor wraps the intersection
 * of the two elements. Anything else goes to the base mask. Both polarity conversions return the
 * same object, and equality and hashing depend only on the element.
 */
using ModelGraph;
using System;

namespace CodeDomAdapters
{
    public class ClrTypeDescriptor : TypeMask
    {
        private TypeMask element;

        public ClrTypeDescriptor(TypeMask type) : base(TypeMask.MaskFlags.Nested | TypeMask.MaskFlags.Async)
        {
            element = type;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TypeMask GetQualifier()
        {
            return element;
        }

        public override string ToString()
        {
            return "Ref<" + element + ">";
        }

        public override TypeMask Intersect(TypeMask other)
        {
            // The type test guards the cast below; without it, another Async mask would fall
            // through to a failed cast.
            if (TypeMask.IsAsync(other) && other is ClrTypeDescriptor)
            {
                TypeMask result = ((ClrTypeDescriptor)other).element;
                result = element.Intersect(result);
                return new ClrTypeDescriptor(result);
            }

            return base.Intersect(other);
        }

        public override TypeMask ToPositive()
        {
            return this;
        }

        public override TypeMask ToNegative()
        {
            return this;
        }

        public override bool Equals(object obj)
        {
            ClrTypeDescriptor o = obj as ClrTypeDescriptor;

            if (o is null)
            {
                return false;
            }

            return element.Equals(o.element);
        }

        public override int GetHashCode()
        {
            return element.GetHashCode();
        }
    }
}
