/*
 * Builds a module instance from a module expression and its argument expressions. Forward and
 * Backward each open a fresh named scope and declare a slot for the module, one slot per argument
 * and a value slot. Only the value slot is registered in the caller's scope, and the method
 * returns a Handle to it. Forward wraps the module and every argument in Expression.Initial and
 * defines the value as an assignment to its own variable. Backward uses the expressions as given
 * and sets the default policy on the value.
 */
using System.Text;
using C;
using a;
using Codegen;
using Modules;
using Simulation.Values;
using Translation.Expressions;
using CodeDomAdapters;
using Model;
using Simulation.Qualeto.Blocks;

namespace Referencing
{
    /// <summary>
    /// Represents an expression that creates a new module instance.
    /// </summary>
    public class ArrayExpr(Expression module, Expression[] args) : Block
    {
        /// <summary>
        /// Forward and Backward share this counter and it is never reset, so each call gets a
        /// distinct scope suffix: the first call yields 1 and the next yields 2.
        /// </summary>
        private static long counter = 1;

        /// <summary>
        /// Create the module instance with the initial values of its inputs.
        /// </summary>
        public override Expression Forward(CodeContext context)
        {
            ExpressionSource scope = new NamedScope(context.GetEnvironment(), "(module-instance-init-" + (counter++) + ")");
            CodeContext def = scope.GetDefinitions().Declare("(def)");
            CodeContext value = scope.GetDefinitions().Declare("(value)");
            context.GetScope().Add(value);

            CodeContext[] inputs = new CodeContext[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Input names are one-based, so the argument at index 0 is declared as
                // "(input-1)". With no arguments, no inputs are declared and ModuleInstance
                // receives an empty array.
                inputs[i] = scope.GetDefinitions().Declare("(input-" + (1 + i).ToString() + ")");
                inputs[i].Define(Expression.Initial(args[i]));
            }

            def.Define(Expression.Initial(module));
            value.Define(new Assignment(value.AsVariable(), new ModuleInstance(def, inputs)));
            return new Handle(value);
        }

        /// <summary>
        /// Create the module instance.
        /// </summary>
        public override Expression Backward(CodeContext context)
        {
            ExpressionSource scope = new NamedScope(context.GetEnvironment(), "(module-instance-" + (counter++) + ")");
            CodeContext def = scope.GetDefinitions().Declare("(def)");
            CodeContext value = scope.GetDefinitions().Declare("(value)");
            value.AsVariable();
            context.GetScope().Add(value);

            CodeContext[] inputs = new CodeContext[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                inputs[i] = scope.GetDefinitions().Declare("(input-" + (1 + i).ToString() + ")");
                inputs[i].Define(args[i]);
            }

            value.SetPolicy(Policies.DefaultPolicy);
            def.Define(module);
            value.Define(new ModuleInstance(def, inputs));
            return new Handle(value);
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // For module M and arguments a and b this produces "(new M(a, b))". With no arguments
            // it produces "(new M())".
            sb.Append("(new ");
            sb.Append(module);
            sb.Append("(");
            for (int i = 0; i < args.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(args[i]);
            }
            sb.Append("))");
            return sb.ToString();
        }
    }
}
