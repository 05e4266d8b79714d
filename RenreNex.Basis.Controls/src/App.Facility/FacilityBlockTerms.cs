/*
 * Translates the facility statistics queueLength and utilisationCount for units that are outside
 * the transact space or in a nested transact sub-space. Derivative yields a constant zero.
 * Gradient creates a new instance in the unit's context and stores the statistic block over the
 * facility expression in its "(value)" unit. It then makes that unit an input of the unit and
 * returns a reference to it. The two classes differ only in their name prefix, the block they
 * store and their text.
 */
namespace App.Facility
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;
    /// <summary>
    /// The translation of the 'Facility.queueLength' function outside the transact space.
    /// </summary>
    public class QueueLengthBlockTerm : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Static and starting at 0, so the first instance this class creates is
        /// "(facility-queue-length-0)"; it is incremented on each Gradient call.
        /// </summary>
        private static long counter;

        private CodeDomAdapters.Expression facility;

        public QueueLengthBlockTerm(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // Trace.Assert only reports a unit inside a non-nested transact space and does not
            // stop the call, so the zero is still returned.
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            // The constant is itself translated for the unit, so the result is whatever
            // ConstantReturn yields there.
            return new App.FunctionTerms.ConstantReturn(0).Derivative(ba);
        }

        /// <summary>
        /// Creates a fresh named input variable that holds the facility statistic and returns a
        /// reference to it.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            ModelGraph.ChangeArgs x = ba.GetContext();
            string name = "(facility-queue-length-"; name += counter++;
            ModelGraph.DataUnit v1 = new Models.TimerNode(x, name + ")").Value().Lookup("(value)");
            // Adding the new variable as an input of the unit makes the unit depend on the
            // statistic.
            ba.GetInputs().AddUnit(v1);

            v1.SetCategory(ModelGraph.Status.Value4);

            v1.SetValue(new App.Blocks.FacilityQueueLength(facility));

            // The caller gets a reference to the variable in place of the function call.
            return new global::Expressions.MapReference(v1);
        }

        public override string ToString()
        {
            // For facility term f this prints "Facility.queueLength(f)".
            return "Facility.queueLength(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.utilisationCount' function outside the transact space.
    /// </summary>
    public class UtilisationCountBlockTerm : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Kept separately from the queue-length counter, so the two kinds of instances are
        /// numbered independently, each starting from 0.
        /// </summary>
        private static long counter;

        private CodeDomAdapters.Expression facility;

        public UtilisationCountBlockTerm(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            return new App.FunctionTerms.ConstantReturn(0).Derivative(ba);
        }

        /// <summary>
        /// Creates a fresh named input variable that holds the facility statistic and returns a
        /// reference to it.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            ModelGraph.ChangeArgs x = ba.GetContext();
            // The first instance this class creates is "(facility-utilisation-count-0)".
            string name = "(facility-utilisation-count-"; name += counter++;
            ModelGraph.DataUnit v1 = new Models.TimerNode(x, name + ")").Value().Lookup("(value)");
            ba.GetInputs().AddUnit(v1);

            v1.SetCategory(ModelGraph.Status.Value4);

            v1.SetValue(new App.Blocks.FacilityUtilisationCount(facility));

            return new global::Expressions.MapReference(v1);
        }

        public override string ToString()
        {
            return "Facility.utilisationCount(" + facility + ")";
        }
    }
}
