using System;

using ModelGraph;
using CodeDomAdapters;
using Expressions;
using Models;
using App.Blocks;
using App.Evaluation;
using App.Expressions;
using App.Facility;
using App.Poisson;

namespace App.Functions
{
    /// <summary>
    /// Represents the poisson application function.
    /// </summary>
    public class PoissonComputation : GeneratorBlock
    {
        public PoissonComputation(Expression t) 
        {
            this.mean = t;
        }

        /// <summary>
        /// The parameter of the Poisson distribution.
        /// </summary>
        Expression mean;

        /// <summary>
        /// The plain block form builds a PoissonBlock from the mean.
        /// </summary>
        protected override CodeGenerator CreateInstance()
        {
            return new PoissonBlock(this.mean);
        }

        /// <summary>
        /// Represent the translation as a string.
        /// </summary>
        public override String ToString()
        {
            return "poisson(" + this.mean?.ToString() + ")";
        }
    }

    /// <summary>
    /// Represents the poisson parameter application function.
    /// </summary>
    public class PoissonParamComputation : DelegatingProcess
    {
        public PoissonParamComputation(Expression t) 
        {
            this.mean = t;
        }

        /// <summary>
        /// The mean of the Poisson distribution.
        /// </summary>
        Expression mean;

        /// <summary>
        /// The parameter form builds a PoissonParamSource from the mean.
        /// </summary>
        protected override CodeGenerator CreateParamInstance()
        {
            return new PoissonParamSource(this.mean);
        }

        /// <summary>
        /// Represent the translation as a string.
        /// </summary>
        public override String ToString()
        {
            return "poissonParam(" + this.mean?.ToString() + ")";
        }
    }

    /// <summary>
    /// Represents the poisson function that depends on where it is applied.
    /// </summary>
    public class PoissonFunction : ContextualNode
    {
        public PoissonFunction(Expression t)
        {
            this.mean = t;
        }

        public PoissonFunction(Expression t, Expression argument) :
            base(argument)
        {
            this.mean = t;
        }

        /// <summary>
        /// The mean of the Poisson distribution.
        /// </summary>
        Expression mean;

        public override Expression Derivative(DataUnit unit)
        {
            // At the top level of a block the call becomes a PoissonComputation; deeper inside a
            // block it is an error; anywhere else the base class decides.
            if (unit.GetContext().IsLocked())
            {
                return new PoissonComputation(this.mean).Derivative(unit);
            }

            if (unit.GetContext().HasLockedAncestor())
            {
                return new ErrorMessage("The poisson function can be used only on the top level of block computations");
            }

            return base.Derivative(unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
            if (unit.GetContext().IsLocked())
            {
                return new PoissonComputation(this.mean).Gradient(unit);
            }

            if (unit.GetContext().HasLockedAncestor())
            {
                return new ErrorMessage("The poisson function can be used only on the top level of block computations");
            }

            return base.Gradient(unit);
        }

        protected override CodeGenerator CreateOptionalInstance()
        {
            // With no second argument the one-argument source is used; otherwise the second
            // argument is passed as well.
            if (Argument == null)
            {
                return new PoissonSource(this.mean);
            }

            return new PoissonSource(this.mean, Argument);
        }

        /// <summary>
        /// Represent the translation as a string.
        /// </summary>
        public override String ToString()
        {
            if (Argument == null)
            {
                return "poisson (" + this.mean?.ToString() + ")";
            }

            return "poisson (" + this.mean?.ToString() + ", " + Argument?.ToString() + ")";
        }
    }
}

namespace App.Streams
{
    /// <summary>
    /// Represents the stream of arrivals with the Poisson distribution.
    /// </summary>
    public class PoissonStreamComputation : ComputationFunction
    {
        public PoissonStreamComputation(Expression t)
        {
            this.mean = t;
        }

        /// <summary>
        /// Shared by all instances and never reset, so each stream unit gets a unique name within
        /// the process; the increment is not synchronized.
        /// </summary>
        static long counter = 1L;

        Expression mean;

        public override Expression Derivative(DataUnit unit)
        {
            // Under Transform the stream is replaced by an empty stream; only TransformAlt creates
            // a real Poisson stream.
            return new EmptyStreamExpression().Derivative(unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
            ChangeArgs context = unit.GetContext();
            long id = counter++;

            // A new named timer node is built for each call, for example (poisson-stream-1), and
            // its (value) child holds the stream.
            DataUnit valueUnit = new TimerNode(context, "(poisson-stream-" + id.ToString() + ")").Value().Lookup("(value)");

            // The value unit is registered as an input before being set up, so the caller depends
            // on it.
            unit.GetInputs().Add(valueUnit);
            valueUnit.SetCategory(Status.Value4);
            valueUnit.SetValue(new PoissonStream(this.mean));

            return new MapReference(valueUnit);
        }

        /// <summary>
        /// Represent the translation as a string.
        /// </summary>
        public override String ToString()
        {
            return "Stream.poisson(" + this.mean?.ToString() + ")";
        }
    }
}
