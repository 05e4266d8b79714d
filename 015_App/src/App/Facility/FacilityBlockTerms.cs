namespace App.Facility
{
    using Core = global::Core;
    using Core2 = global::Core2;
    /// <summary>
    /// The translation of the 'Facility.queueLength' function outside the transact space.
    /// </summary>
    public class H : App.Expressions.ComputationFunction
    {
        private static long counter;

        private CodeDomAdapters.Expression facility;

        public H(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Allowed outside the transact space or in a nested transact sub-space only; the value is
        /// a zero placeholder.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            return new App.Functions2.ConstantReturn(0).Derivative(ba);
        }

        /// <summary>
        /// Creates a fresh named input variable that holds the facility statistic and returns a
        /// reference to it.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            Core2.ChangeArgs x = ba.GetContext();
            string name = "(facility-queue-length-"; name += counter++;
            Core2.DataUnit v1 = new Models.TimerNode(x, name + ")").Value().b("(value)");
            ba.GetInputs().AddUnit(v1);

            v1.SetCategory(Core2.Status.Value4);

            v1.SetValue(new App.Blocks.FacilityQueueLength(facility));

            return new global::Expressions.MapReference(v1);
        }

        public override string ToString()
        {
            return "Facility.queueLength(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.utilisationCount' function outside the transact space.
    /// </summary>
    public class N : App.Expressions.ComputationFunction
    {
        private static long counter;

        private CodeDomAdapters.Expression facility;

        public N(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Allowed outside the transact space or in a nested transact sub-space only; the value is
        /// a zero placeholder.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            return new App.Functions2.ConstantReturn(0).Derivative(ba);
        }

        /// <summary>
        /// Creates a fresh named input variable that holds the facility statistic and returns a
        /// reference to it.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            Core2.ChangeArgs x = ba.GetContext();
            string name = "(facility-utilisation-count-"; name += counter++;
            Core2.DataUnit v1 = new Models.TimerNode(x, name + ")").Value().b("(value)");
            ba.GetInputs().AddUnit(v1);

            v1.SetCategory(Core2.Status.Value4);

            v1.SetValue(new App.Blocks.FacilityUtilisationCount(facility));

            return new global::Expressions.MapReference(v1);
        }

        public override string ToString()
        {
            return "Facility.utilisationCount(" + facility + ")";
        }
    }
}
