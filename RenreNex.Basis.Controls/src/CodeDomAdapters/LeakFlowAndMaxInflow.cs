/*
 * Two operations that build a flow expression when the marker's options are a Conveyer. Each
 * combines the marker's data with a value resolved by the conveyor builder: LeakFlow uses the
 * leakage flow and MaxInflow the maximum inflow. Both are their own negation, report
 * Direction.Value1 and print as lowercase names.
 */
using ModelGraph;

namespace CodeDomAdapters {
    public class LeakFlow : Operation
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override Operation Negate()
        {
            return this;
        }

        public override Expression Evaluate(Marker pos, DataUnit data)
        {
            // Any other options value, including null, makes Evaluate return null.
            Conveyer sf = pos.Options() as Conveyer;

            if (sf != null)
            {
                DataUnit data2 = sf.GetQualifier().ResolveLeakageFlow();
                // The input data is wrapped in a MapReference and paired with the builder's
                // resolved leakage flow.
                return new global::App.Facility.LeakFlow(new global::Expressions.MapReference(data), data2);
            }

            return null;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public override Direction Result()
        {
            return Direction.Value1;
        }

        public override string ToString()
        {
            return "leakflow";
        }
    }
}

namespace CodeDomAdapters {
    public class MaxInflow : Operation
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override Operation Negate()
        {
            return this;
        }

        public override Expression Evaluate(Marker pos, DataUnit data)
        {
            Conveyer sf = pos.Options() as Conveyer;

            if (sf != null)
            {
                DataUnit data2 = sf.GetQualifier().ResolveMaxInflow();
                return new global::App.Streams.MaxInflowExpression(new global::Expressions.MapReference(data), data2);
            }

            // Null when the marker's options are not a Conveyer, as in LeakFlow.
            return null;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public override Direction Result()
        {
            return Direction.Value1;
        }

        public override string ToString()
        {
            return "maxinflow";
        }
    }
}
