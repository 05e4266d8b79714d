/*
 * Describes a procedure by name, ordered inputs and outputs, and a function flag, and indexes both
 * lists by name at construction. GetCanonical lazily builds a procedure of canonical inputs and
 * outputs that refers to itself. WithOutputs swaps the outputs, carries a cached canonical form
 * along, and returns a canonical procedure when called on one.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Model
{
    public class Procedure
    {
        private IList<string> inputNames;
        private string name;
        private IList<Argument> inputs;
        private IList<Result> outputs;
        private IDictionary<string, Argument> inputsByName;
        private IDictionary<string, Result> outputsByName;
        private bool isFunction;
        private Procedure canonical;

        public IList<string> InputNames
        {
            get { return inputNames; }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Derived name, for example Run gives RunInput.
        /// </summary>
        public string InputName
        {
            get { return name + "Input"; }
        }

        public IList<Argument> Inputs
        {
            get { return inputs; }
        }

        public IList<Result> Outputs
        {
            get { return outputs; }
        }

        public IDictionary<string, Argument> InputsByName
        {
            get { return inputsByName; }
        }

        public IDictionary<string, Result> OutputsByName
        {
            get { return outputsByName; }
        }

        public bool IsFunction
        {
            get { return isFunction; }
        }

        /// <summary>
        /// Null for non-functions; the constructor requires a function to have exactly one output.
        /// </summary>
        public Result FirstOutput
        {
            get
            {
                if (!isFunction)
                {
                    return null;
                }
                return outputs[0];
            }
        }

        public Procedure(
            IList<string> inputNames,
            string name,
            IList<Argument> inputs,
            IList<Result> outputs,
            bool isFunction)
        {
            // A function must have exactly one output. The lists are stored as given, not copied,
            // while the name maps are built here. Dictionary.Add throws ArgumentException if two
            // inputs or two outputs share a name.
            Trace.Assert(!isFunction || outputs.Count == 1, "!isFunction || (orderedOutput.Count == 1)");
            this.inputNames = inputNames;
            this.name = name;
            this.inputs = inputs;
            this.outputs = outputs;
            this.inputsByName = new Dictionary<string, Argument>();
            this.outputsByName = new Dictionary<string, Result>();
            foreach (Argument input in inputs)
            {
                this.inputsByName.Add(input.Name, input);
            }
            foreach (Result output in outputs)
            {
                this.outputsByName.Add(output.Name, output);
            }
            this.isFunction = isFunction;
            this.canonical = null;
        }

        public bool IsCanonical
        {
            get { return canonical == this; }
        }

        public Procedure GetCanonical
        {
            get
            {
                if (canonical == null)
                {
                    IList<Argument> canonicalInputs = new List<Argument>();
                    IList<Result> canonicalOutputs = new List<Result>();
                    foreach (Argument input in inputs)
                    {
                        canonicalInputs.Add(input.GetCanonical);
                    }
                    foreach (Result output in outputs)
                    {
                        canonicalOutputs.Add(output.GetCanonical);
                    }
                    // The canonical procedure keeps inputNames, name and the function flag, and
                    // links to itself, so its own GetCanonical returns it and its IsCanonical is
                    // true.
                    canonical = new Procedure(inputNames, name, canonicalInputs, canonicalOutputs, isFunction);
                    canonical.canonical = canonical;
                }
                return canonical;
            }
        }

        /// <summary>
        /// A matching canonical is built right away only when one is already cached; it reuses the
        /// cached canonical inputs with canonicalized new outputs. Otherwise the result builds its
        /// canonical lazily. On a canonical procedure, result.GetCanonical returns that prebuilt
        /// canonical, so the answer stays canonical. A function needs exactly one new output.
        /// </summary>
        public Procedure WithOutputs(IList<Result> newOutputs)
        {
            Procedure newCanonical = null;
            if (canonical != null)
            {
                IList<Result> canonicalOutputs = new List<Result>();
                foreach (Result output in newOutputs)
                {
                    canonicalOutputs.Add(output.GetCanonical);
                }
                newCanonical = new Procedure(inputNames, name, canonical.inputs, canonicalOutputs, isFunction);
                newCanonical.canonical = newCanonical;
            }
            Procedure result = new Procedure(inputNames, name, inputs, newOutputs, isFunction);
            result.canonical = newCanonical;
            if (!IsCanonical)
            {
                return result;
            }
            return result.GetCanonical;
        }
    }
}
