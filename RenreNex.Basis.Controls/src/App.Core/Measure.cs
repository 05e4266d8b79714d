/*
 * Mutable value type holding a single double in its public Value field.
 */
namespace App.Core
{
    public struct Measure
    {
        public double Value;
    }
}
