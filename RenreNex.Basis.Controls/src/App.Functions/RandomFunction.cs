/*
 * Random-number terms hold a lower and an upper bound expression and pass both, unchanged and in
 * min-then-max order, to a generator object from the Random namespace when the base class asks for
 * an instance. RandomFunction and RandomIntFunction build block generators. The two Param variants
 * build parameter expressions through DelegatingProcess. RandomIntBoundedFunction is a
 * ContextualNode that routes Derivative and Gradient by the unit's context and may carry an extra
 * Argument. Each ToString renders the call syntax from the bounds' own ToString.
 */
using System;

namespace App.Functions
{
    using ModelGraph = global::ModelGraph;
    public partial class RandomFunction : App.Facility.GeneratorBlock
    {
        private global::CodeDomAdapters.Expression maxValue;
        private global::CodeDomAdapters.Expression minValue;
        /// <summary>
        /// The bounds are stored as given, with no checks, and reach the generator in the same
        /// order.
        /// </summary>
        public RandomFunction(CodeDomAdapters.Expression minValue, CodeDomAdapters.Expression maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>
        /// A new RandomBlock is made on every call from the same two bound expressions.
        /// </summary>
        protected override CodeDomAdapters.CodeGenerator CreateInstance()
        {
            return new global::Random.RandomBlock(this.minValue, this.maxValue);
        }

        public override String ToString()
        {
            // For bounds that print as 1 and 6 this yields random(1, 6). A null bound concatenates
            // as empty text, giving random(, 6).
            return ("random(" + (this.minValue + (", " + (this.maxValue + ")"))));
        }
    }

    public partial class RandomIntFunction : App.Facility.GeneratorBlock
    {
        private global::CodeDomAdapters.Expression maxValue;
        private global::CodeDomAdapters.Expression minValue;
        public RandomIntFunction(CodeDomAdapters.Expression minValue, CodeDomAdapters.Expression maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        protected override CodeDomAdapters.CodeGenerator CreateInstance()
        {
            return new global::Random.RandomIntBlock(this.minValue, this.maxValue);
        }

        public override String ToString()
        {
            return ("randomInt(" + (this.minValue + (", " + (this.maxValue + ")"))));
        }
    }

    public partial class RandomIntParamFunction : App.Facility.DelegatingProcess
    {
        private global::CodeDomAdapters.Expression maxValue;
        private global::CodeDomAdapters.Expression minValue;
        public RandomIntParamFunction(CodeDomAdapters.Expression minValue, CodeDomAdapters.Expression maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>
        /// Called by DelegatingProcess. A new RandomIntParamExpression is built from the two bounds
        /// on every call.
        /// </summary>
        protected override CodeDomAdapters.CodeGenerator CreateParamInstance()
        {
            return new global::Random.RandomIntParamExpression(this.minValue, this.maxValue);
        }

        public override String ToString()
        {
            return ("randomIntParam(" + (this.minValue + (", " + (this.maxValue + ")"))));
        }
    }

    /// <summary>
    /// A computation with uniformly distributed random integer value in the specified range.
    /// </summary>
    public partial class RandomIntBoundedFunction : App.Facility.ContextualNode
    {
        private global::CodeDomAdapters.Expression maxValue;
        private global::CodeDomAdapters.Expression minValue;
        /// <summary>
        /// Create a new computation for generating a random and uniformly distributed integer number.
        /// </summary>
        public RandomIntBoundedFunction(CodeDomAdapters.Expression minValue, CodeDomAdapters.Expression maxValue) : base()
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>
        /// Create a new computation for generating a random and uniformly distributed integer number.
        /// </summary>
        public RandomIntBoundedFunction(CodeDomAdapters.Expression minValue, CodeDomAdapters.Expression maxValue, CodeDomAdapters.Expression generator) : base(generator)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>
        /// The transact-space test runs first, so a context that reports both a transact space and
        /// a nested subspace takes the first branch. In a transact space the work goes to a fresh
        /// RandomIntFunction built from the bounds alone, so Argument plays no part there. In a
        /// nested subspace an ErrorMessage expression is returned instead of throwing. Anywhere
        /// else the base ContextualNode handles the unit.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new RandomIntFunction(this.minValue, this.maxValue).Derivative(unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The randomInt function can be used only on the top level of block computations");
            }
            else
            {
                return base.Derivative(unit);
            }
        }

        /// <summary>
        /// Same three-way routing as Derivative, with the same error text for nested subspaces.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new RandomIntFunction(this.minValue, this.maxValue).Gradient(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The randomInt function can be used only on the top level of block computations");
            }
            else
            {
                return base.Gradient(unit);
            }
        }

        /// <summary>
        /// With no Argument the two-bound RandomIntExpression is built. Otherwise the Argument is
        /// passed as a third parameter after the bounds.
        /// </summary>
        protected override CodeDomAdapters.CodeGenerator CreateOptionalInstance()
        {
            if (this.Argument == null)
            {
                return new global::Random.RandomIntExpression(this.minValue, this.maxValue);
            } else
            {
                return new global::Random.RandomIntExpression(this.minValue, this.maxValue, this.Argument);
            }
        }

        public override String ToString()
        {
            if (this.Argument == null)
            {
                return ("randomInt(" + (this.minValue + (", " + (this.maxValue + ")"))));
            } else
            {
                // Example: bounds 0 and 9 with an Argument printing as g give randomInt(0, 9, g).
                return ("randomInt(" + (this.minValue + (", " + (this.maxValue + (", " + this.Argument + ")")))));
            }
        }
    }

    public partial class RandomParamFunction : App.Facility.DelegatingProcess
    {
        private global::CodeDomAdapters.Expression maxValue;
        private global::CodeDomAdapters.Expression minValue;
        public RandomParamFunction(CodeDomAdapters.Expression minValue, CodeDomAdapters.Expression maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        /// <summary>
        /// Same shape as RandomIntParamFunction, but builds a RandomParamExpression.
        /// </summary>
        protected override CodeDomAdapters.CodeGenerator CreateParamInstance()
        {
            return new global::Random.RandomParamExpression(this.minValue, this.maxValue);
        }

        public override String ToString()
        {
            return ("randomParam(" + (this.minValue + (", " + (this.maxValue + ")"))));
        }
    }
}
