/*
 * Binds a subclass-supplied generator to a new, uniquely named unit in the transact scope's term
 * collection and returns a reference to that unit. Derivative and Gradient both require the unit's
 * context to be a TransactScope, and both add the new unit to the caller's inputs. They differ
 * only in what they store: Derivative wraps the generator in a constraint-backed reference
 * computation, and Gradient stores it directly with category Value4.
 */
namespace App.Facility
{
    using ModelGraph = global::ModelGraph;
    /// <summary>
    /// It represents the generator block.
    /// </summary>
    public abstract class GeneratorBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// A static field on the abstract class is one value, so Derivative, Gradient and every
        /// subclass share it; starting at 1, the first name is "(generator-block-1)".
        /// </summary>
        private static long counter = 1L;

        /// <summary>
        /// The generator that the block runs.
        /// </summary>
        protected abstract CodeDomAdapters.CodeGenerator CreateInstance();

        protected CodeDomAdapters.CodeGenerator y() => CreateInstance();

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            App.Expressions.TransactScope v1 = (object)ba.GetContext() as App.Expressions.TransactScope;
            if (v1 != null)
            {
                ModelGraph.ITermCollection v = v1.Value();
                string name = "(generator-block-"; name += counter++;
                ModelGraph.DataUnit v2 = v.Lookup(name + ")");
                ba.GetInputs().AddUnit(v2);
                v2.SetValue(new App.Blocks.ReferenceComputation(v2.GetInitUnit(), new App.Blocks.ConstraintGenerator(y())));

                // return the reference to the variable
                return new global::Expressions.MapReference(v2);
            }
            // A context that is not a TransactScope cannot supply a term collection, so the call
            // fails here.
            throw new System.InvalidOperationException();
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            App.Expressions.TransactScope v1 = (object)ba.GetContext() as App.Expressions.TransactScope;
            if (v1 != null)
            {
                ModelGraph.ITermCollection v = v1.Value();
                string name = "(generator-block-"; name += counter++;
                ModelGraph.DataUnit v2 = v.Lookup(name + ")");
                ba.GetInputs().AddUnit(v2);
                v2.SetCategory(ModelGraph.Status.Value4);
                v2.SetValue(y());

                // return the reference to the variable
                return new global::Expressions.MapReference(v2);
            }
            throw new System.InvalidOperationException();
        }
    }
}
