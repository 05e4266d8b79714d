using System;
using Simulation.Qualeto;

namespace QualetoInterop
{
    /// <summary>
    /// A function value: a lookup table or a stepwise lookup table, one table or an array of them.
    /// </summary>
    [Serializable]
    public abstract class Cell2
    {
        internal Cell2()
        {
        }

        public static Cell2 NewLookupTableValue(Boxed<Table> x) => new LookupTableValue(x);

        public static Cell2 NewStepwiseLookupValue(Boxed<Table> x) => new StepwiseLookupValue(x);

        public static Cell2 Create(Boxed<Table> x) => new LookupTableValue(x);

        [Serializable]
        public sealed class LookupTableValue : Cell2
        {
            internal readonly Boxed<Table> yi;

            internal LookupTableValue(Boxed<Table> x)
            {
                yi = x;
            }
        }

        [Serializable]
        public sealed class StepwiseLookupValue : Cell2
        {
            internal readonly Boxed<Table> yj;

            internal StepwiseLookupValue(Boxed<Table> x)
            {
                yj = x;
            }
        }
    }
}
