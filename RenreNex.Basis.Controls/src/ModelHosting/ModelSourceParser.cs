using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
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
        /// Return whether every unit of the model's domain is resolved: all its inputs resolved
        /// and its key committed. A unit stays unresolved when its name has no equation, when its
        /// equation's terms have the wrong type, or when it waits on such a unit or on itself.
        /// </summary>
        public static Boolean IsResolved(ModelSource doc)
        {
            foreach (DataUnit unit in ((TrackedSet)doc.Domain).GetClosedView())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return the reasons why the model's domain is not resolved, one line for each unit that
        /// is the cause: a name that has no equation, an equation whose inputs are resolved but
        /// whose terms have the wrong type (the message of the term's error), and a unit that
        /// depends on itself. Units that only wait on those are not listed. A resolved domain
        /// gives an empty list.
        /// </summary>
        public static IList<String> CollectErrors(ModelSource doc)
        {
            List<String> errors = new List<String>();
            List<DataUnit> unresolved = new List<DataUnit>();
            foreach (DataUnit unit in ((TrackedSet)doc.Domain).GetClosedView())
            {
                unresolved.Add(unit);
            }
            foreach (DataUnit unit in unresolved)
            {
                if (DataUnit.HasNoValue(unit))
                {
                    errors.Add(unit.Name() + ": the name is not defined");
                }
                else if (AllInputsResolved(unit))
                {
                    // The style check that keeps the unit unresolved is the lenient one; the
                    // strict one names the term and the argument that has the wrong type.
                    String message = "the equation cannot be resolved";
                    try
                    {
                        unit.GetValue().ToReference();
                    }
                    catch (ModelException e)
                    {
                        message = e.Message;
                    }
                    errors.Add(unit.Name() + ": " + message);
                }
                else if (DependsOn(unit, unit, new HashSet<DataUnit>()))
                {
                    errors.Add(unit.Name() + ": the equation depends on itself");
                }
            }
            return errors;
        }

        private static Boolean AllInputsResolved(DataUnit unit)
        {
            foreach (DataUnit input in unit.GetInputs())
            {
                if (DataUnit.IsUnkeyed(input))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Return whether the target is reached from the unit through unresolved inputs.
        /// </summary>
        private static Boolean DependsOn(DataUnit unit, DataUnit target, HashSet<DataUnit> visited)
        {
            foreach (DataUnit input in unit.GetInputs())
            {
                if (!DataUnit.IsUnkeyed(input))
                {
                    continue;
                }
                if (input == target)
                {
                    return true;
                }
                if (visited.Add(input) && DependsOn(input, target, visited))
                {
                    return true;
                }
            }
            return false;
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
