using System;
using Commands;

using ModelHosting;

namespace RenreNex.Lang.Simulations
{
    /// <summary>
    /// The source as the project window runs it: whether it holds a model, and the job that runs
    /// its compiled model.
    /// </summary>
    public partial class ModelSource
    {
        private SimulationJob job;

        /// <summary>
        /// Return whether the source has a model domain.
        /// </summary>
        public Boolean IsValid
        {
            get
            {
                return this.domain != null;
            }
        }

        /// <summary>
        /// Return whether the domain holds a model whose code can be generated.
        /// </summary>
        public Boolean IsResolved
        {
            get
            {
                return this.IsValid && this.Verify();
            }
        }

        /// <summary>
        /// Return whether the model that the source stands for is known, which is when it is
        /// resolved.
        /// </summary>
        public Boolean IsDetermined
        {
            get
            {
                return this.IsResolved;
            }
        }

        /// <summary>
        /// Return whether the source is made of the project's diagrams, as every source of the
        /// window is.
        /// </summary>
        public Boolean IsDiagram
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Return whether a job has been made of the source.
        /// </summary>
        public Boolean HasJob
        {
            get
            {
                return this.job != null;
            }
        }

        /// <summary>
        /// Return the job made of the source, or null.
        /// </summary>
        public SimulationJob Job
        {
            get
            {
                return this.job;
            }
        }

        /// <summary>
        /// Compile the model, with the project file's directory for its relative references, and
        /// make the job that runs it.
        /// </summary>
        public SimulationJob CreateJob(ModelOptions options, ExecutionMode mode, String projectFilePath)
        {
            this.job = new SimulationJob(ModelCompiler.Compile(this, projectFilePath), options, mode);
            return this.job;
        }
    }
}
