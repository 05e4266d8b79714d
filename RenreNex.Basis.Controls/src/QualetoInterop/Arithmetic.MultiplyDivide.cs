/*
 * Multiplies and divides numeric values by branching on the Tag of each operand and choosing a
 * curried F# function to apply through ClosureFactory.LiftBinary, then wrapping the result with
 * NumericValue.Wrap. Multiply keeps integer arithmetic when neither side is a DoubleValue and
 * switches to double arithmetic as soon as one side is. Divide uses double arithmetic for every
 * accepted pair. Operands whose tag is 1 are never cast directly: they go through IntOutcome or
 * DoubleOutcome, while tags 3 and 4 are cast and their Item is read.
 */
using Microsoft.FSharp.Core;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// The function is curried (x returns a function of y) and built once per type, so each
        /// call reuses it. In C#'s default unchecked context, an int product that overflows wraps
        /// instead of throwing.
        /// </summary>
        private static readonly FSharpFunc<int, FSharpFunc<int, int>> MultiplyInts =
            FSharpFunc<int, FSharpFunc<int, int>>.FromConverter(x => FSharpFunc<int, int>.FromConverter(y => x * y));

        private static readonly FSharpFunc<double, FSharpFunc<double, double>> MultiplyDoubles =
            FSharpFunc<double, FSharpFunc<double, double>>.FromConverter(x => FSharpFunc<double, double>.FromConverter(y => x * y));

        /// <summary>
        /// This is plain IEEE double division, so x / y does not throw on a zero divisor: 1 / 0
        /// gives infinity and 0 / 0 gives NaN.
        /// </summary>
        private static readonly FSharpFunc<double, FSharpFunc<double, double>> DivideDoubles =
            FSharpFunc<double, FSharpFunc<double, double>>.FromConverter(x => FSharpFunc<double, double>.FromConverter(y => x / y));

        /// <summary>
        /// Tags other than 1, 3 and 4 on either side end in DefinitionError, so only those three
        /// count as numeric here.
        /// </summary>
        public static NumericValue Multiply(NumericValue lhs, NumericValue rhs)
        {
            // Dispatch based on types
            switch (lhs.Tag)
            {
                // A tag-1 operand has no cast here and is converted with IntOutcome, or with
                // DoubleOutcome when the other side is a double, before it reaches LiftBinary.
                case 1:
                    switch (rhs.Tag)
                    {
                        case 1:
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(MultiplyInts, IntOutcome(lhs), IntOutcome(rhs)));
                        case 3: // IntValue
                        {
                            var intRhs = (NumericValue.IntValue)rhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(MultiplyInts, IntOutcome(lhs), intRhs.Item));
                        }
                        // Mixing an int-like left side with a DoubleValue promotes the left side
                        // through DoubleOutcome, so the product is computed as a double.
                        case 4: // DoubleValue
                        {
                            var doubleRhs = (NumericValue.DoubleValue)rhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(MultiplyDoubles, DoubleOutcome(lhs), doubleRhs.Item));
                        }
                        default:
                            throw new DefinitionError("Expected numeric operands.");
                    }

                case 3: // IntValue
                    switch (rhs.Tag)
                    {
                        case 1:
                        {
                            var intLhs = (NumericValue.IntValue)lhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(MultiplyInts, intLhs.Item, IntOutcome(rhs)));
                        }
                        case 3: // IntValue
                        {
                            var intLhs = (NumericValue.IntValue)lhs;
                            var intRhs = (NumericValue.IntValue)rhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(MultiplyInts, intLhs.Item, intRhs.Item));
                        }
                        case 4: // DoubleValue
                        {
                            // Here the left side is an IntValue, yet it still goes through
                            // DoubleOutcome rather than intLhs.Item, so that it matches
                            // MultiplyDoubles.
                            var doubleVal = (NumericValue.DoubleValue)rhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(MultiplyDoubles, DoubleOutcome(lhs), doubleVal.Item));
                        }
                        default:
                            throw new DefinitionError("Expected numeric operands.");
                    }

                case 4: // DoubleValue
                    switch (rhs.Tag)
                    {
                        // Cases 1 and 3 share one block because the right side is converted with
                        // DoubleOutcome and is never cast, so its exact tag does not matter.
                        case 1:
                        case 3: // IntValue
                        {
                            var doubleVal = (NumericValue.DoubleValue)lhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(MultiplyDoubles, doubleVal.Item, DoubleOutcome(rhs)));
                        }
                        case 4: // DoubleValue
                        {
                            var doubleLhs = (NumericValue.DoubleValue)lhs;
                            var doubleRhs = (NumericValue.DoubleValue)rhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(MultiplyDoubles, doubleLhs.Item, doubleRhs.Item));
                        }
                        default:
                            throw new DefinitionError("Expected numeric operands.");
                    }

                default:
                    throw new DefinitionError("Expected numeric operands.");
            }
        }

        /// <summary>
        /// Unlike Multiply, this never selects MultiplyInts-style integer arithmetic, and there is
        /// no integer divide function.
        /// </summary>
        public static NumericValue Divide(NumericValue lhs, NumericValue rhs)
        {
            // Dispatch based on types
            switch (lhs.Tag)
            {
                case 1:
                case 3: // IntValue
                    switch (rhs.Tag)
                    {
                        case 1:
                        case 3: // IntValue
                            // Even two int-like operands are divided with DivideDoubles. For 7 and
                            // 2, x / y runs on doubles and yields 3.5, not the truncated 3 that
                            // integer division would give.
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(DivideDoubles, DoubleOutcome(lhs), DoubleOutcome(rhs)));
                        case 4: // DoubleValue
                        {
                            var doubleVal = (NumericValue.DoubleValue)rhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(DivideDoubles, DoubleOutcome(lhs), doubleVal.Item));
                        }
                        default:
                            throw new DefinitionError("Expected numeric operands.");
                    }

                case 4: // DoubleValue
                    switch (rhs.Tag)
                    {
                        case 1:
                        case 3: // IntValue
                        {
                            var doubleVal = (NumericValue.DoubleValue)lhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(DivideDoubles, doubleVal.Item, DoubleOutcome(rhs)));
                        }
                        case 4: // DoubleValue
                        {
                            var doubleLhs = (NumericValue.DoubleValue)lhs;
                            var doubleRhs = (NumericValue.DoubleValue)rhs;
                            return NumericValue.Wrap(ClosureFactory.LiftBinary(DivideDoubles, doubleLhs.Item, doubleRhs.Item));
                        }
                        default:
                            throw new DefinitionError("Expected numeric operands.");
                    }

                // This has the same rule as Multiply: a left operand with any tag other than 1, 3
                // or 4 is rejected before the right side is examined.
                default:
                    throw new DefinitionError("Expected numeric operands.");
            }
        }
    }
}
