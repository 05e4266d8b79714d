/*
 * Turns a subclass-supplied generator into an expression by passing the data unit and a new
 * generator to ParameterComputation: Derivative uses Apply and Gradient uses ApplyChecked.
 */
namespace App.Facility
{
    using ModelGraph = global::ModelGraph;
    public abstract class DelegatingProcess : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// The generator of the process's parameter.
        /// </summary>
        protected abstract CodeDomAdapters.CodeGenerator CreateParamInstance();

        /// <summary>
        /// Calls the factory on every use, so each call gets a new result from CreateParamInstance.
        /// </summary>
        protected CodeDomAdapters.CodeGenerator Z() => CreateParamInstance();

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            return App.Streams.ParameterComputation.Apply(ba, Z());
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            return App.Streams.ParameterComputation.ApplyChecked(ba, Z());
        }
    }
}
