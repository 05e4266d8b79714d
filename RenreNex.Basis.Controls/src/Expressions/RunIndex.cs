using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Models;

namespace Expressions
{
    /// <summary>
    /// It represents the index method of Experiment.
    /// </summary>
    public class RunIndex : ComputationFunction
    {
        /// <summary>
        /// A static counter that gives each use its own "(run-index-N)" unit, even though every
        /// unit computes the same run index.
        /// </summary>
        private static long nextId = 1L;

        /// <summary>
        /// Initializes a new instance of the RunIndex class.
        /// </summary>
        public RunIndex()
        {
        }

		/// <summary>
		/// Both translation forms share this path, so runIndex builds the same structure whether
		/// pure or structured.
		/// </summary>
		private Expression CreateRunIndex(DataUnit context)
		{
			ChangeArgs args = context.GetContext();
			long id = nextId++;
			DataUnit xex = new TimerNode(args, "(run-index-" + id.ToString() + ")").Value().CreateUnit("(value)");
            DataUnit v = xex.GetInitUnit();
			context.GetInputs().Add(xex);
			// The init unit's category is set to Status.Value2 before the unit receives its value.
			v.SetCategory(Status.Value2);
			xex.SetValue(new ComputeNodes.RunIndexBlock());
			return new MapReference(xex);
		}

        /// <summary>
        /// Create and return a new pure expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new pure expression</returns>
        public override Expression Derivative(DataUnit context)
        {
            return this.CreateRunIndex(context);
        }

		/// <summary>
		/// Create and return a new structured expression by the specified simulation context.
		/// </summary>
		/// <param name="context">the specified simulation context</param>
		/// <returns>a new structured expression</returns>
		public override Expression Gradient(DataUnit context)
		{
			return this.CreateRunIndex(context);
		}

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            return "runIndex";
        }
    }
}
