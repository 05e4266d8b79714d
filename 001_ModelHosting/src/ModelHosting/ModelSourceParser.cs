using RenreNex.Lang.Simulations;

using System;
using System.CodeDom;
using System.Collections.Generic;

namespace ModelHosting
{
    /// <summary>
    /// Translates a model source into code.
    /// </summary>
    public static class ModelSourceParser
    {
        /// <summary>
        /// Generate the code of the model: the model class and its iterators.
        /// </summary>
        public static CodeCompileUnit GenerateCodeFromModel(ModelSource doc)
        {
            return Core.CacheModelFactory.CreateModel(doc.Domain);
        }

        /// <summary>
        /// Return the external assemblies that the model refers to.
        /// </summary>
        public static ICollection<String> CollectExternalAssemblies(ModelSource doc)
        {
            return Core.CacheModelFactory.GetModelNames(doc.Domain);
        }
    }
}
