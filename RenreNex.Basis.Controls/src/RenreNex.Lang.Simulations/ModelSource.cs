using System;

using ModelHosting;

namespace RenreNex.Lang.Simulations
{
    /// <summary>
    /// Represents the source of a simulation model: the model domain that its code is generated from.
    /// </summary>
    public partial class ModelSource : IModelValidator
    {
        private readonly App.Expressions.Domain domain;

        /// <summary>
        /// Create the source of the model of the specified domain.
        /// </summary>
        public ModelSource(App.Expressions.Domain domain)
        {
            this.domain = domain;
        }

        /// <summary>
        /// Return the model domain.
        /// </summary>
        public App.Expressions.Domain Domain
        {
            get
            {
                return this.domain;
            }
        }

        /// <summary>
        /// Return whether the domain holds a model to simulate and every unit of it is resolved.
        /// </summary>
        public Boolean Verify()
        {
            return Core.CacheModelFactory.HasModel(this.domain) && ModelSourceParser.IsResolved(this);
        }

        /// <summary>
        /// Return why the model is not resolved: undefined names, type errors and units that
        /// depend on themselves, one line each; empty when it is resolved.
        /// </summary>
        public System.Collections.Generic.IList<String> Errors
        {
            get
            {
                return ModelSourceParser.CollectErrors(this);
            }
        }
    }
}
